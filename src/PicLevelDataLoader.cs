/*
 * Loads picture-to-word levels from the JSON text asset Misc/pic2word_levels and deals them out in
 * shuffled order. LoadLevels must run first. GetNextLevel walks the shuffled array and reshuffles
 * from the start once every level has been handed out, so no level repeats within a pass.
 */
using System;

using UnityEngine;

public class PicLevelDataLoader
{
	private PicLevelDataLoader.PicLevelConfig[] levels;

	private int levelIndex;

	public PicLevelDataLoader()
	{
	}

	public void LoadLevels()
	{
		TextAsset textAsset = Resources.Load<TextAsset>("Misc/pic2word_levels");
		PicLevelDataLoader.PicLevels picLevel = JsonUtility.FromJson<PicLevelDataLoader.PicLevels>(textAsset.text);
		this.levels = picLevel.levels;
		this.NewSession();
	}

	public PicLevelDataLoader.PicLevelConfig GetNextLevel()
	{
		if (this.levelIndex >= (int)this.levels.Length)
		{
			this.NewSession();
		}
		PicLevelDataLoader.PicLevelConfig picLevelConfig = this.levels[this.levelIndex];
		this.levelIndex = this.levelIndex + 1;
		return picLevelConfig;
	}

	public void NewSession()
	{
		this.levelIndex = 0;
		this.levels.Shuffle<PicLevelDataLoader.PicLevelConfig>(new int?());
	}

	/// <summary>
	/// JsonUtility needs a serializable root object, so the level array is wrapped in this class.
	/// </summary>
	[Serializable]
	private class PicLevels
	{
		public PicLevelDataLoader.PicLevelConfig[] levels;

		public PicLevels()
		{
		}
	}

	[Serializable]
	public class PicLevelConfig
	{
		public PicElementData[] items;

		public PicLevelConfig()
		{
		}
	}
}
