/*
 * Gathers the numbers that go into analytics labels and sends each report through PlatformUtils as
 * a category, an action and a label. Initiazlize loads the saved StrategyFields from CPlayerPrefs
 * and compares the stored app version with the running one to classify the launch. It then stamps
 * the current version and saves. Most report methods then use Format to join the currency amount,
 * a level ordinal and StrategyFields or session counters into a hyphen-separated label. The
 * session counters are held only in static members and are never saved here.
 */
using System;
using System.Text;
using UnityEngine;

public class ReportHelper
{
    [Serializable]
    public class StrategyFields
    {
        public string version;
        public int upgrade;
        public int ad_fill; // # 广告填充数
        public int ad_impression; // # 广告展示数
        public int ad_complete; // # 完播量
        public int ad_click; // # 点击量
        public int purchase_amount; // # 付费金额（单位：美金）
        public int purchase_count; // # 付费次数
        public int last_purchase_level; // # 上次付费关卡
    }

    /// <summary>
    /// Null until Initiazlize runs, so Initiazlize must be called before any report that reads
    /// Strategy fields.
    /// </summary>
    public static StrategyFields Strategy { get; private set; }

    public static int PlayMissCount { get; set; }
    public static int PlayLevels = 0;

    public static int PlayHintCount { get; set; }

    public static int SpinShowCount { get; set; }
    public static int SpinClaimedCount { get; set; }

    public static void Initiazlize()
    {
        // The spin counters are reset each time because they are not part of the saved fields.
        SpinShowCount = 0;
        SpinClaimedCount = 0;

        try
        {
            // A missing key or JSON that fails to parse falls back to a fresh StrategyFields with
            // all defaults.
            string json = CPlayerPrefs.GetString("report_fields", null);
            if (string.IsNullOrEmpty(json))
            {
                Strategy = new StrategyFields();
            }
            else
            {
                Strategy = JsonUtility.FromJson<StrategyFields>(json);
            }
        }
        catch (Exception)
        {
            Strategy = new StrategyFields();
        }

        try
        {

            // upgrade ends up 0 for a first run or an upgrade, 1 when the version is unchanged,
            // and 2 for a downgrade or a version string that Version cannot parse.
            if (string.IsNullOrEmpty(Strategy.version))
            {
                Strategy.upgrade = 0;
            }
            else
            {
                // Example: a stored 1.2.0 against a running 1.3.0 takes the -1 case and gives 0.
                // Version needs at least major.minor, so a value such as 5 throws and lands in the
                // catch.
                var old_version = new Version(Strategy.version);
                var new_version = new Version(Application.version);
                switch (old_version.CompareTo(new_version))
                {
                    case -1:
                        Strategy.upgrade = 0;
                        break;

                    case 0:
                        Strategy.upgrade = 1;
                        break;

                    case 1:
                        Strategy.upgrade = 2; // 该用户是降级
                        break;
                }
            }
        }
        catch (Exception)
        {
            Strategy.upgrade = 2;
        }
        // The running version is stored only after the comparison, so the next launch compares
        // against this one.
        Strategy.version = Application.version;
        Save();
    }

    /// <summary>
    /// With autoSave false the explicit CPlayerPrefs.Save is left to the caller, so several writes
    /// can share one flush.
    /// </summary>
    public static void Save(bool autoSave = true)
    {
        var json = JsonUtility.ToJson(Strategy);
        CPlayerPrefs.SetString("report_fields", json);
        if (autoSave)
        {
            CPlayerPrefs.Save();
        }
    }

    public static void Hint(string action)
    {
        // Label order: currency, level, purchase count, purchase amount, last purchase level, ad
        // completions.
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, Strategy.ad_complete);

        PlatformUtils.ReportEvent("use_hint", action, label);
    }

    /// <summary>
    /// PaymentSuccess and PaymentFailed build the same label and use the same category, so only
    /// action tells the outcome apart. Pack, Diamond and the ad-loaded flag (1 or 0) sit between
    /// the purchase fields and ad_complete.
    /// </summary>
    public static void PaymentSuccess(string action, SkuInfo skuInfo, bool videoAdsLoaded)
    {
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, skuInfo.Pack, skuInfo.Diamond, videoAdsLoaded ? 1 : 0, Strategy.ad_complete);
        PlatformUtils.ReportEvent("purchase", action, label);
    }

    public static void PaymentFailed(string action, SkuInfo skuInfo, bool videoAdsLoaded)
    {
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, skuInfo.Pack, skuInfo.Diamond, videoAdsLoaded ? 1 : 0, Strategy.ad_complete);
        PlatformUtils.ReportEvent("purchase", action, label);
    }

    public static void FreeHint(string action)
    {
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, Strategy.ad_complete);

        PlatformUtils.ReportEvent("use_free_hint", action, label);
    }

    public static void NewFreeHint(string action, string label = "")
    {
        PlatformUtils.ReportEvent("video_panel", action, label);
    }

    public static void Quit(string action)
    {
        // Quit carries session figures instead of purchase ones: levels played, ad completions,
        // misses and hints used.
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), PlayLevels, Strategy.ad_complete, PlayMissCount, PlayHintCount);

        PlatformUtils.ReportEvent("quit_game", action, label);
    }

    public static void Pass(string action)
    {
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, Strategy.ad_complete);

        PlatformUtils.ReportEvent("tm_pass", action, label);
    }

    public static void Revive(string action, bool isVideoLoaded)
    {
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, Strategy.ad_complete, isVideoLoaded ? 1 : 0);

        PlatformUtils.ReportEvent("use_revive", action, label);
    }

    public static void ExtraWordsCollect(string action)
    {
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, Strategy.ad_complete);

        PlatformUtils.ReportEvent("ew_collect", action, label);
    }

    public static void Hangman(string action, int diamonds)
    {
        // {钻石总数}-{关卡数}-{付费次数}-{付费金额}-{上次付费关卡}-{广告完播量}-{钻石树}
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, Strategy.ad_complete, diamonds);

        PlatformUtils.ReportEvent("hangman", action, label);
    }

    public static void Compliment(string action, int diamonds)
    {
        // {钻石总数}-{关卡数}-{付费次数}-{付费金额}-{上次付费关卡}-{广告完播量}-{钻石树}
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, Strategy.ad_complete, diamonds);

        PlatformUtils.ReportEvent("compliment", action, label);
    }

    public static void PassLevel(string action, int levelOrdinal, int miss)
    {
        // Takes the level ordinal from the caller instead of the active scene, and puts miss last.
        var label = Format(CurrencyController.GetCurrencyAmount(), levelOrdinal, Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, Strategy.ad_complete, miss);

        PlatformUtils.ReportEvent("pass_level", action, label);
    }

    public static void LuckySpin(string action, string value)
    {
        var label = Format(CurrencyController.GetCurrencyAmount(), SceneHelper.GetCurrentActiveLevelOrdinal(), Strategy.purchase_count, Strategy.purchase_amount,
            Strategy.last_purchase_level, Strategy.ad_complete, value);

        PlatformUtils.ReportEvent("lucky_spin_panel", action, label);
    }

    public static void BalanceChange(string source, int amount)
    {
        // source fills the action slot, and the amount as text is the whole label.
        PlatformUtils.ReportEvent("balance_change", source, amount.ToString());
    }

    public static void LuckySpinRatio(string action)
    {
        LuckySpinRatio(action, string.Empty);
    }
    public static void LuckySpinRatio(string action, string label)
    {
        PlatformUtils.ReportEvent("lucky_spin_panel_ratio", action, label);
    }

    public static void CharpterClear(string action, string label)
    {
        PlatformUtils.ReportEvent("chapter_clear", action, label);
    }

    public static void LevelClear(string action, string label)
    {
        PlatformUtils.ReportEvent("level_clear", action, label);
    }

    public static void AdShowFailure(string action, string label)
    {
        // Sent through ReportRealTimeEvent, unlike every other report here.
        PlatformUtils.ReportRealTimeEvent("ad_show_failure", action, label);
    }

    public static void ModeMix(string action, string label)
    {
        PlatformUtils.ReportEvent("mode_mix", action, label);
    }

    /// <summary>
    /// Puts '-' between fields and none at the ends, so Format(120, 7, 0) gives 120-7-0. A null
    /// field adds nothing and leaves two hyphens next to each other.
    /// </summary>
    private static string Format(params object[] fields)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < fields.Length; i++)
        {
            sb.Append(fields[i]);
            if (i + 1 < fields.Length)
            {
                sb.Append('-');
            }
        }
        return sb.ToString();
    }
}
