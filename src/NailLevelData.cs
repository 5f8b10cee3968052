/*
 * Loads nail-mode levels from the Misc/nail_levels JSON into an easy list, shuffled once at load,
 * and a normal list. GetNextLevel serves the first five easy levels once, then cycles through the
 * normal levels. NewSession reshuffles the normal list whenever a pass ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NailLevelData : IMiscLevelData, IDisposable {
    private int levelIndex;
    private int playedLevelCount;

    private List<MiscLevelInfo> easyLevels = new List<MiscLevelInfo>();
    private List<MiscLevelInfo> normalLevels = new List<MiscLevelInfo>();

    [Serializable]
    public class MiscLevelData
    {
        public MiscLevelItem[]  levels;
        public MiscLevelItem[]  easy_levels;
    }

    public NailLevelData()
    {
    }

    public virtual IEnumerator ParseLevels()
    {
        int threshold = 650;
        easyLevels.Clear();
        normalLevels.Clear();

        // 加载json关卡数据
        var asset = Resources.Load<TextAsset>("Misc/nail_levels");
        var levelsData = JsonUtility.FromJson<MiscLevelData>(asset.text);
        // One counter spans both loops, so the frame yields follow the total of easy and normal
        // levels parsed.
        int count = 0;
        foreach (var levelItem in levelsData.easy_levels)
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
            easyLevels.Add(levelInfo);
            // 分摊加载任务到每一帧中
            count++;
            if (count % threshold == 0)
            {
                yield return null;
            }
        }
        easyLevels.Shuffle();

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
            normalLevels.Add(levelInfo);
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
        // Calls 1 to 5 take currentLevel 0 to 4 and return easyLevels[0] to [4]. The sixth call
        // raises playedLevelCount to 6 and switches to normal levels. Fewer than five easy levels
        // makes an early call throw.
        int currentLevel = playedLevelCount++;
        if(playedLevelCount > 5) {
            // levelIndex starts at 0, so the first normal pass runs in file order; shuffling
            // happens only once a pass is used up.
            if(levelIndex >= normalLevels.Count)
            {
                NewSession();
            }
            return normalLevels[levelIndex++];
        }
        return easyLevels[currentLevel];
    }

    public void NewSession()
    {
        normalLevels.Shuffle();
        // playedLevelCount is not reset here, so the easy phase happens once per instance.
        levelIndex = 0;
    }

    public void Dispose(){
        easyLevels.Clear();
        easyLevels = null;
        normalLevels.Clear();
        normalLevels = null;
    }
}
