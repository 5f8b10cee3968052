/*
 * Loads snake-mode levels from the Misc/snake_levels JSON in a coroutine that yields a frame every
 * 650 levels, and serves them in file order. Unlike the other mode loaders it never shuffles:
 * NewSession only resets the index, so after the last level play restarts at the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SnakeLevelData : IMiscLevelData, IDisposable
{
	[Serializable]
	public class MiscLevelData
	{
		public MiscLevelItem[] levels;
	}

	private int levelIndex;

	private List<MiscLevelInfo> levels = new List<MiscLevelInfo>();

	public SnakeLevelData()
	{
	}

	public IEnumerator ParseLevels()
	{
		int threshold = 650;
		levels.Clear();

		var asset = Resources.Load<TextAsset>("Misc/snake_levels");
		var levelsData = JsonUtility.FromJson<MiscLevelData>(asset.text);
		int count = 0;
		foreach (var levelItem in levelsData.levels)
		{
			var levelInfo = new MiscLevelInfo();
			foreach (string answerWord in levelItem.answers)
			{
				var answerInfo = new MiscAnswerInfo(answerWord);
				levelInfo.Add(answerInfo);
			}
			foreach (string answerWord in levelItem.wrong)
			{
				var answerInfo = new MiscAnswerInfo(answerWord, false);
				levelInfo.Add(answerInfo);
			}
			levels.Add(levelInfo);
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
		if(levelIndex >= levels.Count)
		{
			NewSession();
		}
		// With no levels parsed, this throws even after the reset.
		return levels[levelIndex++];
	}

	public void NewSession()
	{
		levelIndex = 0;
	}

	public void Dispose(){
		levels.Clear();
		levels = null;
	}
}
