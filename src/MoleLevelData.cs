/*
 * Loads mole-mode levels and serves them in a session order. The ParseLevels coroutine must finish
 * first; it fills allLevels from the Misc/mole_levels JSON, yielding a frame after every 650
 * levels. NewSession draws distinct random levels from fixed bands of the first 100: 2 from 0–19,
 * 3 from 20–39, and 5 each from 40–59, 60–79 and 80–99. It then appends every level from index 100
 * on, passed through Shuffle. GetNextLevel walks that order and builds a new session when it runs
 * out, including on its very first call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoleLevelData : IMiscLevelData, IDisposable {

    private int levelIndex;

    private List<MiscLevelInfo> allLevels = new List<MiscLevelInfo>();
    private List<MiscLevelInfo> levels = new List<MiscLevelInfo>();

    [Serializable]
    public class MiscLevelData
    {
        public MiscLevelItem[] levels;
    }

    public MoleLevelData()
    {
    }

    public virtual IEnumerator ParseLevels()
    {
        int threshold = 650;
        allLevels.Clear();

        // 加载json关卡数据
        var asset = Resources.Load<TextAsset>("Misc/mole_levels");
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
            // With 1300 levels this yields twice, after the 650th and the 1300th, spreading
            // parsing over frames.
            if (count % threshold == 0)
            {
                yield return null;
            }
        }
    }

    public MiscLevelInfo GetNextLevel()
    {
        if(levelIndex >= levels.Count)
        {
            NewSession();
        }
        return levels[levelIndex++];
    }

    public void NewSession()
    {
        levels.Clear();

        var visitedIndices = new HashSet<int>();

        // Random.Next's upper bound is exclusive, so Next(0, 20) gives 0 to 19. Each band has 20
        // slots and takes at most 5, so the retry loops always end.
        var ran = new System.Random((int)DateTime.Now.Ticks);
        for(int j = 0; j < 2; j++)
        {
            int indexNum = ran.Next(0, 20);
            while(visitedIndices.Contains(indexNum))
            {
                indexNum = ran.Next(0, 20);
            }
            levels.Add(allLevels[indexNum]);
            visitedIndices.Add(indexNum);
        }
        for(int i = 0; i < 3; i++)
        {
            int indexNum = ran.Next(20, 40);
            while (visitedIndices.Contains(indexNum))
            {
                indexNum = ran.Next(20, 40);
            }
            levels.Add(allLevels[indexNum]);
            visitedIndices.Add(indexNum);
        }

        for (int i = 0; i < 5; i++)
        {
            int indexNum = ran.Next(40, 60);
            while (visitedIndices.Contains(indexNum))
            {
                indexNum = ran.Next(40, 60);
            }
            levels.Add(allLevels[indexNum]);
            visitedIndices.Add(indexNum);
        }
        for (int i = 0; i < 5; i++)
        {
            int indexNum = ran.Next(60, 80);
            while (visitedIndices.Contains(indexNum))
            {
                indexNum = ran.Next(60, 80);
            }
            levels.Add(allLevels[indexNum]);
            visitedIndices.Add(indexNum);
        }
        for (int i = 0; i < 5; i++)
        {
            int indexNum = ran.Next(80, 100);
            while (visitedIndices.Contains(indexNum))
            {
                indexNum = ran.Next(80, 100);
            }
            levels.Add(allLevels[indexNum]);
            visitedIndices.Add(indexNum);
        }

        // Needs at least 100 levels or GetRange throws. With 130 levels, 30 follow the 20 banded
        // picks, giving a 50-level session.
        int count = this.allLevels.Count - 100;
        List<MiscLevelInfo> otherLevels = this.allLevels.GetRange(100, count);
        otherLevels.Shuffle();
        levels.AddRange(otherLevels);

        levelIndex = 0;
    }

    public void Dispose(){
        allLevels.Clear();
        // Both lists are nulled, so no method may be called after Dispose.
        allLevels = null;
        levels.Clear();
        levels = null;
    }
}
