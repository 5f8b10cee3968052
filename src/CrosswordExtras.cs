/*
 * Keeps a saved list of level ordinals along with the ordinal that was unlocked when the list was
 * first created, and persists it through CacheUtil under a given file name. GetOrCreate loads a
 * saved copy or builds a new one, and always attaches the file name so later saves go back to the
 * same name. The add and remove methods save right away unless told not to. It also defines the
 * small status and payload type for a gift code reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region CrossLevelDataFormat
[Serializable]
public class CrossLevelDataFormat
{
    [Serializable]
    public class RecordItem
    {
        public int levelOrdinal;
    }

    public List<RecordItem> levelRecords = new List<RecordItem>();
    public int initUnlockedLevelOrdinal;

    private string filename;

    /// <summary>
    /// If loading returns null or throws, a fresh instance seeded with currentUnlockedLevelOrdinal
    /// is used. The file name is assigned after both paths so that Save has a target either way.
    /// </summary>
    public static CrossLevelDataFormat GetOrCreate(string filename, int currentUnlockedLevelOrdinal)
    {
        CrossLevelDataFormat data = null;
        try
        {
            data = CacheUtil<CrossLevelDataFormat>.Load(filename);
            if (data == null)
            {
                data = new CrossLevelDataFormat { initUnlockedLevelOrdinal = currentUnlockedLevelOrdinal };
            }
        }
        catch (Exception)
        {
            data = new CrossLevelDataFormat { initUnlockedLevelOrdinal = currentUnlockedLevelOrdinal };
        }
        data.filename = filename;
        return data;
    }

    public bool Exists(int levelOrdinal)
    {
        return this.levelRecords.Exists(x => x.levelOrdinal == levelOrdinal);
    }

    /// <summary>
    /// The check is strict: with initUnlockedLevelOrdinal 5, ordinal 6 returns true and 5 returns
    /// false. AddLevel does not call this itself.
    /// </summary>
    public bool CanAddLevel(int levelOrdinal)
    {
        return this.initUnlockedLevelOrdinal < levelOrdinal;
    }

    /// <summary>
    /// A duplicate ordinal is a no-op and does not trigger a save.
    /// </summary>
    public void AddLevel(int levelOrdinal, bool autoSave = true)
    {
        if (!this.levelRecords.Exists(x => x.levelOrdinal == levelOrdinal))
        {
            var item = new RecordItem { levelOrdinal = levelOrdinal };
            this.levelRecords.Add(item);
            if (autoSave)
            {
                Save();
            }
        }
    }

    /// <summary>
    /// Only the first matching record is removed. Nothing is saved when no record matches.
    /// </summary>
    public void Remove(int levelOrdinal, bool autoSave = true)
    {
        int index = this.levelRecords.FindIndex(x => x.levelOrdinal == levelOrdinal);
        if (index >= 0)
        {
            this.levelRecords.RemoveAt(index);
            if (autoSave)
            {
                Save();
            }
        }
    }

    /// <summary>
    /// Both bounds are inclusive.
    /// </summary>
    public List<RecordItem> FindItems(int minLevelOrdinal, int maxLevelOrdinal)
    {
        return this.levelRecords.FindAll(x => x.levelOrdinal >= minLevelOrdinal && x.levelOrdinal <= maxLevelOrdinal);
    }

    /// <summary>
    /// A failed save is reported as a "save_failed" event and is not rethrown to the caller.
    /// </summary>
    public void Save()
    {
        try
        {
            CacheUtil<CrossLevelDataFormat>.Save(this, filename);
        }
        catch (Exception)
        {
            PlatformUtils.ReportEvent("save_failed", filename, string.Empty);
        }
    }
}
#endregion

#region GiftCodeResponse
public class GiftCodeResponse
{
    public enum Status { Ok, NoCode, Invalid, Failed, Expired, Unknown }
    public Status status;
    public string message;
    public int diamond;
}
#endregion
