/// <summary>
/// Taps and choices on each page, sent as "user_behavior" events (action "page_action", the level
/// as label when asked for) while the app has user-behaviour logging on, like
/// FirebaseAnalyticsUtil.recordUserBehavior.
/// </summary>
public static class UserBehaviorUtil
{
    public static void TrackUserBehavior(string page, string action, bool withLevel = false)
    {
        TrackUserBehavior(page, action, withLevel ? GetCurrentLevelName() : string.Empty);
    }

    /// <summary>
    /// For pages that serve several modes, e.g. ("cl_guide", "snake", "go", true).
    /// </summary>
    public static void TrackUserBehavior(string page, string mode, string action, bool withLevel)
    {
        TrackUserBehavior(page, mode + "_" + action, withLevel);
    }

    public static void TrackUserBehavior(string page, string action, string label)
    {
        if (!PlatformUtils.IsUserBehaviorLogEnable())
        {
            return;
        }
        PlatformUtils.ReportEvent("user_behavior", page + "_" + action, label ?? string.Empty);
    }

    /// <summary>
    /// For example, chapter "3" and level "12" give "3_12".
    /// </summary>
    public static string GetLevelName(string chapter, string level)
    {
        return chapter + "_" + level;
    }

    private static string GetCurrentLevelName()
    {
        LevelController levelController = MonoSingleton<LevelController>.Instance;
        if (levelController == null)
        {
            return string.Empty;
        }
        return GetLevelName(levelController.GetCurrentChapter().ToString(), levelController.GetCurrentLevelOrdinal().ToString());
    }
}
