/*
 * Holds at most one GameLevelInfo per difficulty for a level. Add replaces an existing entry, Get
 * returns null when none is stored, and Remove ignores missing difficulties.
 */
using System.Collections.Generic;

public class GameLevelNode
{
	private Dictionary<LevelDifficulty, GameLevelInfo> levelInfoDict;

	public GameLevelNode()
	{
		levelInfoDict = new Dictionary<LevelDifficulty, GameLevelInfo>();
	}

	public bool Contains(LevelDifficulty difficulty)
	{
		return levelInfoDict.ContainsKey(difficulty);
	}

	public void Add(LevelDifficulty difficulty, GameLevelInfo levelInfo)
	{
		levelInfoDict[difficulty] = levelInfo;
	}

	public void Remove(LevelDifficulty difficulty)
	{
		if (Contains(difficulty))
		{
			levelInfoDict.Remove(difficulty);
		}
	}

	public GameLevelInfo Get(LevelDifficulty difficulty)
	{
		// Checking first makes a missing key give null instead of an exception.
		return Contains(difficulty) ? levelInfoDict[difficulty] : null;
	}

	public void Clear()
	{
		levelInfoDict.Clear();
	}
}
