/*
 * Builds the GameLevel for snake mode's current normal level. LoadLevels reads the current index
 * from SnakeLevelController and adds one, so index 0 loads Misc/new/level_1. It parses
 * init_length, answer_count and rows of cell strings into GameLines. MoveToNext only asks the
 * controller to advance; LoadLevels must run again to read the new level.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class NewSnakeStrategy {
    private GameLevel levelInfo;
    private int level;

    public NewSnakeStrategy() {
    }

    public void Dispose(){
        levelInfo = null;
    }

    public void LoadLevels()
    {
        levelInfo = new GameLevel();
        level = MonoSingleton<SnakeLevelController>.Instance.GetCurrentNormalLevel() + 1;
        var asset = Resources.Load<TextAsset>(string.Format("Misc/new/level_{0}", level));
        var levelJson = JSON.Parse(asset.text);
        levelInfo.InitLength = levelJson["init_length"].AsInt;
        levelInfo.AnswerCount = levelJson["answer_count"].AsInt;
        levelInfo.Lines = new List<GameLine>();
        foreach (JSONNode rowItem in levelJson["lines"].AsArray)
        {
            var row = rowItem.AsArray;
            var line = new GameLine();
            line.Cells = new GameCell[row.Count];
            for (int i = 0; i < row.Count; i++)
            {
                string cell = row[i];
                line.Cells[i] = new GameCell(cell);
            }
            levelInfo.Lines.Add(line);
        }
    }

    public GameLevel GetGameLevel()
    {
        return levelInfo;
    }

    public int GetGameLevelOrdinal()
    {
        return level;
    }

    public List<GameLine> GetCurrentLevelLines()
    {
        // Throws before LoadLevels or after Dispose, since levelInfo is null then.
        return levelInfo.Lines;
    }

    public bool MoveToNext()
    {
        return MonoSingleton<SnakeLevelController>.Instance.TryGotoNextNormalLevel();
    }
}
