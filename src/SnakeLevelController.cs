using UnityEngine;

/// <summary>
/// Progress through the snake mode's numbered levels ("Misc/new/level_1" and on). The level is
/// 0-based and kept in prefs, so it survives restarts; it advances only while a next level file
/// exists.
/// </summary>
public class SnakeLevelController : MonoSingleton<SnakeLevelController>
{
	private const string NormalLevelKey = "snake_normal_level";

	public int GetCurrentNormalLevel()
	{
		// A negative stored value (a broken save) restarts from the first level.
		return Mathf.Max(0, CPlayerPrefs.GetInt(NormalLevelKey, 0));
	}

	/// <summary>
	/// Moves to the next level when its file exists; after the last one the level stays, so the
	/// player replays it, and false is returned.
	/// </summary>
	public bool TryGotoNextNormalLevel()
	{
		int next = GetCurrentNormalLevel() + 1;
		// Files are numbered from 1, so 0-based level "next" is file next + 1.
		if (null == Resources.Load<TextAsset>(string.Format("Misc/new/level_{0}", next + 1)))
		{
			return false;
		}
		CPlayerPrefs.SetInt(NormalLevelKey, next);
		CPlayerPrefs.Save();
		return true;
	}
}
