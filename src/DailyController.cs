/*
 * Loads the daily-challenge levels from Resources "dailyChallengeLevels" and groups them into
 * chapters of seven. A running challenge count is mapped onto one level, wrapping around the list.
 * The player's in-level progress for that level is kept in a cache file plus a tagged CPlayerPrefs
 * record, and it is cleared when the level changes. Two trigger objects built in OnStart report
 * whether the mode is unlocked and whether the swipe guide applies, so OnStart must run before
 * IsDailyUnlock or CheckSwipeToFormAWordGuideConditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Activities.DailyChallenge;

public class DailyController : MonoSingleton<DailyController>
{
    public TriggerObject<TriggerBaseContext> dailyChallengeUnlockedTrigger;
    public TriggerObject<TriggerBaseContext> dailyChallengeSwipeToFormAWordTrigger;

    DailyGameProgressInfo progressInfo;
    public DailyChallengeContext dailyChallengeContext; //当前上下文

    private const string DailyChallengeTag = "A";
    //daliy challenge相关配置
    public const int PERIOD = 7; //内部语言集合为单位总空间
    private int totalLevels;
    public const string progressFileName = "/dcprogress.dat";//平铺当前进度

	private int challengeCount;


    readonly Dictionary<int, ChapterInfo<CrossLevelInfo>> chaptersDict = new Dictionary<int, ChapterInfo<CrossLevelInfo>>();

    public static CrossLevelInfo CreateLevelInfoWithJSON(JSONNode jsonNode)
    {
        var info = new CrossLevelInfo();
        info.LazyLoadFromJSON(jsonNode);

        try
        {
            // A numeric id gets 10000 added, so "5" becomes "10005". A non-numeric id makes
            // int.Parse throw and becomes "dc" followed by the id.
            info.id = string.Format("{0}", int.Parse((string)jsonNode["id"]) + 10000);
        }
        catch (Exception)
        {
            info.id = "dc" + (string)jsonNode["id"];
        }

        info.name = "Daily";

        return info;
    }

    protected void OnInit()
    {
        var asset = Resources.Load<TextAsset>("dailyChallengeLevels");
        var json = JSON.Parse(asset.text);
        int chapterId = 1;
        int levelId = 0;
        foreach (JSONNode levelJSON in json.AsArray)
        {
            ++totalLevels;
            // The first seven entries go to chapter 1 as levels 1..7, and the eighth starts
            // chapter 2 at level 1. For example, 15 entries give two full chapters plus a chapter
            // 3 holding one level.
            if (levelId >= PERIOD) //超过设置每组内容数目（7）则chapterId自动递增，levelId清零
            {
                levelId = 0;
                ++chapterId;
            }
            ++levelId;
            var key = chapterId;
            CrossLevelInfo levelInfo = null;
            if (!chaptersDict.ContainsKey(key))
            {
                var chapterInfo = new ChapterInfo<CrossLevelInfo>(chapterId.ToString(),
                    "Daily", -1);
                levelInfo = CreateLevelInfoWithJSON(levelJSON);
                chapterInfo.AddLevelInfo(levelInfo);
                chaptersDict[key] = chapterInfo;
            }
            else
            {
                levelInfo = CreateLevelInfoWithJSON(levelJSON);
                chaptersDict[key].AddLevelInfo(levelInfo);
            }
        }

        try
        {
            // A missing or unreadable cache file starts fresh progress.
            progressInfo = CacheUtil<DailyGameProgressInfo>.Load(progressFileName);
            if (null == progressInfo)
            {
                progressInfo = new DailyGameProgressInfo();
            }
        }
        catch
        {
            progressInfo = new DailyGameProgressInfo();
        }

        //为了避免旧版本玩家进度丢失,需要对旧版本的进度进行兼容
        try
        {
            // Saved progress survives only when this record exists and its first field matches
            // "A", ignoring case. Otherwise levelProgress is dropped, while levelId is kept.
            var progressRecord = CPlayerPrefs.GetString("daily_challenge_progress_record", null);
            if (string.IsNullOrEmpty(progressRecord))
            {
                progressInfo.levelProgress = null;
            }
            else
            {
                string[] infos = progressRecord.Split(',');
                if (string.Compare(infos[0], DailyChallengeTag, true) != 0)
                {
                    progressInfo.levelProgress = null;
                }
            }
        }
        catch (Exception)
        {
			progressInfo.levelProgress = null;
        }
    }

    protected void OnStart()
    {
        dailyChallengeSwipeToFormAWordTrigger = new TriggerObject<TriggerBaseContext>();
        dailyChallengeSwipeToFormAWordTrigger.AddConditions(new DailyChallengeSwipeToFormAWordTriggerContidion());
        dailyChallengeUnlockedTrigger = new TriggerObject<TriggerBaseContext>();
        dailyChallengeUnlockedTrigger.AddConditions(new DailyChallengeUnlockedTriggerContidion());
    }

    public bool IsDailyUnlock()
    {
        return dailyChallengeUnlockedTrigger.DetectAllConditions(new TriggerBaseContext());
    }

    public bool CheckSwipeToFormAWordGuideConditions()
    {
        return dailyChallengeSwipeToFormAWordTrigger.DetectAllConditions(new TriggerBaseContext());
    }

    public void SetDailyChallengeCount(int count)
    {
        challengeCount = count;
    }

    public void GotoCurrentAvailableLevel()
    {
        if (null != DailyChallengeController.Instance)
        {
            DailyChallengeController.Instance.Load();
        }
        else
        {
            SceneHelper.GotoDailyChallengeScene(true);
        }
    }

    public CrossLevelInfo GetAvailableLevelInfo()
    {
        // The count wraps modulo totalLevels. With 15 levels, count 17 becomes 2, which is chapter
        // 1, level 3; count 7 is chapter 2, level 1.
        var availableChallengeCount = challengeCount;
        if (availableChallengeCount >= totalLevels)
        {
            availableChallengeCount = challengeCount % totalLevels;
        }

        var chapterId = availableChallengeCount / PERIOD + 1;
        var levelId = availableChallengeCount % PERIOD + 1;
        if (chaptersDict.ContainsKey(chapterId))
        {
            var chapterInfo = chaptersDict[chapterId];
            if (null != chapterInfo)
            {
                var tempLevelId = levelId;
                // Level numbers outside 1..NumLevels are clamped into that range and reported as
                // "cro_ldb".
                if (tempLevelId <= 0)
                {
                    tempLevelId = 1;
                    PlatformUtils.ReportRealTimeEvent("cro_ldb", string.Format("{0}-{1}-{2}-{3}", chapterId, levelId, chapterInfo.NumLevels, chapterInfo.Levels.Count), string.Empty);
                }
                else if (tempLevelId > chapterInfo.NumLevels)
                {
                    tempLevelId = chapterInfo.NumLevels;
                    PlatformUtils.ReportRealTimeEvent("cro_ldb", string.Format("{0}-{1}-{2}-{3}", chapterId, levelId, chapterInfo.NumLevels, chapterInfo.Levels.Count), string.Empty);
                }
                var levelInfo = chapterInfo.GetLevelInfo(tempLevelId);
                // PrepareLevel sets the JSON id again; the offset id from loading is kept.
                var offsetId = levelInfo.id;
                levelInfo.PrepareLevel();
                levelInfo.id = offsetId;

                return levelInfo;
            }
        }
        // Reached when no chapter exists for the computed id; the caller receives null.
        PlatformUtils.ReportRealTimeEvent("cro_ldb", string.Format("{0}-{1}", chapterId, levelId), string.Empty);
        return null;

    }

    public int GetAvailableLevelOrdinal()
    {
        // Count 0 gives 10001, one above the offset that CreateLevelInfoWithJSON adds to numeric
        // ids.
        return challengeCount + 10001;
    }

    public int GetChallengeCount()
    {
        return challengeCount;
    }

    public void SetLevelId(string levelId)
    {
        // A different level drops the saved progress; Save runs in either case.
        if (progressInfo.levelId != levelId)
        {
            // level changed!
            progressInfo.levelId = levelId;
            progressInfo.levelProgress = null;
        }

        Save();
    }

    public string[] GetLevelProgress()
    {
        var levelInfo = GetAvailableLevelInfo();
        // Progress is returned only while the saved levelId equals the current level's id.
        return (levelInfo.id == progressInfo.levelId) ? progressInfo.levelProgress : null;
    }

    public void SetLevelProgress(string[] progress)
    {
        progressInfo.levelProgress = progress;
        Save();
    }

    private void Save()
    {
        // Writes the "A,<levelId>" record that OnInit checks, then writes the full progress to the
        // cache file.
        var progressRecord = string.Format("{0},{1}", DailyChallengeTag, progressInfo.levelId);
        CPlayerPrefs.SetString("daily_challenge_progress_record", progressRecord);
        CacheUtil<DailyGameProgressInfo>.Save(progressInfo, progressFileName);
    }
}

[Serializable]
public class DailyGameProgressInfo
{
    public string levelId;
    public string[] levelProgress;
}
