/*
 * Declares the serializable shapes of saved game progress and an in-memory index of level data.
 * GameProgressInfo tracks progress by chapter and level numbers, GameNewProgressInfo tracks it by
 * a single level ordinal, and GameExtraWordProgressInfo lists extra words by chapter and level
 * with a received count. GameUpdatedLevelRecord groups chapter and level lookups with their
 * totals, and its constructor runs Reset, so its collections start empty rather than null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

[Serializable]
public class GameProgressInfo
{
    public string[] levelProgress;
    /// <summary>
    /// Chapter and level numbers are 1-based, so a fresh save starts at chapter 1, level 1.
    /// </summary>
    public int currentChapter = 1;
    public int currentLevel = 1;
    public int unlockedChapter = 1;
    public int unlockedLevel = 1;
}

[Serializable]
public class GameNewProgressInfo
{
    public string[] levelProgress;
    /// <summary>
    /// Ordinals count levels across all chapters from 1, replacing the chapter and level pair.
    /// </summary>
    public int currentLevelOrdinal = 1;
    public int unlockedLevelOrdinal = 1;
}


[Serializable]
public class GameExtraWordProgressInfo
{
    public List<GameExtraWordRecord> extraWordRecords;
    public int receivedCount;
}

[Serializable]
public class GameExtraWordRecord
{
    public int chapter;
    public int level;
    public string word;
    public bool received;
}

class GameUpdatedLevelRecord {
	/// <summary>
	/// 按章节从小到大索引的所有关卡
	/// </summary>
	public Dictionary<int, ChapterInfo<GameLevelInfo>> chaptersDict;

	/// <summary>
	/// 所有关卡索引器
	/// </summary>
	public Dictionary<int, GameLevelInfo> allLevelInfos;

	/// <summary>
	/// 所有的交叉题
	/// </summary>
	public List<GameLevelInfo> allCrossLevelInfos;
	/// <summary>
	/// 总共关卡数量
	/// </summary>
	public int totalLevels;
	/// <summary>
	/// 从章节数据里计算出来的总共关卡数量，不含交叉题
	/// </summary>
	public int totalLevelsFromChapters;

	/// <summary>
	/// 交叉题数据是否更新过
	/// </summary>
	public bool isCrossUpdated;

	public GameUpdatedLevelRecord () {
		Reset();
	}

	public void Reset () {
		chaptersDict = new Dictionary<int, ChapterInfo<GameLevelInfo>>();
		allLevelInfos = new Dictionary<int, GameLevelInfo>();
		allCrossLevelInfos = new List<GameLevelInfo>();
		totalLevels = 0;
		totalLevelsFromChapters = 0;
		isCrossUpdated = false;
	}

	/// <summary>
	/// The dictionaries and list are assigned by reference, so both records share the same
	/// collections afterwards; a later Reset on either one swaps in new collections for that record
	/// only.
	/// </summary>
	public void CopyFrom (GameUpdatedLevelRecord other) {
		chaptersDict = other.chaptersDict;
		allLevelInfos = other.allLevelInfos;
		allCrossLevelInfos = other.allCrossLevelInfos;
		totalLevels = other.totalLevels;
		totalLevelsFromChapters = other.totalLevelsFromChapters;
		isCrossUpdated = other.isCrossUpdated;
	}
}
