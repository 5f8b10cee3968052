/*
 * Keeps per-level play statistics (check operations, compliments, hints and misses) in a
 * file-backed record, and uses them to decide whether a level counts as finished and whether the
 * player may skip ahead. OnStart loads the record, or, when it is missing or fails to load,
 * creates one whose initUnlockedLevelOrdinal is the player's unlocked ordinal at that moment and
 * writes it at once. The Add methods find or create the RecordItem for a level ordinal, increase
 * one counter and save unless autoSave is false. Exists, CheckForSkippingLevel and
 * TryGetSkipLevelOrdinal then read those records, and RemoveRecord drops one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelRecordController : MonoSingleton<LevelRecordController>
{
    private const string progressFilename = "/lrd.dat";

    public LevelRecordDataFormat levelRecordDataFormat;

    protected void OnStart()
    {
        try
        {
            // Every other member reads levelRecordDataFormat, so this load has to run before any
            // of them.
            levelRecordDataFormat = CacheUtil<LevelRecordDataFormat>.Load(progressFilename);
            if (levelRecordDataFormat == null)
            {
                levelRecordDataFormat = new LevelRecordDataFormat
                {
                    initUnlockedLevelOrdinal = LevelController.Instance.GetUnlockedLevelOrdinal()
                };
                Save();
            }
        }
        catch (Exception)
        {
            // A load error is handled like a missing file, and Save overwrites the old file with
            // the fresh record.
            levelRecordDataFormat = new LevelRecordDataFormat
            {
                initUnlockedLevelOrdinal = LevelController.Instance.GetUnlockedLevelOrdinal()
            };
            Save();
        }
    }

    /// <summary>
    /// 当检查时记录
    /// </summary>
    /// <param name="levelOrdinal">目标关卡</param>
    /// <param name="operations">点击检查符次数</param>
    public void AddCheckOperations(int levelOrdinal, int operations = 1, bool autoSave = true)
    {
        // Records are keyed by level ordinal; the Add methods add one only when FindIndex finds
        // none, so each ordinal has at most one record.
        int index = levelRecordDataFormat.levelRecords.FindIndex(x => x.levelOrdinal == levelOrdinal);
        if (index >= 0)
        {
            levelRecordDataFormat.levelRecords[index].numOfOperations += operations;
        }
        else
        {
            levelRecordDataFormat.levelRecords.Add(new LevelRecordDataFormat.RecordItem()
            {
                levelOrdinal = levelOrdinal,
                numOfOperations = operations
            });
        }
        if (autoSave)
        {
            Save();
        }
    }

    /// <summary>
    /// 当结算界面出现时记录
    /// </summary>
    /// <param name="levelOrdinal">目标关卡</param>
    /// <param name="complimentType">点击的鼓励词类型</param>
    public void AddCompliments(int levelOrdinal, Compliment.ComplimentType complimentType, bool autoSave = true)
    {
        int index = levelRecordDataFormat.levelRecords.FindIndex(x => x.levelOrdinal == levelOrdinal);
        LevelRecordDataFormat.RecordItem item = null;
        if (index >= 0)
        {
            item = levelRecordDataFormat.levelRecords[index];
        }
        else
        {
            item = new LevelRecordDataFormat.RecordItem()
            {
                levelOrdinal = levelOrdinal
            };
            levelRecordDataFormat.levelRecords.Add(item);
        }
        // A type not listed changes no counter, yet a new empty record may still be added and
        // saved.
        switch (complimentType)
        {
            case Compliment.ComplimentType.Yes:
                item.numOfYes += 1;
                break;
            case Compliment.ComplimentType.Great:
                item.numOfGreat += 1;
                break;
            case Compliment.ComplimentType.Awesome:
                item.numOfAwesome += 1;
                break;
            case Compliment.ComplimentType.Amazing:
                item.numOfAmazing += 1;
                break;
            case Compliment.ComplimentType.MakeIt:
                item.numOfYouMadeIt += 1;
                break;
        }
        if (autoSave)
        {
            Save();
        }
    }

    /// <summary>
    /// 当提示框出现时记录
    /// </summary>
    /// <param name="levelOrdinal"></param>
    /// <param name="hints">提示次数</param>
    public void AddHints(int levelOrdinal, int hints = 1, bool autoSave = true)
    {
        int index = levelRecordDataFormat.levelRecords.FindIndex(x => x.levelOrdinal == levelOrdinal);
        if (index >= 0)
        {
            levelRecordDataFormat.levelRecords[index].hints += hints;
        }
        else
        {
            levelRecordDataFormat.levelRecords.Add(new LevelRecordDataFormat.RecordItem()
            {
                levelOrdinal = levelOrdinal,
                hints = hints
            });
        }
        if (autoSave)
        {
            Save();
        }
    }

    /// <summary>
    /// 当点击不正确，在下降动画触发时记录
    /// </summary>
    /// <param name="levelOrdinal"></param>
    /// <param name="misses">错误次数</param>
    public void AddMisses(int levelOrdinal, int misses = 1, bool autoSave = true)
    {
        int index = levelRecordDataFormat.levelRecords.FindIndex(x => x.levelOrdinal == levelOrdinal);
        if (index >= 0)
        {
            levelRecordDataFormat.levelRecords[index].misses += misses;
        }
        else
        {
            levelRecordDataFormat.levelRecords.Add(new LevelRecordDataFormat.RecordItem()
            {
                levelOrdinal = levelOrdinal,
                misses = misses
            });
        }
        if (autoSave)
        {
            Save();
        }
    }

    /// <summary>
    /// 在游戏进度向上推进时清理记录，因为过关界面已经被记录过了
    /// </summary>
    /// <param name="levelOrdinal"></param>
    public void RemoveRecord(int levelOrdinal, bool autoSave = true)
    {
        int index = levelRecordDataFormat.levelRecords.FindIndex(x => x.levelOrdinal == levelOrdinal);
        if (index >= 0)
        {
            // The file is saved only when a record was actually removed.
            levelRecordDataFormat.levelRecords.RemoveAt(index);
            if (autoSave)
            {
                Save();
            }
        }
    }

    /// <summary>
    /// 关卡是否存在
    /// </summary>
    /// <param name="levelOrdinal">关卡数</param>
    /// <returns></returns>
    public bool Exists(int levelOrdinal)
    {
        // Levels at or below the ordinal unlocked when records began count as existing without a
        // record: with initUnlockedLevelOrdinal 30, Exists(25) is true.
        return levelRecordDataFormat.initUnlockedLevelOrdinal >= levelOrdinal ||
            levelRecordDataFormat.levelRecords.Exists(x => x.levelOrdinal == levelOrdinal);
    }


    public bool TryGetSkipLevelOrdinal(int levelOrdinal, out int targetLevelOrdinal, out int costOfDiamonds)
    {
        // By default the skip target is the next ordinal at no cost, and false is returned.
        targetLevelOrdinal = levelOrdinal + 1;
        costOfDiamonds = 0;
        bool result = false;
        // There are two skip points: after 60 to 101 when levels 41 to 60 each have at most 4
        // misses and 1 hint, and after 15 to 41 when levels 1 to 15 each have at most 3 misses and
        // 1 hint.
        if (levelOrdinal == 60)
        {
            if (CheckForSkippingLevel(41, 60, 4, 1))
            {
                targetLevelOrdinal = 101;
                costOfDiamonds = GetSkipLevelCost("skip_to_101", 5);
                result = true;
            }
        }
        else if (levelOrdinal == 15)
        {
            if (CheckForSkippingLevel(1, 15, 3, 1))
            {
                targetLevelOrdinal = 41;
                costOfDiamonds = GetSkipLevelCost("skip_to_41", 5);
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// 取得跳关时的消耗金钱
    /// </summary>
    /// <param name="label"></param>
    /// <param name="defaultValue">默认值</param>
    /// <returns></returns>
    int GetSkipLevelCost(string label, int defaultValue)
    {
        int result = defaultValue;
        SimpleJSON.JSONNode node = ConfigController.Instance.GetServerTrigger("skip_level");
        // The cost comes from the cost_diamonds value under the label in the server's "skip_level"
        // trigger; when the node or its label entry is absent, the default (5 here) is kept.
        if (node != null && node[label] != null)
        {
            result = node[label]["cost_diamonds"].AsInt;
        }

        return result;
    }

    /// <summary>
    /// 是否充值解锁的关卡，它会免费完成游戏
    /// </summary>
    /// <param name="targetLevel"></param>
    /// <returns></returns>
    public bool IsFreeJump(int targetLevel)
    {
        // True for 41 and below, so the skip from 15 to 41 qualifies and the skip from 60 to 101
        // does not.
        return targetLevel <= 41;
    }

    /// <summary>
    /// 检查是否跳关
    /// </summary>
    /// <param name="misses">当关卡范围内均无错误</param>
    /// <returns>可跳关返回真</returns>
    public bool CheckForSkippingLevel(int minLevelOrdinal, int maxLevelOrdinal, int misses, int hints)
    {
        // A player who started past the range's first level cannot skip it: with
        // initUnlockedLevelOrdinal 20, the 1 to 15 check is false.
        if (levelRecordDataFormat.initUnlockedLevelOrdinal > minLevelOrdinal)
        {
            return false;
        }
        List<LevelRecordDataFormat.RecordItem> records = levelRecordDataFormat.levelRecords.FindAll(x => x.levelOrdinal >= minLevelOrdinal && x.levelOrdinal <= maxLevelOrdinal);
        // Only levels with a record are checked, and TrueForAll on an empty list is true, so a
        // range with no records passes.
        return records.TrueForAll(x => x.misses <= misses && x.hints <= hints);
    }

    public void Save()
    {
        try
        {
            CacheUtil<LevelRecordDataFormat>.Save(levelRecordDataFormat, progressFilename);
        }
        catch (Exception)
        {
            // A failed write is reported as an event instead of thrown, and the in-memory record
            // keeps its changes.
            PlatformUtils.ReportEvent("save_failed", progressFilename, string.Empty);
        }
    }
}
