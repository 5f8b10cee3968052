/*
 * Loads the find-mode levels from the Misc/find_levels JSON text asset and hands them out one at a
 * time. When the array runs out, it calls NewSession, which resets the index and calls Shuffle on
 * the array before the next pass. The nested serializable classes mirror the JSON layout for
 * JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FindLevelData {
    private FindWordsLevel[] levels;
    private int levelIndex;

    public FindLevelData() {
    }

    public void LoadLevels()
    {
        var asset = Resources.Load<TextAsset>("Misc/find_levels");
        var levelsData = JsonUtility.FromJson<FindWordsLevelData>(asset.text);
        levels = levelsData.levels;
        // LoadLevels has to run before GetNextLevel, since levels stays null until then.
        NewSession();
    }

    public FindWordsLevel GetNextLevel()
    {
        if (levelIndex >= levels.Length)
        {
            NewSession();
        }
        var level = levels[levelIndex];
        levelIndex++;
        return level;
    }

    public void NewSession()
    {
        levelIndex = 0;
        levels.Shuffle();
    }

    [Serializable]
    public class FindWordsLevelData
    {
        public FindWordsLevel[] levels;
    }

    [Serializable]
    public class FindWordsLevel
    {
        public int id;
        public string image;
        public int type;
        public FindWordsAnswer answers;
    }

    [Serializable]
    public class FindWordsAnswer
    {
        public string[] all;
        public string[] right;
        public string[] wrong;

        public List<FindAnswerImage> answerImages;
    }

    [Serializable]
    public class FindAnswerImage
    {
        public string name;
        public string image;
        public float x;
        public float y;
    }
}
