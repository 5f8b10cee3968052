/*
 * Builds the ordered list of play-mode entries from a JSON config and picks the next mode to try.
 * The config comes from the platform's home config string, then from the cache file in persistent
 * data, then from a bundled resource; an exception on the first two paths falls back to the
 * bundled resource. A saved keyword moves the entry whose tag matches it to the third position.
 * Server config is written to the cache file at once but only applied when RefreshConfig is
 * called. updateTryPlayMode then chooses a mode from Reg's mode arrays and stores it in
 * Reg.curTriedModeNum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PlayModeController : MonoSingleton<PlayModeController>
{
	const string filename = "/pmr.dat";
	List<PlayModeEntryInfo> entriesInfo = new List<PlayModeEntryInfo>();
	string newConfigString;
	string keyword;

	protected override void OnStart()
	{
		// The keyword is read before parsing because ParseConfig uses it to reorder entries.
		keyword = CPlayerPrefs.GetString("SP_FIRST_LAUNCHER_KEYWORD", null);
		string configString = PlatformUtils.GetHomeConfigString();
		try
		{
			// An empty home config, or "no" in any letter case, means the cached file is used
			// instead.
			if(string.IsNullOrEmpty(configString) || StringUtil.IsEqualToIgnoreCase(configString, "no"))
			{
				ParseCachedConfig();
			}
			else
				ParseConfig(configString);
		}
		catch
		{
			// An exception thrown by the bundled-default parse itself is not caught here.
			ParseDefaultConfig();
		}
		updateTryPlayMode();
	}

  
    void ParseCachedConfig()
	{
		string buffer = null;
		string path = PathUtil.GetUnityPersistentDataPath(filename);
		try
		{
			// A null or empty buffer uses the defaults, and so does any exception from loading or
			// parsing.
			FileUtil.LoadString(path, out buffer);
			if(string.IsNullOrEmpty(buffer))
				ParseDefaultConfig();
			else
				ParseConfig(buffer);
		}
		catch (Exception)
		{
			ParseDefaultConfig();
		}
	}

	void ParseDefaultConfig()
	{
		TextAsset text = Resources.Load<TextAsset>("Configs/play_mode_entries");
		ParseConfig(text.text);
	}

	void ParseConfig(string data)
	{
		// parse.
		List<PlayModeEntryInfo> newEntriesInfo = new List<PlayModeEntryInfo>();
		JSONNode root = JSON.Parse(data);
		// Example: entries B,C,A,D with A matching the keyword give B,C,D, then A is inserted at
		// index 2, giving B,C,A,D. With only one other entry, Math.Min gives 1, so the match goes
		// last. If several tags match, only the last is kept and the earlier ones are dropped.
		if(!string.IsNullOrEmpty(keyword))
		{
			PlayModeEntryInfo info = null;
			foreach(var item in root["content"].AsArray)
			{
				PlayModeEntryInfo entryInfo = PlayModeEntryInfo.CopyFromJSON(item);
				if(StringUtil.IsEqualToIgnoreCase(keyword, entryInfo.Tag))
				{
					info = entryInfo;
					continue;
				}
				newEntriesInfo.Add(entryInfo);
			}
			if(null != info) //insert the entry to be the third one.
			{
				newEntriesInfo.Insert(Math.Min(2, newEntriesInfo.Count), info);
			}
		}
		else
		{
			foreach (var item in root["content"].AsArray)
			{
				PlayModeEntryInfo entryInfo = PlayModeEntryInfo.CopyFromJSON(item);
				newEntriesInfo.Add(entryInfo);
			}
		}
		// An empty content array leaves the previous entries in place.
		if(newEntriesInfo.Count > 0)
		{
			// assign.
			entriesInfo.Clear();
			// Clear empties the old list object, so a caller still holding a list from
			// GetAvailableInfos sees it empty, not the new entries.
			entriesInfo = newEntriesInfo;
		}
	}

	/// <summary>
	/// Empty input is ignored. Otherwise the keyword is persisted and OnStart runs again, so the
	/// config is reparsed and the try mode is recomputed.
	/// </summary>
	public void SetKeyword(string data)
	{
		if (string.IsNullOrEmpty(data))
			return;
		else
		{
			keyword = data;
			CPlayerPrefs.SetString("SP_FIRST_LAUNCHER_KEYWORD", keyword);
			CPlayerPrefs.Save();
			OnStart();
		}
	}

	/// <summary>
	/// The pending string waits for RefreshConfig, while the file write lets the next startup's
	/// cached path use it.
	/// </summary>
	public void SetServerConfig(string data)
	{
		newConfigString = data;
		string path = PathUtil.GetUnityPersistentDataPath(filename);
		FileUtil.SaveString(path, data);
	}

	/// <summary>
	/// Applies the pending config once. Clearing it makes a second call do nothing.
	/// </summary>
	public void RefreshConfig()
	{
		if(!string.IsNullOrEmpty(newConfigString))
		{
			ParseConfig(newConfigString);
			newConfigString = null;
		}
	}

	public List<PlayModeEntryInfo> GetAvailableInfos()
	{
		return entriesInfo;
	}

	public bool IsHasKeyword()
	{
		return !string.IsNullOrEmpty(keyword);
	}

	public PlayModeEntryInfo GetEntryInfo(PlayMode mode)
	{
		// Returns the first entry of that type, or null if there is none.
		return entriesInfo.Find(x => { return x.Type == mode; });
	}

	public bool ShouldShowRedPointOnHome()
	{
		return false;
	}

    public void updateTryPlayMode()
    {
		// 7 stays the result whenever no branch picks a mode, for example when modeArr is empty in
		// the second branch.
		int playMode = 7;
		if (Reg.triedModeNum == 0)
		{
			if (string.IsNullOrEmpty(keyword))
			{
				AndroidAdBridge.Instance.logMsg("keyword:null");
				playMode = 7;
			}
			else
			{
				AndroidAdBridge.Instance.logMsg("keyword:"+ keyword);
				// The match ignores case, and any unlisted keyword falls to 7.
				switch (keyword.ToLower())
				{
					case "snake":
						playMode = 1;
						break;
					case "mole":
						playMode = 2;
						break;
					case "nail":
						playMode = 3;
						break;
					case "tooth":
						playMode = 4;
						break;
					case "emoji":
					case "line":
						playMode = 5;
						break;
					case "find":
						playMode = 6;
						break;
					case "lenovo":
						playMode = 7;
						break;
					default:
						playMode = 7;
						break;
				}
			}
			// The chosen mode is removed from Reg.modeArr, so later tries skip it. Example:
			// {1,2,3} with "mole" gives 2 and leaves {1,3}. Only the first occurrence is removed.
			ArrayList modeList = new ArrayList(Reg.modeArr);
			if (modeList.Contains(playMode))
			{
				int idx = modeList.IndexOf(playMode);
				if (idx >= 0 && idx < modeList.Count)
				{
					modeList.RemoveAt(idx);
				}
			}
			Reg.modeArr = (int[])modeList.ToArray(typeof(int));
		}
		else if (Reg.triedModeNum < 6)
		{
			// Takes the head of modeArr and removes it, so successive calls walk the array in
			// order.
			if (Reg.modeArr.Length > 0)
			{
				playMode = Reg.modeArr[0];
				ArrayList modeList = new ArrayList(Reg.modeArr);
				if (modeList.Contains(playMode))
				{
					int idx = modeList.IndexOf(playMode);
					if (idx >= 0 && idx < modeList.Count)
					{
						modeList.RemoveAt(idx);
					}
				}
				Reg.modeArr = (int[])modeList.ToArray(typeof(int));
			}
		}
        else
        {
			// Picks at random from modeArr2 minus Reg.lastTriedModeNum, without changing modeArr2.
			// If nothing is left, Random.Range(0,0) returns 0, the bounds check fails and 7 stays.
			ArrayList modeList = new ArrayList(Reg.modeArr2);
			if (modeList.Contains(Reg.lastTriedModeNum))
			{
				int idx = modeList.IndexOf(Reg.lastTriedModeNum);
				if (idx >= 0 && idx < modeList.Count)
				{
					modeList.RemoveAt(idx);
				}
			}
			int[] modeArr = (int[])modeList.ToArray(typeof(int));
			int randIdx = UnityEngine.Random.Range(0, modeArr.Length);
			if (randIdx < modeArr.Length)
			{
				playMode = modeArr[randIdx];
			}
		}
		Reg.curTriedModeNum = playMode;
	}
}
