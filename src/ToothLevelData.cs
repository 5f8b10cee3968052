/*
 * Loads tooth-mode levels from the Misc/tooth_levels JSON in the ParseLevels coroutine, yielding a
 * frame after every 650 levels, then serves them one at a time. ParseLevels must finish before
 * GetNextLevel is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToothLevelData : IMiscLevelData, IDisposable {
    private int levelIndex;

    private List<MiscLevelInfo> allLevels = new List<MiscLevelInfo>();

    [Serializable]
    public class MiscLevelData
    {
        public MiscLevelItem[] levels;
    }

    public ToothLevelData()
    {
    }

    public virtual IEnumerator ParseLevels()
    {
        int threshold = 650;
        allLevels.Clear();

        // 加载json关卡数据
        var asset = Resources.Load<TextAsset>("Misc/tooth_levels");
        var levelsData = JsonUtility.FromJson<MiscLevelData>(asset.text);
        int count = 0;
        foreach (var levelItem in levelsData.levels)
        {
            var levelInfo = new MiscLevelInfo();
            foreach(string answerWord in levelItem.answers)
            {
                var answerInfo = new MiscAnswerInfo(answerWord);
                levelInfo.Add(answerInfo);
            }
            foreach(string answerWord in levelItem.wrong)
            {
                var answerInfo = new MiscAnswerInfo(answerWord, false);
                levelInfo.Add(answerInfo);
            }
            allLevels.Add(levelInfo);
            // 分摊加载任务到每一帧中
            count++;
            if (count % threshold == 0)
            {
                yield return null;
            }
        }
    }

    public MiscLevelInfo GetNextLevel()
    {
        // levelIndex starts at 0, so the first pass runs in file order. NewSession shuffles and
        // restarts only once a pass is used up, and an empty list still throws after it.
        if(levelIndex >= allLevels.Count)
        {
            NewSession();
        }
        return allLevels[levelIndex++];
    }

    public void NewSession()
    {
        allLevels.Shuffle();
        levelIndex = 0;
    }

    public void Dispose(){
        allLevels.Clear();
        // After Dispose the list is null, so any later call throws.
        allLevels = null;
    }
}
