/*
 * Keeps the word-game level catalogue and the player's place in it. Levels arrive in segments of
 * 200, either from bundled Resources text assets or from JSON strings returned by PlatformUtils,
 * and are placed into chaptersDict, whose chapter keys start at 1. Progress is two 1-based
 * ordinals, current and unlocked, which GetLevelChapterAndLevel turns into the shared GameState
 * chapter and level fields by walking chapter sizes; Save writes them to a CPlayerPrefs string and
 * to a cached file. OnInit restores progress and cached formats, and OnStart loads the current
 * segment; later downloads are parsed in a coroutine, staged in updatedLevelRecord, merged by
 * UpdateLevels, and then placed by GenerateLevels. Cross levels are dealt in order from
 * allCrossLevelInfos through crossIndex, at ordinals listed in CrossLevelDataFormat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

using SimpleJSON;

/// <summary>
/// Level控制器
/// </summary>
public class LevelController : MonoSingleton<LevelController>
{
    /// <summary>
    /// Size of one level segment and of one bundled level file. The segment index of ordinal n is
    /// (n-1)/200, so ordinals 1–200 are segment 0 and 201–400 are segment 1.
    /// </summary>
    private const int LEVEL_COUNT_PER_SEGMENT = 200;
    /// <summary>
    /// Offset within a segment (ordinal % 200) at or past which the following segment is requested
    /// ahead of time. For example, ordinal 389 gives 389 % 200 = 189, which triggers a request for
    /// the segment starting at 401.
    /// </summary>
    private const int LEVEL_TO_REQUEST_DATA = 189;
    /// <summary>
    /// Upper clamp for level ordinals in OnInit, TryUpdateLevels, GotoNextLevel and
    /// SetCurrentLevelOrdinal. TryGetNoLevels and HandleLevelCoroutine compare segment starts
    /// against it.
    /// </summary>
    private const int TOTAL_LEVELS = 9281;
    /// <summary>
    /// Upper clamp for chapter numbers: GetTotalChapters reports at most this many, and
    /// GotoNextLevel does not step the chapter past it.
    /// </summary>
    private const int TOTAL_CHAPTERS = 954;

    /// <summary>
    /// Level总数
    /// </summary>
    private int totalLevels;

    /// <summary>
    /// 超纲Level总数
    /// </summary>
    private int crossLevelCount;

    /// <summary>
    /// 超纲Level序号
    /// </summary>
    private int crossIndex;

    /// <summary>
    /// Extra Word
    /// </summary>
    private GameExtraWordProgressInfo extraWordProgressInfo;

    /// <summary>
    /// 旧的进度文件
    /// </summary>
    public const string oldProgressFileName = "/progress.dat";

    /// <summary>
    /// 进度文件
    /// </summary>
    public const string progressFileName = "/nprogress.dat";

    /// <summary>
    /// Extra Word文件
    /// </summary>
    public const string extraWordFileName = "/extraword.dat";

    /// <summary>
    /// WordDataFormat文件
    /// </summary>
    public const string wordDataFormatFileName = "/wdf.dat";

    /// <summary>
    /// CrossLevelDataFormat文件
    /// </summary>
    public const string crossLevelDataFormatFileName = "/cldf.dat";

    /// <summary>
    /// 存放所有关卡的字典
    /// </summary>
    private Dictionary<int, ChapterInfo<GameLevelInfo>> chaptersDict = new Dictionary<int, ChapterInfo<GameLevelInfo>>();

    /// <summary>
    /// 存放所有GameLevelInfo的字典
    /// </summary>
    private Dictionary<int, GameLevelInfo> allLevelInfos = new Dictionary<int, GameLevelInfo>();

    /// <summary>
    /// 存放所有交叉GameLevelInfo的列表
    /// </summary>
    private List<GameLevelInfo> allCrossLevelInfos = new List<GameLevelInfo>();

    /// <summary>
    /// 游戏进度信息
    /// </summary>
    private GameNewProgressInfo progressInfo;

    /// <summary>
    /// 挑战赛记录
    /// </summary>
    private List<HangmanRecord> hangmanRecords;

    /// <summary>
    /// 更新关卡协程
    /// </summary>
    private Coroutine updateLevelsCoroutine;

    /// <summary>
    /// 保存更新关卡的转储记录
    /// </summary>
    private GameUpdatedLevelRecord updatedLevelRecord;

    /// <summary>
    /// More Unlocked Levels
    /// </summary>
    public bool IsNewLevelUnlocked { get; set; }

    /// <summary>
    /// 所有词条的数量
    /// </summary>
    public int AllWordsAmount { get; private set; }

    /// <summary>
    /// Loaded from wdf.dat in OnInit, or created empty when the file is absent or fails to load. It
    /// is written back only through SaveWordDataFormat.
    /// </summary>
    public WordDataFormat WordDataFormat { get; private set; }

    /// <summary>
    /// Tracks which ordinals hold cross levels, and is consulted by AddLevelInfoToChapterDict,
    /// GenerateLevels and GotoNextLevel. GotoNextLevel is the only place here that adds an ordinal
    /// to it.
    /// </summary>
    public CrossLevelDataFormat CrossLevelDataFormat { get; private set; }

    /// <summary>
    /// 创建关卡数据实例
    /// </summary>
    public static GameLevelInfo CreateLevelInfoWithJSON(JSONNode jsonNode)
    {
        // The bundled-file loader, the coroutine parser and config replacement all build levels
        // through this method. PrepareLevel is not called here; GetLevelInfo and
        // GetCurrentLevelInfo call it on each read.
        GameLevelInfo levelInfo = new GameLevelInfo();
        levelInfo.LazyLoadFromJSON(jsonNode);
        return levelInfo;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void OnInit()
    {
        // Any exception while restoring progress lands in the catch below, which rebuilds progress
        // from the "level_progress_record" pref alone.
        try
        {
            //游戏进度
            if (CPlayerPrefs.GetBool("clear_progress_v1"))
            {
                // The cached progress file is read only once the flag has been set by an earlier
                // run. On the first run that sees no flag, progressInfo stays null and is rebuilt
                // below.
                progressInfo = CacheUtil<GameNewProgressInfo>.Load(progressFileName);
            }
            else
            {
                // Sets the flag so that later launches read nprogress.dat.
                CPlayerPrefs.SetBool("clear_progress_v1", true);
            }

            if (progressInfo == null)
            {
                progressInfo = new GameNewProgressInfo();

                string levelProgressRecordValue = CPlayerPrefs.GetString("level_progress_record");
                // An empty pref means there is no "unlocked,current" record, so the older
                // progress.dat format is tried instead.
                if (string.IsNullOrEmpty(levelProgressRecordValue)) //旧版的数据
                {
                    GameProgressInfo oldProgressInfo = CacheUtil<GameProgressInfo>.Load(oldProgressFileName);
                    if (oldProgressInfo != null)
                    {
                        // Old saves hold chapter and level numbers with 10 levels per chapter. For
                        // example, chapter 3 level 4 becomes (3-1)*10+4 = 24.
                        progressInfo.unlockedLevelOrdinal = (oldProgressInfo.unlockedChapter - 1) * 10 + oldProgressInfo.unlockedLevel;
                        progressInfo.currentLevelOrdinal = (oldProgressInfo.currentChapter - 1) * 10 + oldProgressInfo.currentLevel;
                        progressInfo.levelProgress = oldProgressInfo.levelProgress;
                    }
                }
                else
                {
                    // Reads the "unlocked,current" layout written by Save. For example, "57,55"
                    // gives unlocked 57 and current 55.
                    string[] levelProgressRecords = levelProgressRecordValue.Split(',');
                    progressInfo.unlockedLevelOrdinal = int.Parse(levelProgressRecords[0]);
                    progressInfo.currentLevelOrdinal = int.Parse(levelProgressRecords[1]);
                }
            }
        }
        catch (Exception ex)
        {
            // Reached when loading or converting above throws. Progress restarts from defaults
            // unless the pref record holds values.
            progressInfo = new GameNewProgressInfo();

            string levelProgressRecordValue = CPlayerPrefs.GetString("level_progress_record");
            if (!string.IsNullOrEmpty(levelProgressRecordValue))
            {
                string[] levelProgressRecords = levelProgressRecordValue.Split(',');
                progressInfo.unlockedLevelOrdinal = int.Parse(levelProgressRecords[0]);
                progressInfo.currentLevelOrdinal = int.Parse(levelProgressRecords[1]);
            }
        }

        // A current ordinal beyond TOTAL_LEVELS pins both current and unlocked to TOTAL_LEVELS,
        // and the change is saved at once.
        if (progressInfo.currentLevelOrdinal > TOTAL_LEVELS)
        {
            progressInfo.currentLevelOrdinal = TOTAL_LEVELS;
            progressInfo.unlockedLevelOrdinal = TOTAL_LEVELS;
            Save();
        }

        //Extra Word
        try
        {
            // A null load and a thrown exception both yield an empty instance. Its
            // extraWordRecords list is created in OnStart when missing.
            extraWordProgressInfo = CacheUtil<GameExtraWordProgressInfo>.Load(extraWordFileName) ?? new GameExtraWordProgressInfo();
        }
        catch (Exception ex)
        {
            extraWordProgressInfo = new GameExtraWordProgressInfo();
        }

        try
        {
            // Same fallback as the extra-word file: a null load or an exception gives a fresh
            // WordDataFormat.
            WordDataFormat = CacheUtil<WordDataFormat>.Load(wordDataFormatFileName) ?? new WordDataFormat();
        }
        catch (Exception ex)
        {
            WordDataFormat = new WordDataFormat();
        }

        // On first launch the cross-level format is created with 0 instead of the restored
        // unlocked ordinal.
        CrossLevelDataFormat = CrossLevelDataFormat.GetOrCreate(crossLevelDataFormatFileName, UserStrategy.IsFirstLaunch() ? 0 : progressInfo.unlockedLevelOrdinal);

        // Shared staging record: PerformUpdateLevelsAction copies finished parses into it, and
        // UpdateLevels reads it and then resets it.
        updatedLevelRecord = new GameUpdatedLevelRecord();
    }

    /// <summary>
    /// 启动
    /// </summary>
    protected override void OnStart()
    {
        // Restored first so that the hangman list exists before any Get or Add call.
        RestoreHangmanRecordsFromCache();

        // Picks the segment that holds the current level. For example, ordinal 450 gives 449/200 =
        // 2, so gamelevels_150_E_2 is loaded, keyed from ordinal 401.
        int segmentIdx = (progressInfo.currentLevelOrdinal - 1) / LEVEL_COUNT_PER_SEGMENT;
        LoadLevelFromFile(segmentIdx);

        TryGetNoLevels();

        // Taken after the bundled file has appended its cross levels. During the LoadLevelFromFile
        // call above, crossLevelCount is still at its default of 0, so that chapter fill places no
        // cross levels.
        crossLevelCount = allCrossLevelInfos.Count;

        //ExtraWord
        if (extraWordProgressInfo.extraWordRecords == null)
        {
            extraWordProgressInfo.extraWordRecords = new List<GameExtraWordRecord>();
        }

        // Runs only after chaptersDict is filled, because the conversion walks chapter sizes. With
        // no chapters loaded, both chapter and level come out as 1.
        GetLevelChapterAndLevel(progressInfo.unlockedLevelOrdinal, out GameState.unlockedChapter, out GameState.unlockedLevel);
        GetLevelChapterAndLevel(progressInfo.currentLevelOrdinal, out GameState.currentChapter, out GameState.currentLevel);
    }

    /// <summary>
    /// Requests segments that start at or past TOTAL_LEVELS, based on how far the current ordinal's
    /// next 200-boundary overshoots it.
    /// </summary>
    public void TryGetNoLevels()
    {
        // currentNum is the next multiple of 200 above the current ordinal. For example, 9250
        // gives 9200+200 = 9400, and the loop then runs (9400-9281)/200 = 0 times. It runs once
        // for each whole 200 of overshoot.
        int currentNum = progressInfo.currentLevelOrdinal / LEVEL_COUNT_PER_SEGMENT * LEVEL_COUNT_PER_SEGMENT + LEVEL_COUNT_PER_SEGMENT;
        if (currentNum > TOTAL_LEVELS)
        {
            for (int i = 0; i < ((currentNum - TOTAL_LEVELS) / LEVEL_COUNT_PER_SEGMENT); i++)
            {
                int startLevel = (TOTAL_LEVELS + i * LEVEL_COUNT_PER_SEGMENT);
                // Each request starts at TOTAL_LEVELS plus i*200; GetNoDownloadLevels decides from
                // that value whether a request goes out at all.
                GetNoDownloadLevels(startLevel);
            }
        }
    }


    /// <summary>
    /// 从文件中加载关卡信息
    /// </summary>
    /// <param name="fileIdx">File Index (一个文件包含200个LEVEL)</param>
    private void LoadLevelFromFile(int fileIdx)
    {
        // First ordinal of the file's segment. For example, fileIdx 2 gives 401.
        int startLevel = fileIdx * LEVEL_COUNT_PER_SEGMENT + 1;
        PlatformUtils.ReportEvent("NLevelSegment", startLevel.ToString(), "unity_load_inner_file");
       
        //从Resources/Levels文件夹下按照固定格式gamelevels_150_E_{0}来Load
        TextAsset levelTextAsset = Resources.Load<TextAsset>("Levels/gamelevels_150_E_" + fileIdx);
        // When no bundled asset exists, the else branch relies on the platform string and a
        // request instead.
        if (levelTextAsset != null)
        {
            JSONNode rootNode = JSON.Parse(levelTextAsset.text);
            if (rootNode != null)
            {
                // Both values are overwritten by each file loaded, so they hold the figures from
                // the most recent file.
                AllWordsAmount = rootNode["all_words_amount"].AsInt;
                totalLevels = rootNode["total_levels"].AsInt;

                // Levels in the file are keyed consecutively from the segment's first ordinal, so
                // array order is ordinal order.
                int temp = startLevel;
                foreach (JSONNode node in rootNode["levels"].AsArray)
                {
                    allLevelInfos[temp++] = CreateLevelInfoWithJSON(node);
                }

                // Chapter keys restart at 1 for every file, so a file's chapter list replaces
                // entries from key 1 upward.
                int chapterOrdinary = 1;
                foreach (JSONNode node in rootNode["chapters"].AsArray)
                {
                    // The JSON id is passed for both string arguments, together with the declared
                    // level count. Levels are attached later by AddLevelInfoToChapterDict.
                    ChapterInfo<GameLevelInfo> chapterInfo = new ChapterInfo<GameLevelInfo>(node["id"].Value, node["id"].Value, node["num_levels"].AsInt);
                    chaptersDict[chapterOrdinary] = chapterInfo;
                    chapterOrdinary++;
                }

                // Appended, not replaced, so each file loaded adds its cross levels to the shared
                // list.
                foreach (JSONNode node in rootNode["cross_levels"].AsArray)
                {
                    allCrossLevelInfos.Add(CreateLevelInfoWithJSON(node));
                }
            }
            // A bundled file with fewer than 200 levels is an incomplete segment. The platform
            // string for it is also handed to HandleLevelCoroutine, and the request is sent with 0
            // instead of 1 as its second argument.
            if (rootNode["levels"].AsArray.Count < LEVEL_COUNT_PER_SEGMENT)
            {
                HandleLevelCoroutine(startLevel);
                AddLevelInfoToChapterDict(startLevel);
                PlatformUtils.requsetLevelData(startLevel, 0);
                AndroidAdBridge.Instance.logMsg("requsetLevelData LoadLevelFromFile，" + startLevel);
            }
            else
            {
                AddLevelInfoToChapterDict(startLevel);
                PlatformUtils.requsetLevelData(startLevel, 1);
                AndroidAdBridge.Instance.logMsg("requsetLevelData LoadLevelFromFile，" + startLevel);
            }
        }
        else
        {
            // With no bundled asset, chapters are still filled from whatever allLevelInfos already
            // holds for this range, and a request goes out.
            HandleLevelCoroutine(startLevel);
            AddLevelInfoToChapterDict(startLevel);
            PlatformUtils.requsetLevelData(startLevel, 1);
            AndroidAdBridge.Instance.logMsg("requsetLevelData LoadLevelFromFile，" + startLevel);
        }
    }

    /// <summary>
    /// 添加关卡信息
    /// </summary>
    /// <param name="startLevel"></param>
    private void AddLevelInfoToChapterDict(int startLevel)
    {
        // Chapter and level counters for the walk. They start at the position of startLevel and
        // advance in step with the ordinal.
        int chapter = 1;
        int level = 1;
        GetLevelChapterAndLevel(startLevel, out chapter, out level);

        // Always walks 200 ordinals. Unlike GenerateLevels, it does not stop at totalLevels.
        for (int currentLevel = startLevel; currentLevel < startLevel + LEVEL_COUNT_PER_SEGMENT; currentLevel++)
        {
            int levelOrdinal = currentLevel;
            // A marked cross ordinal takes the next unused cross level in list order. Once the
            // list is used up, it falls back to the regular level. Ordinals not present in
            // allLevelInfos are skipped, but the counters still advance.
            if (CrossLevelDataFormat.Exists(levelOrdinal))
            {
                if (crossIndex < crossLevelCount)
                {
                    AddGameLevelInfo(chapter, levelOrdinal, allCrossLevelInfos[crossIndex++]);
                }
                else if (allLevelInfos.ContainsKey(currentLevel))
                {
                    AddGameLevelInfo(chapter, levelOrdinal, allLevelInfos[currentLevel]);
                }
            }
            else if (allLevelInfos.ContainsKey(currentLevel))
            {
                AddGameLevelInfo(chapter, levelOrdinal, allLevelInfos[currentLevel]);
            }
            // The chapter counter moves on when the level reaches the chapter's NumLevels. For
            // example, in a 12-level chapter, level 12 is followed by the next chapter's level 1.
            // An unknown chapter counts as ended after every level.
            if (IsLastLevelAtChapter(chapter, level))
            {
                chapter++;
                level = 1;
            }
            else
            {
                level++;
            }
        }
    }

    /// <summary>
    /// Requests a segment ahead without parsing anything. startLevel uses currentLevel/200, so 389
    /// gives 201 and 400 gives 401.
    /// </summary>
    private void GetNoDownloadLevels(int currentLevel)
    {
        int startLevel = currentLevel / LEVEL_COUNT_PER_SEGMENT * LEVEL_COUNT_PER_SEGMENT + 1;
        // For example, 389 % 200 = 189 requests the segment at 201+200 = 401. For 400, 400 % 200 =
        // 0, so the segment at 401 itself is requested. Any other offset sends nothing.
        if (currentLevel % LEVEL_COUNT_PER_SEGMENT >= LEVEL_TO_REQUEST_DATA)
        {
            PlatformUtils.requsetLevelData(startLevel + LEVEL_COUNT_PER_SEGMENT, 0);
            AndroidAdBridge.Instance.logMsg("requsetLevelData GetNoDownloadLevels，" + currentLevel);
        }
        else if (currentLevel % LEVEL_COUNT_PER_SEGMENT == 0)
        {
            PlatformUtils.requsetLevelData(startLevel, 0);
        }
    }

    /// <summary>
    /// 尝试更新关卡信息
    /// </summary>
    /// <param name="isStarting">Is Starting</param>
    public void TryUpdateLevels(bool isStarting = false)
    {
        // Works from the current ordinal: it may send a look-ahead request, then processes the
        // segment at untilLevel.
        int currentLevel = progressInfo.currentLevelOrdinal;
        // untilLevel is computed as currentLevel/200*200+1. For example, 390 gives 201 and 400
        // gives 401. Values past TOTAL_LEVELS are pinned to it.
        int untilLevel = currentLevel / LEVEL_COUNT_PER_SEGMENT * LEVEL_COUNT_PER_SEGMENT + 1;
        if (untilLevel > TOTAL_LEVELS)
        {
            untilLevel = TOTAL_LEVELS;
        }
        // 一个关卡段数量为200
        if (currentLevel % LEVEL_COUNT_PER_SEGMENT >= LEVEL_TO_REQUEST_DATA)
        {
            PlatformUtils.requsetLevelData(untilLevel + LEVEL_COUNT_PER_SEGMENT, 1);
            AndroidAdBridge.Instance.logMsg("requsetLevelData TryUpdateLevels，" + currentLevel);
        }
        else if (currentLevel % LEVEL_COUNT_PER_SEGMENT == 0)
        {
            PlatformUtils.requsetLevelData(untilLevel, 1);
        }

        // This runs whether or not a request was sent, so data already staged or already delivered
        // is applied at once.
        HandleLevelString(untilLevel, isStarting);
    }
    
    /// <summary>
    /// Chooses between parsing a freshly delivered platform string and merging whatever
    /// updatedLevelRecord already holds.
    /// </summary>
    public void HandleLevelString(int startLevel, bool isStarting = false)
    {
        if (Reg.IsLevelStringUpdated)
        {
            // Cleared before parsing, so each delivered update is parsed only once.
            Reg.IsLevelStringUpdated = false;
            HandleLevelCoroutine(startLevel, isStarting);
        }
        else
        {
            UpdateLevels(startLevel);
        }
    }

    /// <summary>
    /// 处理关卡更新协程
    /// </summary>
    /// <param name="startLevel">Start Level</param>
    /// <param name="isStarting">Is Starting</param>
    private void HandleLevelCoroutine(int startLevel, bool isStarting = false)
    {
        // Only one parse runs at a time. Stopping an older one drops its partly built record,
        // because that record is local and reaches updatedLevelRecord only at the end.
        if (updateLevelsCoroutine != null)
        {
            StopCoroutine(updateLevelsCoroutine);
            updateLevelsCoroutine = null;
        }

        //Get Level Data
        string levelString = PlatformUtils.getLevelsString(startLevel);
        // An empty string means nothing is parsed. A segment start past TOTAL_LEVELS also sends
        // the player to the home scene.
        if (string.IsNullOrEmpty(levelString))
        {
            if (startLevel > TOTAL_LEVELS)
            {
                SceneHelper.GotoHomeScene(true);
            }
            AndroidAdBridge.Instance.logMsg("HandleLevelCoroutine levelString==null");
            // Reported only on first launch, and only when the caller passed isStarting through
            // TryUpdateLevels or HandleLevelString.
            if (UserStrategy.IsFirstLaunch() && isStarting)
            {
                PlatformUtils.ReportEvent("level_net", "emp", string.Empty);
            }
        }
        else
        {
            PlatformUtils.ReportEvent("NLevelSegment", startLevel.ToString(), "unity_got_data");
            //Parse JSON data
            updateLevelsCoroutine = StartCoroutine(PerformUpdateLevelsAction(levelString, startLevel));
        }
    }

    /// <summary>
    /// Parses a platform JSON string into a local GameUpdatedLevelRecord, then stages and merges
    /// it. The counter temp only paces the yields, which come whenever it hits a multiple of 400;
    /// it keeps counting through chapters and cross levels. For example, with requestLevel 201 the
    /// first yield comes after 199 levels.
    /// </summary>
    private IEnumerator PerformUpdateLevelsAction(string levelString, int requestLevel)
    {
        AndroidAdBridge.Instance.logMsg("PerformUpdateLevelsAction");
        GameUpdatedLevelRecord record = new GameUpdatedLevelRecord();

        PlatformUtils.ReportEvent("NLevelSegment", requestLevel.ToString(), "unity_parsed_data");
        int temp = requestLevel;
        JSONNode rootNode = JSON.Parse(levelString);
        // Each of the three sections is handled only when present, so a payload may carry just
        // chapters or just cross levels.
        if (rootNode["levels"] != null) 
        {
            record.totalLevels = rootNode["total_levels"].AsInt;
            foreach (JSONNode node in rootNode["levels"].AsArray)
            {
                // Levels are keyed consecutively from requestLevel in array order, as in the
                // bundled loader.
                record.allLevelInfos[temp] = CreateLevelInfoWithJSON(node);
                temp++;
                if (temp % 400 == 0)
                {
                    yield return null;
                }
            }
        }

        if (rootNode["chapters"] != null)
        {
            int chapterOrdinary = 1;
            foreach (JSONNode node in rootNode["chapters"].AsArray)
            {
                ChapterInfo<GameLevelInfo> chapterInfo = new ChapterInfo<GameLevelInfo>(node["id"].Value, node["id"].Value, node["num_levels"].AsInt);
                record.chaptersDict[chapterOrdinary] = chapterInfo;
                chapterOrdinary++;
                // Sums the declared level counts of all chapters. UpdateLevels compares this sum
                // against total_levels and against the current totalLevels.
                record.totalLevelsFromChapters += chapterInfo.NumLevels;
                temp++;
                if (temp % 400 == 0)
                {
                    yield return null;
                }
            }
        }

        if (rootNode["cross_levels"] != null)
        {
            foreach (JSONNode node in rootNode["cross_levels"].AsArray)
            {
                record.allCrossLevelInfos.Add(CreateLevelInfoWithJSON(node));
                temp++;
                if (temp % 400 == 0)
                {
                    yield return null;
                }
            }
            // Set only when the section exists. It tells UpdateLevels to replace the cross-level
            // list.
            record.isCrossUpdated = true;
        }

        // Staged only after the whole payload is parsed, then merged straight away.
        updatedLevelRecord.CopyFrom(record);
        UpdateLevels(requestLevel);
    }


    /// <summary>
    /// 更新关卡
    /// </summary>
    /// <param name="requestLevel">Request Level</param>
    private void UpdateLevels(int requestLevel)
    {
        // With no chapters staged, the method asks HandleLevelCoroutine to parse the platform
        // string for requestLevel. That call does nothing further when the string is empty;
        // otherwise it ends by calling this method again.
        if (updatedLevelRecord.chaptersDict == null || updatedLevelRecord.chaptersDict.Count == 0)
        {
            HandleLevelCoroutine(requestLevel);
            AndroidAdBridge.Instance.logMsg("HandleLevelCoroutine");
            return;
        }

        AndroidAdBridge.Instance.logMsg("UpdateLevels success");

        bool isNeedGenerate = false;

        // Level更新
        if ((updatedLevelRecord.totalLevels >= updatedLevelRecord.totalLevelsFromChapters) && totalLevels <= updatedLevelRecord.totalLevelsFromChapters)
        {
            PlatformUtils.ReportEvent("NLevelSegment", requestLevel.ToString(), "unity_merged_level");
            foreach (KeyValuePair<int, ChapterInfo<GameLevelInfo>> item in updatedLevelRecord.chaptersDict)
            {
                chaptersDict[item.Key] = item.Value;
            }

            foreach (KeyValuePair<int, GameLevelInfo> item in updatedLevelRecord.allLevelInfos)
            {
                allLevelInfos[item.Key] = item.Value;
            }
            // After a merge, totalLevels becomes the payload's chapter sum.
            totalLevels = updatedLevelRecord.totalLevelsFromChapters;
            // Rebuilt chapters start with no levels attached, so the segment starting at
            // requestLevel is filled again.
            AddLevelInfoToChapterDict(requestLevel);

            isNeedGenerate = true;
        }
        else
        {
            updatedLevelRecord.chaptersDict.Clear();
            updatedLevelRecord.allLevelInfos.Clear();
        }

        //超纲关卡更新
        if (updatedLevelRecord.isCrossUpdated)
        {
            // The cross list is replaced wholesale and crossIndex restarts at 0, so cross levels
            // are dealt again from the first one.
            allCrossLevelInfos.Clear();
            allCrossLevelInfos = updatedLevelRecord.allCrossLevelInfos;

            crossLevelCount = allCrossLevelInfos.Count;
            crossIndex = 0;

            isNeedGenerate = true;
        }

        if (isNeedGenerate)
        {
            // GenerateLevels refills the segment around the current level, using the merged
            // chapter sizes.
            GenerateLevels();
        }

        // Reset on both paths, so a stale payload is never merged twice.
        updatedLevelRecord.Reset();
    }

    /// <summary>
    /// 生成关卡
    /// </summary>
    private void GenerateLevels()
    {
        // GameState is refreshed from the saved ordinals first, because merged chapter sizes can
        // move an ordinal to a different chapter and level.
        GetLevelChapterAndLevel(progressInfo.unlockedLevelOrdinal, out GameState.unlockedChapter, out GameState.unlockedLevel);
        GetLevelChapterAndLevel(progressInfo.currentLevelOrdinal, out GameState.currentChapter, out GameState.currentLevel);

        // Start of the segment holding the current level, computed as (n-1)/200*200+1. For
        // example, 450 gives 401 and 400 gives 201.
        int startLevel = (progressInfo.currentLevelOrdinal - 1) / LEVEL_COUNT_PER_SEGMENT * LEVEL_COUNT_PER_SEGMENT + 1;
        int chapter = 1;
        int level = 1;

        AndroidAdBridge.Instance.logMsg("GenerateLevels," + startLevel);

        GetLevelChapterAndLevel(startLevel, out chapter, out level);
        AndroidAdBridge.Instance.logMsg("GenerateLevels," + startLevel + ",,,,2");

        // The walk stops at totalLevels as well as the segment end. Ordinals that are not loaded
        // are skipped, while chapter and level still advance.
        for (int i = startLevel; i < startLevel + LEVEL_COUNT_PER_SEGMENT && i <= totalLevels; i++)
        {
            int levelOrdinal = i;
            // Same dealing rule as AddLevelInfoToChapterDict: marked ordinals take the next cross
            // level while any remain.
            if (CrossLevelDataFormat.Exists(levelOrdinal))
            {
                if (crossIndex < crossLevelCount)
                {
                    AddGameLevelInfo(chapter, levelOrdinal, allCrossLevelInfos[crossIndex++]);
                }
                else if (allLevelInfos.ContainsKey(i))
                {
                    AddGameLevelInfo(chapter, levelOrdinal, allLevelInfos[i]);
                }
            }
            else if (allLevelInfos.ContainsKey(i))
            {
                AddGameLevelInfo(chapter, levelOrdinal, allLevelInfos[i]);
                AndroidAdBridge.Instance.logMsg("GenerateLevels,AddGameLevelInfo" + i);
            }

            // The counters advance even for skipped ordinals, so later levels land in the right
            // chapter.
            if (IsLastLevelAtChapter(chapter, level))
            {
                chapter++;
                level = 1;
            }
            else
            {
                level++;
            }
        }
    }

    /// <summary>
    /// Stamps the ordinal on the instance and hands it to the chapter's AddLevelInfo. When the
    /// chapter is not in chaptersDict, the level is not attached, but its ordinal is still set.
    /// </summary>
    private void AddGameLevelInfo(int chapter, int levelOrdinal, GameLevelInfo levelInfo)
    {
        levelInfo.SetLevelOrdinal(levelOrdinal);
        if (chaptersDict.ContainsKey(chapter))
        {
            chaptersDict[chapter].AddLevelInfo(levelInfo);
        }
    }

    private void ReplaceGameLevelInfo(int chapter, int level, GameLevelInfo levelInfo)
    {
        // Requires the chapter to be in chaptersDict; a missing key throws KeyNotFoundException.
        GameLevelInfo levelInfoOld = chaptersDict[chapter].GetLevelInfo(level);
        // Keeps the replaced level's id, with "_c" appended for cross levels. For example, "L12"
        // becomes "L12_c". The guide flag is also carried over.
        levelInfo.id = string.Format("{0}{1}", levelInfoOld.id, levelInfo.IsCrossLevel ? "_c" : string.Empty);
        levelInfo.isGuideLevel = levelInfoOld.isGuideLevel;

        levelInfo.SetLevelOrdinal(GetLevelOrdinal(chapter, level));
        chaptersDict[chapter].SetLevelInfo(level, levelInfo);
    }

    /// <summary>
    /// Parses a config JSON string into a level and puts it at chapter/level. An empty string
    /// leaves the slot unchanged. A parse failure is logged and also leaves the existing level in
    /// place.
    /// </summary>
    private void ReplaceGameLevelInfoByConfig(int chapter, int level, string lvl)
    {
        try
        {
            if (!string.IsNullOrEmpty(lvl))
            {
                JSONNode node = JSON.Parse(lvl);
                GameLevelInfo levelInfo = CreateLevelInfoWithJSON(node);
                levelInfo.SetLevelOrdinal(GetLevelOrdinal(chapter, level));
                chaptersDict[chapter].SetLevelInfo(level, levelInfo);
            }
        }
        catch (Exception ex)
        {
            AndroidAdBridge.Instance.logMsg("Replace level failed =>" + lvl);
        }
    }

    /// <summary>
    /// 跳到下一关
    /// </summary>
    /// <param name="miss">Miss</param>
    public void GotoNextLevel(int miss)
    {
        AndroidAdBridge.Instance.logMsg("GotoNextLevel");
        // Indexed directly, so the current chapter must be in chaptersDict.
        ChapterInfo<GameLevelInfo> chaptersInfo = chaptersDict[GameState.currentChapter];
        int currentChapterTemp = GameState.currentChapter + 1;

        if (currentChapterTemp > TOTAL_CHAPTERS)
        {
            currentChapterTemp = TOTAL_CHAPTERS;
        }

        // Candidate next position within the chapter; the NumLevels check below decides whether it
        // exists.
        int currentLevelTemp = GameState.currentLevel + 1;
        if (currentLevelTemp > TOTAL_LEVELS)
        {
            currentLevelTemp = TOTAL_LEVELS;
        }

        // Asks about the ordinal that follows the active one, because that is the level about to
        // be played.
        bool isReplaced = PlatformUtils.IsReplaceLevel(SceneHelper.GetCurrentActiveLevelOrdinal() + 1);
        bool isTestLevel = PlatformUtils.IsTestLevel();
        // Cross-level placement and the pass report happen only when advancing from the unlocked
        // frontier, on a level that is neither replaced nor a test level.
        if (!isReplaced && !isTestLevel && IsInLastUnlockedLevel())
        {
            ReportHelper.PassLevel("goto_next", SceneHelper.GetCurrentActiveLevelOrdinal(), miss);

            // Only in even-numbered chapters, and only when the next level is the chapter's last
            // level.
            if (GameState.currentChapter % 2 == 0 && chaptersInfo.IsLastLevel(currentLevelTemp))
            {
                int thisCrossLevelOrdinal = GetLevelOrdinal(GameState.currentChapter, currentLevelTemp);

                //查找本章所有关卡记录是否满足 提示不超过1次 且 失误不超过10次
                int startOrdinal = GetLevelOrdinal(GameState.currentChapter, 1);
                int endOrdinal = GetLevelOrdinal(GameState.currentChapter, GetLevelNumInChapters(GameState.currentChapter));
                List<LevelRecordDataFormat.RecordItem> recordItems = MonoSingleton<LevelRecordController>.Instance.levelRecordDataFormat.FindItems(startOrdinal, endOrdinal);
                if (!CollectionHelper.IsNullOrEmpty(recordItems))
                {
                    // Every record in the chapter must have hints ≤ 1 and misses ≤ 10. A single
                    // record with 2 hints blocks the cross level. The level also needs an unused
                    // cross level and an ordinal not already marked.
                    bool isSatisfy = recordItems.TrueForAll(x => x.hints <= 1 && x.misses <= 10);
                    if (isSatisfy && crossIndex < crossLevelCount && !CrossLevelDataFormat.Exists(thisCrossLevelOrdinal))
                    {
                        CrossLevelDataFormat.AddLevel(thisCrossLevelOrdinal);
                        // The ordinal is marked first, then that last level's slot gets the next
                        // cross level.
                        ReplaceGameLevelInfo(GameState.currentChapter, currentLevelTemp, allCrossLevelInfos[crossIndex++]);
                    }
                }
            }
        }

        // Moves within the chapter when the next level exists. Otherwise it moves to level 1 of
        // the next chapter, provided chaptersDict holds that many chapters. On the final chapter,
        // the clamp keeps the position unchanged.
        if (currentLevelTemp <= chaptersInfo.NumLevels)
        {
            GameState.currentLevel = currentLevelTemp;
        }
        else
        {
            //Next chapter
            if (currentChapterTemp <= chaptersDict.Count)
            {
                if (GameState.currentChapter != currentChapterTemp)
                {
                    GameState.currentChapter = currentChapterTemp;
                    GameState.currentLevel = 1;
                }
            }
        }

        // The unlocked frontier only moves forward. IsNewLevelUnlocked is true only when it
        // actually moved.
        if (GameState.currentChapter > GameState.unlockedChapter)
        {
            GameState.unlockedChapter = GameState.currentChapter;
            GameState.unlockedLevel = GameState.currentLevel;
            IsNewLevelUnlocked = true;
        }
        else if (GameState.currentChapter == GameState.unlockedChapter)
        {
            if (GameState.currentLevel > GameState.unlockedLevel)
            {
                GameState.unlockedLevel = GameState.currentLevel;
                IsNewLevelUnlocked = true;
            }
            else
            {
                IsNewLevelUnlocked = false;
            }
        }
        else
        {
            IsNewLevelUnlocked = false;
        }

        // Triggers a platform save every N-th unlocked level, with N from config. unlockedLevel is
        // a within-chapter number here; for example, with N = 5, level 10 of any chapter triggers
        // it.
        if (IsNewLevelUnlocked && GameState.unlockedLevel % MonoSingleton<ConfigController>.Instance.GetUploadFrequencyLevelCount() == 0)
        {
            LoginPlatformUtils.SaveData();
        }

        if (isReplaced)
        {
            GameLevelInfo nextLevelInfo = chaptersDict[GameState.currentChapter].GetLevelInfo(GameState.currentLevel);
            // The replacement is built from config data that matches the current level's letter
            // count, answer count and total answer letters.
            string lvl = PlatformUtils.GetLevelInfoString(nextLevelInfo.NumLetters, nextLevelInfo.NumAnswers, nextLevelInfo.NumAnswersLetters);
            ReplaceGameLevelInfoByConfig(GameState.currentChapter, GameState.currentLevel, lvl);
        }

        // Both ordinals are recomputed from chapter sizes and saved.
        progressInfo.currentLevelOrdinal = GetLevelOrdinal(GameState.currentChapter, GameState.currentLevel);
        progressInfo.unlockedLevelOrdinal = GetLevelOrdinal(GameState.unlockedChapter, GameState.unlockedLevel);
        Save();
    }

    /// <summary>
    /// 进入当前关
    /// </summary>
    public void GotoCurrentLevel()
    {
        // Counted on every entry, including entries that end at the home scene.
        ++ReportHelper.PlayLevels;
        // Past TOTAL_CHAPTERS the player is sent home, and the method then carries on.
        if (GameState.currentChapter > TOTAL_CHAPTERS)
        {
            SceneHelper.GotoHomeScene(true);
        }

        // If the current chapter or level is not loaded, the segment holding the current ordinal
        // is read from its bundled file.
        if (!chaptersDict.ContainsKey(GameState.currentChapter) || !chaptersDict[GameState.currentChapter].ExistLevelInfo(GameState.currentLevel))
        {
            int segmentIdx = (progressInfo.currentLevelOrdinal - 1) / LEVEL_COUNT_PER_SEGMENT;
            LoadLevelFromFile(segmentIdx);
        }

        // Reloads in place when a MainController exists. Otherwise it clears the unlocked flag and
        // navigates to the main scene.
        if (null != MainController.Instance)
        {
            MainController.Instance.Load();
        }
        else
        {
            IsNewLevelUnlocked = false;
            SceneHelper.GotoMainScene(true);
        }
    }

    public bool IsUnlockedLevelFirst()
    {
        return GameState.unlockedChapter == 1 && 1 == GameState.unlockedLevel;
    }

    public bool IsUnlockedLevelBeforeTwo()
    {
        // Reads the current ordinal. It is true for ordinals 1 and 2, and also for 0 when no
        // progress exists.
        int levelOrdinal = GetCurrentLevelOrdinal();
        return levelOrdinal <= 2;
    }

    /// <summary>
    /// 当前是否为第一关
    /// </summary>
    public bool IsInLevelFirst()
    {
        return GameState.currentChapter == 1 && 1 == GameState.currentLevel;
    }

    /// <summary>
    /// 是否为当前章节最后一关
    /// </summary>
    public bool IsLastLevelInChapter()
    {
        return IsLastLevelAtChapter(GameState.currentChapter, GameState.currentLevel);
    }

    /// <summary>
    /// 是否为当前所有关卡里的最后一关
    /// </summary>
    public bool IsLastLevel()
    {
        // True only on the last level of the highest chapter key. It also relies on chaptersDict
        // holding keys 1 through Count.
        return GameState.currentChapter == chaptersDict.Count && GameState.currentLevel == chaptersDict[GameState.currentChapter].NumLevels;
    }

    /// <summary>
    /// 当前关卡是否为已解锁的最大关卡
    /// </summary>
    public bool IsInLastUnlockedLevel()
    {
        return GameState.currentChapter == GameState.unlockedChapter && GameState.currentLevel == GameState.unlockedLevel;
    }

    /// <summary>
    /// 获取关卡信息
    /// </summary>
    /// <param name="chapter">Chapter</param>
    /// <param name="level">Level</param>
    /// <returns></returns>
    public GameLevelInfo GetLevelInfo(int chapter, int level)
    {

        AndroidAdBridge.Instance.logMsg("levelcontroller getlevelinfo" + chapter + "," + level);

        // Chapters must be positive and loaded. Any other chapter returns null.
        if (chapter > 0 && chaptersDict.ContainsKey(chapter))
        {
            AndroidAdBridge.Instance.logMsg("levelcontroller getlevelinfo2");
            ChapterInfo<GameLevelInfo> chaptersInfo = chaptersDict[chapter];
            AndroidAdBridge.Instance.logMsg("levelcontroller getlevelinfo3");
            if (chaptersInfo != null)
            {
                int levelTemp = level;
                // An out-of-range level is clamped to 1 or NumLevels and reported as "ldb". For
                // example, chapter 5 with 12 levels and a request for level 15 uses 12 and reports
                // "5-15-12-" followed by the loaded level count.
                if (levelTemp <= 0)
                {
                    levelTemp = 1;
                    PlatformUtils.ReportRealTimeEvent("ldb", string.Format("{0}-{1}-{2}-{3}", chapter, level, chaptersInfo.NumLevels, chaptersInfo.Levels.Count));
                }
                else if (levelTemp > chaptersInfo.NumLevels)
                {
                    levelTemp = chaptersInfo.NumLevels;
                    PlatformUtils.ReportRealTimeEvent("ldb", string.Format("{0}-{1}-{2}-{3}", chapter, level, chaptersInfo.NumLevels, chaptersInfo.Levels.Count));
                }
                AndroidAdBridge.Instance.logMsg("levelcontroller getlevelinfo3-1,"+ levelTemp+","+ chaptersInfo.NumLevels+","+ chaptersInfo.ID);
                GameLevelInfo levelInfo = chaptersInfo.GetLevelInfo(levelTemp);
                // Null when the chapter has no level in that slot yet, for example before its
                // segment is loaded.
                if (levelInfo == null)
                {
                    return null;
                }
                AndroidAdBridge.Instance.logMsg("levelcontroller getlevelinfo4,"+ levelInfo.letters+","+ levelInfo.id);
                if (levelInfo != null || levelInfo.answerInfos != null || levelInfo.answerInfos.Count > 0)
                {
                    AndroidAdBridge.Instance.logMsg("levelcontroller getlevelinfo !=null");
                    // Each fetch calls PrepareLevel before the level is returned.
                    levelInfo.PrepareLevel();

                }
                return levelInfo;
            }
        }
        AndroidAdBridge.Instance.logMsg("levelcontroller getlevelinfo ==null");
        return null;
    }

    /// <summary>
    /// 获取当前关卡
    /// </summary>
    /// <returns>Game Level</returns>
    public GameLevelInfo GetCurrentLevelInfo()
    {
        // Indexes chaptersDict directly. A missing level sends the player home and returns null.
        GameLevelInfo levelInfo = chaptersDict[GameState.currentChapter].GetLevelInfo(GameState.currentLevel);
        if (levelInfo == null)
        {
            SceneHelper.GotoHomeScene(true);
            return null;
        }
        levelInfo.PrepareLevel();
        return levelInfo;
    }

    /// <summary>
    /// 获取当前的章节
    /// </summary>
    /// <returns>ChapterIndex</returns>
    public int GetCurrentChapter()
    {
        return GameState.currentChapter;
    }

    /// <summary>
    /// 获取当前关卡
    /// </summary>
    /// <returns>Level Index</returns>
    public int GetCurrentLevelOrdinal()
    {
        // Returns 0 until OnInit has created progressInfo.
        return progressInfo?.currentLevelOrdinal ?? 0;
    }

    /// <summary>
    /// Get Unlocked Level Ordinal
    /// </summary>
    /// <returns></returns>
    public int GetUnlockedLevelOrdinal()
    {
        return progressInfo?.unlockedLevelOrdinal ?? 0;
    }

    /// <summary>
    /// Each completed chapter closes 3.26% of the gap that remains to 100. For example, 1 gives
    /// 3.26, and 2 gives 3.26 + 96.74 × 0.0326 ≈ 6.41. Zero or negative input returns 0.
    /// </summary>
    public float GetCurrentChapterProgress(int completeChapter)
    {
        float completeChapterTemp = completeChapter;

        float unitPercent = 0.0326f;
        float progress = 0;

        for (float i = 1; i <= completeChapterTemp; i++)
        {
            float unitIncre = (100 - progress) * unitPercent;
            progress += unitIncre;
        }
        return progress;
    }

    /// <summary>
    /// 获取当前章内的关卡
    /// </summary>
    /// <returns>Level</returns>
    public int GetCurrentLevel()
    {
        return GameState.currentLevel;
    }

    /// <summary>
    /// 获取章节总数
    /// </summary>
    /// <returns>Chapter Count</returns>
    public int GetTotalChapters()
    {
        // Capped at TOTAL_CHAPTERS even if more chapters were loaded.
        return chaptersDict.Count > TOTAL_CHAPTERS ? TOTAL_CHAPTERS : chaptersDict.Count;
    }

    //当前章节name 1--5章
    public string GetChapterText(int chapter=-1)
    {

        // The default of -1, or any negative value, means the current chapter.
        if (chapter < 0)
        {
            chapter = GetCurrentChapter();
        }

        // Groups chapters in fives. For example, chapter 7 gives (6/5)*5+1 = 6 and 10, so the
        // result is "6-10". Chapter 0 gives "1-5", because -1/5 truncates to 0.
        string cahpterText = (((chapter - 1) / 5) * 5 + 1) + "-" + (((chapter - 1) / 5) * 5 + 5);
        
        return cahpterText;
    }
    /// <summary>
    /// 获取当前章内的关卡总数
    /// </summary>
    /// <param name="chaptersIndex"></param>
    /// <returns></returns>
    public int GetLevelNumInChapters(int chaptersIndex)
    {
        // Indexed directly, so a missing chapter throws KeyNotFoundException.
        return chaptersDict[chaptersIndex].NumLevels;
    }

    /// <summary>
    /// 获取当前章节第一关
    /// </summary>
    /// <param name="chapter">章节index</param>
    /// <returns>Level</returns>
    public int GetThisChaptersFirstLevelIndex(int chapter)
    {
        return GetLevelOrdinal(chapter, 1);
    }

    /// <summary>
    /// 获取所有关卡Ordinal
    /// </summary>
    /// <param name="chapter">Chapter</param>
    /// <param name="level">Level</param>
    /// <returns>Level Ordinal</returns>
    public int GetLevelOrdinal(int chapter, int level)
    {
        // Adds the sizes of chapters 1 to chapter-1 to the level. For example, with chapters of 10
        // and 12 levels, chapter 3 level 4 gives 26. A missing chapter in that range throws
        // KeyNotFoundException.
        int levelOrdinal = level;
        for (int i = 1; i < chapter; i++)
        {
            levelOrdinal += chaptersDict[i].NumLevels;
        }
        return levelOrdinal;
    }

    /// <summary>
    /// 利用当前关卡数获取当前章与关卡数
    /// </summary>
    /// <param name="levelOrdinal">LevelOrdinal</param>
    /// <param name="chapter">Chapter</param>
    /// <param name="level">Level</param>
    public void GetLevelChapterAndLevel(int levelOrdinal, out int chapter, out int level)
    {
        // These defaults are returned when no chapters are loaded or the ordinal lies past every
        // chapter's end.
        chapter = 1;
        level = 1;

        int chaptersNum = GetTotalChapters();
        int lastEndLevelOrdinal = 0;
        // Walks cumulative chapter ends until one reaches the ordinal. For example, with chapters
        // of 10 and 12 levels, ordinal 15 passes end 10, stops at end 22, and gives chapter 2
        // level 5. A missing key counts as end 0, which restarts the running total.
        for (int i = 1; i <= chaptersNum; i++)
        {
            int currentEndLevelOrdinal = 0;
            if (chaptersDict.ContainsKey(i))
            {
                currentEndLevelOrdinal = lastEndLevelOrdinal + chaptersDict[i].NumLevels;
            }
            if (currentEndLevelOrdinal >= levelOrdinal)
            {
                chapter = i;
                level = levelOrdinal - lastEndLevelOrdinal;
                break;
            }
            lastEndLevelOrdinal = currentEndLevelOrdinal;
        }
    }

    /// <summary>
    /// 获取章节内关卡答案列表
    /// </summary>
    /// <param name="chapter">Chapter</param>
    /// <returns>List</returns>
    public List<string> GetAnswersInChapter(int chapter)
    {
        // Covers every ordinal of the chapter from its first level to its last, as given by
        // NumLevels.
        int minLevelOrdinal = GetLevelOrdinal(chapter, 1);
        int maxLevelOrdinal = GetLevelOrdinal(chapter, GetLevelNumInChapters(chapter));
        return GetAnswersBetween(minLevelOrdinal, maxLevelOrdinal);
    }

    /// <summary>
    /// 获取关卡范围内答案列表
    /// </summary>
    /// <param name="minLevelOrdinal">Min Level Ordinal</param>
    /// <param name="maxLevelOrdinal">Max Level Ordinal</param>
    /// <returns></returns>
    public List<string> GetAnswersBetween(int minLevelOrdinal, int maxLevelOrdinal)
    {
        List<string> answerList = new List<string>();
        // Each ordinal goes through GetLevelInfo, so each level is clamped and prepared. Answers
        // are de-duplicated case-insensitively, and the first spelling seen is kept.
        for (int i = minLevelOrdinal; i <= maxLevelOrdinal; i++)
        {
            int chapter, level;
            GetLevelChapterAndLevel(i, out chapter, out level);

            GameLevelInfo levelInfo = GetLevelInfo(chapter, level);
            if (levelInfo != null)
            {
                foreach (string answer in levelInfo.answerInfos.Keys)
                {
                    if (!answerList.Exists(x => StringUtil.IsEqualToIgnoreCase(answer, x)))
                    {
                        answerList.Add(answer);
                    }
                }
            }
        }

        return answerList;
    }

    /// <summary>
    /// 是否为当前章节的最后一关
    /// </summary>
    /// <param name="chapter">Chapter</param>
    /// <param name="level">Level</param>
    /// <returns>Bool</returns>
    public bool IsLastLevelAtChapter(int chapter, int level)
    {
        if (chaptersDict.ContainsKey(chapter))
        {
            // A level at or past NumLevels counts as last. A chapter missing from chaptersDict
            // also counts as ended.
            return chaptersDict[chapter].NumLevels <= level;
        }
        return true;
    }

    /// <summary>
    /// 是否为当前章节的最后一关
    /// </summary>
    /// <param name="levelOrdinal">LevelOrdinal</param>
    /// <returns></returns>
    public bool IsLastLevelAtChapter(int levelOrdinal)
    {
        int chapter, level;
        GetLevelChapterAndLevel(levelOrdinal, out chapter, out level);
        return IsLastLevelAtChapter(chapter, level);
    }

    /// <summary>
    /// 设置当前章节和关卡数
    /// </summary>
    /// <param name="chaptersIndex">ChaptersIndex</param>
    /// <param name="levelIndex">LevelIndex</param>
    public void SetCurrentChaptersAndLevel(int chaptersIndex, int levelIndex)
    {
        // The chapter and level are turned into an ordinal with the loaded chapter sizes, then
        // handled as an ordinal.
        SetCurrentLevelOrdinal(GetLevelOrdinal(chaptersIndex, levelIndex));
    }

    public void SetCurrentLevelOrdinal(int levelOrdinal)
    {
        // Ordinals past TOTAL_LEVELS are pinned to it.
        if (levelOrdinal > TOTAL_LEVELS)
        {
            levelOrdinal = TOTAL_LEVELS;
        }
        // Whenever the target differs from the unlocked ordinal, the LevelRecordController record
        // kept for the unlocked ordinal is removed.
        if (progressInfo.unlockedLevelOrdinal != levelOrdinal)
        {
            MonoSingleton<LevelRecordController>.Instance.RemoveRecord(progressInfo.unlockedLevelOrdinal);
        }
        // Moving to a different level discards its saved in-progress answers. No save happens yet;
        // Save at the end persists it.
        if (progressInfo.currentLevelOrdinal != levelOrdinal)
        {
            SetLevelProgress(null, false);
        }

        progressInfo.currentLevelOrdinal = levelOrdinal;
        // The unlocked ordinal only rises. GameState's unlocked chapter and level are refreshed
        // only when it does.
        if (progressInfo.unlockedLevelOrdinal < progressInfo.currentLevelOrdinal)
        {
            progressInfo.unlockedLevelOrdinal = progressInfo.currentLevelOrdinal;

            GetLevelChapterAndLevel(progressInfo.unlockedLevelOrdinal, out GameState.unlockedChapter, out GameState.unlockedLevel);
            IsNewLevelUnlocked = true;
        }
        else
        {
            IsNewLevelUnlocked = false;
        }

        GetLevelChapterAndLevel(progressInfo.currentLevelOrdinal, out GameState.currentChapter, out GameState.currentLevel);
        Save();
    }

    /// <summary>
    /// 获取挑战赛关卡结束后的奖励金额
    /// </summary>
    /// <param name="levelOrdinal">LevelOrdinal</param>
    /// <returns>Amount</returns>
    public int GetHangmanRewardAmount(int levelOrdinal)
    {
        JSONNode serverTrigger = MonoSingleton<ConfigController>.Instance.GetServerTrigger("hangman");
        // Returns the configured "chapter_clear_bonus" for hangman, or 2 when no such trigger
        // exists.
        return serverTrigger != null ? serverTrigger["chapter_clear_bonus"].AsInt : 2;
    }

    /// <summary>
    /// 读取关卡进度
    /// </summary>
    /// <returns>Progress</returns>
    public string[] GetLevelProgress()
    {
        // May be null after SetLevelProgress(null) or for fresh progress.
        return progressInfo.levelProgress;
    }

    /// <summary>
    /// 设置关卡进度
    /// </summary>
    /// <param name="progress">Progress</param>
    public void SetLevelProgress(string[] progress, bool autoSave = true)
    {
        // Passing autoSave false lets callers such as SetCurrentLevelOrdinal batch this change
        // into a later Save.
        progressInfo.levelProgress = progress;
        if (autoSave)
        {
            Save();
        }
    }

    /// <summary>
    /// 从本地缓存中恢复挑战赛记录
    /// </summary>
    private void RestoreHangmanRecordsFromCache()
    {
        string values = CPlayerPrefs.GetString("main_hangman_records");
        // HangmanRecord.ParseRecords turns the stored pref string into the list that Get and Add
        // search.
        hangmanRecords = HangmanRecord.ParseRecords(values);
    }

    /// <summary>
    /// 获取挑战赛记录
    /// </summary>
    /// <param name="levelOrdinal">Level Ordinal</param>
    /// <returns>Hangman Record</returns>
    public HangmanRecord GetHangmanRecord(int levelOrdinal)
    {
        // Returns the first record whose ordinal matches.
        return hangmanRecords.Find(x => x.levelOrdinal == levelOrdinal);
    }

    /// <summary>
    /// 添加挑战赛记录
    /// </summary>
    /// <param name="record">Record</param>
    /// <param name="autoSave">Auto Save</param>
    public void AddHangmanRecord(HangmanRecord record, bool autoSave = true)
    {
        // One record is kept per ordinal: a match is replaced, otherwise the record is appended.
        // The whole list is reformatted into the pref on every call, and flushed to disk only when
        // autoSave is set.
        int index = hangmanRecords.FindIndex(x => x.levelOrdinal == record.levelOrdinal);
        if (index >= 0)
        {
            hangmanRecords[index] = record;
        }
        else
        {
            hangmanRecords.Add(record);
        }
        CPlayerPrefs.SetString("main_hangman_records", HangmanRecord.FormatRecords(hangmanRecords));
        if (autoSave)
        {
            CPlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 获取已经PAN单词的索引列表
    /// </summary>
    /// <returns>Indexes</returns>
    public List<int> GetPanWordIndexes()
    {
        List<int> indexes = new List<int>();
        // Keyed by the current chapter and level, and stored as '-'-joined integers such as
        // "3-0-5". An empty or missing value gives an empty list.
        string indexString = CPlayerPrefs.GetString(PrefKeys.GetPanWordKey(GameState.currentChapter, GameState.currentLevel));
        if (!string.IsNullOrEmpty(indexString))
        {
            string[] tokens = indexString.Split('-');
            for (int i = 0; i < tokens.Length; i++)
            {
                indexes.Add(Convert.ToInt32(tokens[i]));
            }
        }
        return indexes;
    }

    /// <summary>
    /// 设置已经PAN单词的索引列表
    /// </summary>
    /// <param name="indexes">Indexes</param>
    public void SetPanWordIndexes(List<int> indexes, int chapter, int level)
    {
        StringBuilder stringBuilder = new StringBuilder();
        int i = 0;
        foreach (int index in indexes)
        {
            // Joins the indexes with '-', so [3,0,5] becomes "3-0-5" and an empty list becomes "".
            // The pref is saved immediately.
            stringBuilder.Append(index);
            if (i + 1 != indexes.Count)
            {
                stringBuilder.Append('-');
            }
            i++;
        }
        CPlayerPrefs.SetString(PrefKeys.GetPanWordKey(chapter, level), stringBuilder.ToString());
        CPlayerPrefs.Save();
    }

    /// <summary>
    /// 获取当前关卡的激活的额外得到的词列表
    /// </summary>
    /// <returns>Extra Words</returns>
    public List<string> GetCurrentLevelUnleashedExtraWords()
    {
        List<string> extraWords = GetUnleashedExtraWords(GameState.currentChapter, GameState.currentLevel);
        // GetUnleashedExtraWords returns the converted list, and the null check substitutes an
        // empty one if it comes back null.
        return extraWords ?? new List<string>();
    }

    /// <summary>
    /// 获取指定关卡的激活的额外得到的词列表
    /// </summary>
    /// <param name="chapter">Chapter</param>
    /// <param name="level">Level</param>
    /// <returns>Extra Words</returns>
    public List<string> GetUnleashedExtraWords(int chapter, int level)
    {
        // Finds every record for that chapter and level, whether or not it has been received.
        List<GameExtraWordRecord> extraWordRecords = extraWordProgressInfo.extraWordRecords.FindAll(x => x.chapter == chapter && x.level == level);
        return extraWordRecords.ConvertAll(x => x.word);
    }

    /// <summary>
    /// 增加激活的额外词
    /// </summary>
    /// <param name="word">Word</param>
    /// <param name="chapter">Chapter</param>
    /// <param name="level">Level</param>
    public void AddExtraWord(string word, int chapter, int level)
    {
        // A word already recorded for the same chapter and level, matched by AnswerInfo.Equals, is
        // ignored. Otherwise it is added as unreceived and saved at once.
        if (extraWordProgressInfo.extraWordRecords.Exists(x => x.chapter == chapter && x.level == level && AnswerInfo.Equals(x.word, word)))
        {
            return;
        }
        GameExtraWordRecord extraWord = new GameExtraWordRecord();
        extraWord.chapter = chapter;
        extraWord.level = level;
        extraWord.word = word;
        extraWord.received = false;

        extraWordProgressInfo.extraWordRecords.Add(extraWord);
        SaveExtraWords();
    }

    /// <summary>
    /// 激活指定个数的得到的词
    /// </summary>
    /// <param name="count">Count</param>
    /// <returns>Success?</returns>
    public bool ReceiveExtraWords(int count)
    {
        // Marks the first count unreceived words in list order. When fewer remain, nothing changes
        // and it returns false.
        List<GameExtraWordRecord> unreceivedRecords = extraWordProgressInfo.extraWordRecords.FindAll(x => x.received == false);
        if (unreceivedRecords.Count >= count)
        {
            for (int i = 0; i < count; i++)
            {
                unreceivedRecords[i].received = true;
            }

            // receivedCount grows by one per successful call, whatever count is. For example,
            // claiming 10 of 12 unreceived words moves it from 0 to 1, so the threshold rises to
            // 15 and the bonus to 35.
            extraWordProgressInfo.receivedCount++;
            SaveExtraWords();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 解锁的额外词数目
    /// </summary>
    /// <returns>Count</returns>
    public int GetAllUnleashedExtraWordsCount()
    {
        // Counts every recorded extra word, received or not.
        return extraWordProgressInfo.extraWordRecords.Count;
    }

    /// <summary>
    /// 未接受的额外词数目
    /// </summary>
    /// <returns>Count</returns>
    public int GetAllUnreceivedExtraWordsCount()
    {
        // Counts only the records still marked unreceived; ReceiveExtraWords compares the same set
        // against its count.
        List<GameExtraWordRecord> unreceivedRecords = extraWordProgressInfo.extraWordRecords.FindAll(x => x.received == false);
        return unreceivedRecords.Count;
    }

    /// <summary>
    /// 获取额外词阈值
    /// </summary>
    /// <returns>Thres Hold</returns>
    public int GetExtraWordThresHold()
    {
        // 10 plus 5 per receipt, for example 10 at 0 receipts and 20 at 2.
        return 10 + 5 * extraWordProgressInfo.receivedCount;
    }

    /// <summary>
    /// 获取额外词奖金
    /// </summary>
    /// <returns>Bonus Amount</returns>
    public int GetExtraWordBonus()
    {
        // 25 plus 10 per receipt, for example 25 at 0 receipts and 45 at 2.
        return 25 + 10 * extraWordProgressInfo.receivedCount;
    }

    /// <summary>
    /// 保存
    /// </summary>
    private void Save()
    {
        // The pref string is written first in the "unlocked,current" form. OnInit falls back to it
        // when the progress file is skipped, missing or unreadable.
        string levelProgressRecordValue = string.Format("{0},{1}", progressInfo.unlockedLevelOrdinal, progressInfo.currentLevelOrdinal);
        CPlayerPrefs.SetString("level_progress_record", levelProgressRecordValue);
        CPlayerPrefs.Save();

        try
        {
            // A failed file write is reported as "save_failed" and not rethrown; the pref copy has
            // already been saved.
            CacheUtil<GameNewProgressInfo>.Save(progressInfo, progressFileName);
        }
        catch (Exception ex)
        {
            PlatformUtils.ReportEvent("save_failed", progressFileName);
        }
    }

    /// <summary>
    /// 保存Extra Word
    /// </summary>
    private void SaveExtraWords()
    {
        try
        {
            // Same handling as Save: a failure is reported as "save_failed" with the file name and
            // not rethrown.
            CacheUtil<GameExtraWordProgressInfo>.Save(extraWordProgressInfo, extraWordFileName);
        }
        catch (Exception ex)
        {
            PlatformUtils.ReportEvent("save_failed", extraWordFileName);
        }
    }

    /// <summary>
    /// 保存WordDataFormat
    /// </summary>
    public void SaveWordDataFormat()
    {
        try
        {
            // Same handling as Save: a failure is reported as "save_failed" and not rethrown.
            CacheUtil<WordDataFormat>.Save(WordDataFormat, wordDataFormatFileName);
        }
        catch (Exception ex)
        {
            PlatformUtils.ReportEvent("save_failed", wordDataFormatFileName);
        }
    }

    /// <summary>
    /// Time Limitd是否解锁
    /// </summary>
    public bool TimeLimitedIsUnLock()
    {
        // The Time mode entry decides whether the mode is enabled from the unlocked ordinal. A
        // missing entry counts as locked.
        PlayModeEntryInfo infoEntry = MonoSingleton<PlayModeController>.Instance.GetEntryInfo(PlayMode.Time);
        return infoEntry != null && infoEntry.IsEnabled(GetUnlockedLevelOrdinal());
    }
}
