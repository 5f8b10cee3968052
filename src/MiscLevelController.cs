/*
 * Keeps one pluggable level data source and schedules try-play levels at 6, 26, 46, 66 and 86.
 */
using System.Collections;
using System.Collections.Generic;

public class MiscLevelController : MonoSingleton<MiscLevelController>
{
	#region extern
	private IMiscLevelData levelData;
	#endregion

	/// <summary>
	/// Any previous source is disposed first; NewSession runs only after parsing completes.
	/// </summary>
	public IEnumerator LoadLevels(IMiscLevelData data)
	{
		if (levelData != null)
		{
			levelData.Dispose();
			levelData = null;
		}
		levelData = data;
		yield return levelData.ParseLevels();

		levelData.NewSession();
	}

	public MiscLevelInfo GetNextLevel()
	{
		return levelData.GetNextLevel();
	}

	public bool CanTryPlayingLevel(int unlockedLevel, int lastTriedLevel)
	{
		return unlockedLevel < 100 && unlockedLevel > lastTriedLevel && (unlockedLevel == 6 || unlockedLevel % 20 == 6);
	}

	/// <summary>
	/// For example, 6 gives 26, 26 gives 46 and 3 gives 6 (its negative remainder skips the
	/// increment).
	/// </summary>
	public int GetNextPlayingLevel(int currentLevel)
	{
		int min = 6;
		int step = 20;
		int dif = currentLevel - min;
		int num = dif / step;
		if (dif % step >= 0)
		{
			++num;
		}
		return min + num * step;
	}
}
