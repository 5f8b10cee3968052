using System;
using System.Globalization;

/// <summary>
/// What this user is offered and which logs are sent: launch, VIP and subscription state,
/// ad policy, log switches, spin and hint-dialog flags and video watch counts. Flags and counts
/// are kept in prefs; VIP and subscription state is only ever what the app's billing reports, and
/// the policy values and log switches come from the app's remote config.
/// </summary>
public static class UserStrategy
{
    private const string LAUNCHED = "launched";
    private const string LUCKY_SPINNED = "lucky_spinned";
    private const string NOT_SHOW_HINT_DIALOG = "not_show_hint_dialog";
    private const string DATE_FORMAT = "yyyy-MM-dd";

    private static bool isFirstLaunch;
    private static GameMaster launchedBy;

    #region Launch
    /// <summary>
    /// True for the whole of the app's first run, false on every later one. Decided at the first
    /// call of a run (a run is one GameMaster), which marks the install as launched; without the
    /// mark it is decided again, as cleared prefs are a fresh install.
    /// </summary>
    public static bool IsFirstLaunch()
    {
        GameMaster run = GameMaster.Instance;
        bool isNewRun = run != null && !ReferenceEquals(launchedBy, null) && !ReferenceEquals(run, launchedBy);
        if (isNewRun || !CPlayerPrefs.HasKey(LAUNCHED))
        {
            isFirstLaunch = !CPlayerPrefs.HasKey(LAUNCHED);
            CPlayerPrefs.SetBool(LAUNCHED, true);
        }
        if (run != null)
        {
            launchedBy = run;
        }
        return isFirstLaunch;
    }
    #endregion

    #region VIP and subscription
    private static bool IsVIP()
    {
        return PlatformUtils.IsWeeklyCardAvailable() || PlatformUtils.IsSubscriptionAvailable();
    }

    /// <summary>
    /// Ad-free by purchase, or as a VIP.
    /// </summary>
    private static bool IsAdRemoved()
    {
        return PlatformUtils.IsAdFreeUser() || IsVIP();
    }

    /// <summary>
    /// The VIP offer is shown to those who are not VIP yet, unless the config disables it.
    /// </summary>
    public static bool IsShowVIPEntry()
    {
        ConfigController config = MonoSingleton<ConfigController>.Instance;
        if (config != null && config.IsVIPButtonDisabled() != 0)
        {
            return false;
        }
        return !IsVIP();
    }

    public static bool IsShowLevelClearVIPEntry()
    {
        return IsShowVIPEntry() && PlatformUtils.IsFucEnableByRemoteKey("level_clear_vip");
    }

    /// <summary>
    /// The home page's VIP guide: at most once a day, to installs the app finds old enough for it.
    /// </summary>
    public static bool ShouldShowVIPGuideInMainPage()
    {
        return IsShowVIPEntry() && PlatformUtils.IsInstallTimeValidForVIP() && !IsToday(PrefKeys.LAST_MAIN_PAGE_SHOW_VIP_GUIDE_TIME);
    }

    public static void RecordLastMainPageVIPGuideShowTime()
    {
        RecordToday(PrefKeys.LAST_MAIN_PAGE_SHOW_VIP_GUIDE_TIME);
    }

    /// <summary>
    /// A subscriber gets the daily diamonds once a day; only the app's billing makes a subscriber.
    /// </summary>
    public static bool IsSubscriptionRewardDiamondsEnabel()
    {
        return PlatformUtils.IsSubscriptionAvailable() && !IsToday(PrefKeys.LAST_SUBSCRIPTION_REWARD_DIAMONDS_TIME);
    }

    public static void RecordRewardDiamondsGotTime()
    {
        RecordToday(PrefKeys.LAST_SUBSCRIPTION_REWARD_DIAMONDS_TIME);
    }
    #endregion

    #region Ad policy
    /// <summary>
    /// The interstitial after a won level, from the configured level on, never for ad-free users.
    /// </summary>
    public static bool ShouldShowWinAD(int levelOrdinal)
    {
        return !IsAdRemoved() && levelOrdinal >= GetRemoteValue("win_ad_level", 10);
    }

    /// <summary>
    /// The double-reward video of chapter clear and daily reward is loaded from the configured
    /// level of the first chapter on.
    /// </summary>
    public static bool ShouldLoadDoubleAD(int level, int chapter)
    {
        return chapter > 1 || level >= GetRemoteValue("double_ad_level", 3);
    }

    public static bool ShouldShowLevelRewardAD(int levelOrdinal)
    {
        return levelOrdinal >= GetRemoteValue("level_reward_ad_level", 3);
    }

    public static bool IsShowFloatAd()
    {
        return !IsAdRemoved() && PlatformUtils.IsFucEnableByRemoteKey("float_ad");
    }
    #endregion

    #region Log switches and milestones
    public static int getFBLowLevelValue() { return GetRemoteValue("fb_low_level", 3); }
    public static int getFBMidLevelValue() { return GetRemoteValue("fb_mid_level", 10); }
    public static int getFBHighLevelValue() { return GetRemoteValue("fb_high_level", 30); }
    public static int getAdWordsLowLevelValue() { return GetRemoteValue("adw_low_level", 5); }
    public static int getAdWordsMidLevelValue() { return GetRemoteValue("adw_mid_level", 15); }
    public static int getAdWordsHighLevelValue() { return GetRemoteValue("adw_high_level", 30); }

    public static bool isLowLevelLogEnable() { return PlatformUtils.IsFucEnableByRemoteKey("fb_low_level_log"); }
    public static bool isMidLevelLogEnable() { return PlatformUtils.IsFucEnableByRemoteKey("fb_mid_level_log"); }
    public static bool isHighLevelLogEnable() { return PlatformUtils.IsFucEnableByRemoteKey("fb_high_level_log"); }
    public static bool isLevelFinishLogEnable() { return PlatformUtils.IsFucEnableByRemoteKey("level_finish_log"); }
    public static bool isHintAdLogEnable() { return PlatformUtils.IsFucEnableByRemoteKey("hint_ad_log"); }
    public static bool isDoubleAdLogEnable() { return PlatformUtils.IsFucEnableByRemoteKey("double_ad_log"); }
    public static bool isHomeStartLogEnable() { return PlatformUtils.IsFucEnableByRemoteKey("home_start_log"); }

    /// <summary>
    /// The pref key that marks a once-only log as sent, e.g. ("fb_lf", "10") gives "fb_lf_10".
    /// </summary>
    public static string GetRecordLog(string type, string value)
    {
        return string.Format("{0}_{1}", type, value);
    }

    public static bool IsRecordLog(string recordKey)
    {
        return CPlayerPrefs.GetBool(recordKey);
    }

    public static void SetRecordLog(string recordKey)
    {
        CPlayerPrefs.SetBool(recordKey, true);
    }
    #endregion

    #region Spin, hint dialog and video counts
    public static bool IsFirstLuckySpin()
    {
        return !CPlayerPrefs.GetBool(LUCKY_SPINNED);
    }

    public static void MarkSpinned()
    {
        CPlayerPrefs.SetBool(LUCKY_SPINNED, true);
    }

    /// <summary>
    /// The free-hint button explains itself in a dialog until the player ticks "don't remind me".
    /// </summary>
    public static bool isShowHintDialog()
    {
        return !CPlayerPrefs.GetBool(NOT_SHOW_HINT_DIALOG);
    }

    public static void setIsNotShowHintDialog()
    {
        CPlayerPrefs.SetBool(NOT_SHOW_HINT_DIALOG, true);
    }

    /// <summary>
    /// Counts a rewarded video watched to its reward.
    /// </summary>
    public static void RecordVideoAdWatchTimes()
    {
        CPlayerPrefs.SetInt(PrefKeys.WATCH_VIDEO_AD_TOTAL_COUNT, GetTotalVideoAdWatchTimes() + 1);
    }

    public static int GetTotalVideoAdWatchTimes()
    {
        return CPlayerPrefs.GetInt(PrefKeys.WATCH_VIDEO_AD_TOTAL_COUNT);
    }
    #endregion

    /// <summary>
    /// A level from remote config; no value, or one not above 0, gives the default.
    /// </summary>
    private static int GetRemoteValue(string key, int defaultValue)
    {
        int value = PlatformUtils.GetValueByRemoteKey(key, defaultValue);
        return value > 0 ? value : defaultValue;
    }

    private static bool IsToday(string key)
    {
        return CPlayerPrefs.GetString(key) == DateTime.Now.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
    }

    private static void RecordToday(string key)
    {
        CPlayerPrefs.SetString(key, DateTime.Now.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
    }
}
