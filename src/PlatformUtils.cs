/*
 * Wraps the Android Java helpers for purchases, analytics, ratings, notifications, remote config,
 * banners and level replacement behind static methods. The static constructor resolves each Java
 * class once on Android and reads the device UUID and the version code. Most methods then check
 * their own class handle. When it is missing they return a neutral value such as null, false, 0,
 * an empty string or the given default, so the same calls also run in the editor and on other
 * platforms. A few answers come only from the UUID, and a few methods return fixed values.
 */
using SimpleJSON;
using System;
using UnityEngine.SceneManagement;
using UnityEngine;

public class PlatformUtils {

    public const string ABT_CHANGE_BACKGROUND = "122";
    public const string ABT_LEVEL_HIDE_LETTER = "123";
    public const string ABT_TRY_SNAKE_MODE = "124";

    private static AndroidJavaClass activityClass;
    private static AndroidJavaClass androidUtility;
    private static AndroidJavaClass firebaseAnalyticsHelperClass;
    private static AndroidJavaClass analyticsHelperClass;
    private static AndroidJavaClass userNotificationManagerClass;
    private static AndroidJavaClass levelReplaceClass;
    private static AndroidJavaClass remoteConfigHelper;

    /// <summary>
    /// This flag is process-wide. It makes Recordwin forward only the first win of each app run.
    /// </summary>
    private static bool hasWon = false;
    /// <summary>
    /// After the static constructor this is never null or empty, because it falls back to the
    /// literal "null". parseLastUUidNumber and IsEqualToUUid rely on that.
    /// </summary>
    private static string androidUuid;
    /// <summary>
    /// Holds a value from 0 to 15, taken from the last hex character of the UUID and fixed for the
    /// whole process.
    /// </summary>
    private static int lastUuidNumber;
    /// <summary>
    /// This is the app version code read from Java. It stays 0 when the utility class was not
    /// resolved.
    /// </summary>
    private static int buildNumber;

    /// <summary>
    /// Any exception during lookup is swallowed. Classes created before the failing one keep their
    /// handles and the later ones stay null, which is why each method checks its own handle.
    /// </summary>
    static PlatformUtils() {
        if (Application.platform == RuntimePlatform.Android) {
            try {
                activityClass = new AndroidJavaClass("com.word.puzzle.game.connect.UnityPlayerActivity");
                androidUtility = new AndroidJavaClass("com.word.puzzle.game.connect.util.Utility");
                remoteConfigHelper = new AndroidJavaClass("com.word.puzzle.game.connect.config.RemoteConfigHelper");
                analyticsHelperClass = new AndroidJavaClass("com.word.puzzle.game.connect.analytics.AnalyticsHelper");
                firebaseAnalyticsHelperClass = new AndroidJavaClass("com.word.puzzle.game.connect.analytics.FirebaseAnalyticsHelper");
                userNotificationManagerClass = new AndroidJavaClass("com.word.puzzle.game.connect.notification.UserNotificationManager");
                levelReplaceClass = new AndroidJavaClass("com.word.puzzle.game.connect.adbridge.LevelBridge");

                if (activityClass != null) {
                    androidUuid = activityClass.CallStatic<string>("getAndroidUuid");
                }
            } catch {
            }
        } 
        // Normalising a missing UUID here guarantees at least one character for the parsing below
        // to index.
        if (string.IsNullOrEmpty(androidUuid)) {
            androidUuid = "null";
        }
        if (androidUtility != null) {
            buildNumber = androidUtility.CallStatic<int>("getVersionCode");
        }
        // This must run after the UUID fallback above, because parsing reads the UUID's last
        // character.
        lastUuidNumber = parseLastUUidNumber();
    }

    public static string GetSkuPrice(string sku) {
        // A null result only means the activity class is unavailable, not that the SKU has no
        // price.
        if (activityClass == null) {
            return null;
        }
        return activityClass.CallStatic<string>("getSkuPrice", sku);
    }

    public static void BuyDiamond(string sku) {
        if (activityClass == null) {
            return;
        }
        // The IAP-verification switch is sent as text through bool.ToString, so Java receives
        // "True" or "False".
        activityClass.CallStatic("buyDiamonds", sku, MonoSingleton<ConfigController>.Instance.GetVerifyIAPEnabled().ToString());
    }

    public static void BuySubscription(string sku) {
        if (activityClass == null) {
            return;
        }
        activityClass.CallStatic("startSubscription", sku,
                                 MonoSingleton<ConfigController>.Instance.GetVerifyIAPEnabled().ToString());
    }

    public static void RestorePurchases() {
    }

    public static bool IsWeeklyCardAvailable() {
        if (activityClass == null) {
            return false;
        }
        return activityClass.CallStatic<bool>("isWeeklyCardAvailable");
    }

    public static bool IsSubscriptionAvailable() {
        if (activityClass == null) {
            return false;
        }
        return activityClass.CallStatic<bool>("isSubscriptionAvailable");
    }

    public static bool IsInstallTimeValidForVIP() {
        if (activityClass == null) {
            return false;
        }
        return activityClass.CallStatic<bool>("isInstallTimeValidForVIP");
    }

    public static bool IsAdFreeUser() {
        if (activityClass == null) {
            return false;
        }
        return activityClass.CallStatic<bool>("getRemoveAdsUnlocked");
    }

    public static string GetViewConfig(int viewId) {
        if (activityClass == null) {
            return null;
        }
        return activityClass.CallStatic<string>("getViewConfig", viewId);
    }

    /// <summary>
    /// The Unity console log happens on every platform. The Java call happens only on Android with
    /// the helper resolved, and an omitted label is sent as an empty string.
    /// </summary>
    public static void ReportEvent(string category, string action, string label = "") {
        if (Application.platform == RuntimePlatform.Android && analyticsHelperClass != null) {
            analyticsHelperClass.CallStatic("sendEvents", category, action, label);
        }
        Debug.Log("Analytics.SE: " + category + "," + action + "," + label);
    }

    /// <summary>
    /// Uses the same guard and logging as ReportEvent but calls the Java real-time method, and the
    /// log line is tagged SRE instead of SE.
    /// </summary>
    public static void ReportRealTimeEvent(string category, string action, string label = "") {
        if (Application.platform == RuntimePlatform.Android && analyticsHelperClass != null) {
            analyticsHelperClass.CallStatic("sendRealTimeEvents", category, action, label);
        }
        Debug.Log("Analytics.SRE: " + category + "," + action + "," + label);
    }

    public static void ContactUs() {
        if (activityClass == null) {
            return;
        }
        activityClass.CallStatic("sendFeedback");
    }

    public static void ShareApp() {
        if (activityClass == null) {
            return;
        }
        activityClass.CallStatic("shareApp");
    }

    public static string GetReferKeyword() {
        return null;
    }

    public static void RecordGameWinForRating() {
        if (Application.platform == RuntimePlatform.Android && androidUtility != null) {
            androidUtility.CallStatic("recordRatingTriggerEventTimes");
        }
    }

    public static bool IsFirstDay() {
        if (Application.platform == RuntimePlatform.Android && androidUtility != null) {
            return androidUtility.CallStatic<bool>("isFirstDay");
        }
        return false;
    }

    /// <summary>
    /// Returns whatever Java reports from ratingUsOnTrigger, or false off Android or without the
    /// utility class.
    /// </summary>
    public static bool ShowRatingIfNecessary() {
        if (Application.platform == RuntimePlatform.Android && androidUtility != null) {
            return androidUtility.CallStatic<bool>("ratingUsOnTrigger");
        }
        return false;
    }

    public static bool IsHangmanEnabled() {
        // Asks the Java feature switch for the key "hang_man". Returns false without the utility
        // class.
        if (androidUtility == null) {
            return false;
        }
        return androidUtility.CallStatic<bool>("isFuncSwitchOn" , "hang_man");
    }

    /// <summary>
    /// Without the activity class the directory comes from Unity's persistentDataPath instead of
    /// Java.
    /// </summary>
    public static string GetCachedPath() {
        if (activityClass == null) {
            return UnityEngine.Application.persistentDataPath;
        }
        return activityClass.CallStatic<string>("getDataFilesDir");
    }

    public static string GetServerConfig(string key) {
        if (activityClass == null) {
            return null;
        }
        return activityClass.CallStatic<string>("getConfig", key);
    }

    public static string getConfigString() {
        return getConfigString(0);
    }

    /// <summary>
    /// Sends the current upgrade and ad counters, the level ordinal, the currency amount, purchase
    /// figures and isForce as strings, in this fixed argument order. The parameterless overload
    /// passes isForce as 0.
    /// </summary>
    public static string getConfigString(int isForce) {
        if (activityClass == null) {
            return null;
        }
        return activityClass.CallStatic<string>("getConfigString",
                                                ReportHelper.Strategy.upgrade.ToString(),
                                                MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal().ToString(),
                                                CurrencyController.GetCurrencyAmount().ToString(),
                                                ReportHelper.Strategy.ad_fill.ToString(),
                                                ReportHelper.Strategy.ad_impression.ToString(),
                                                ReportHelper.Strategy.ad_complete.ToString(),
                                                ReportHelper.Strategy.ad_click.ToString(),
                                                ReportHelper.Strategy.purchase_amount.ToString(),
                                                ReportHelper.Strategy.purchase_count.ToString(),
                                                ReportHelper.Strategy.last_purchase_level.ToString(),
                                                isForce.ToString());
    }

    public static string GetHomeConfigString() {
        if (activityClass == null) {
            return null;
        }
        return activityClass.CallStatic<string>("getHomeConfig");
    }

    public static void RecordAppEvent(string name) {
        if (activityClass == null) {
            return;
        }
        activityClass.CallStatic("logEvent", name);
    }

    /// <summary>
    /// Only the first call per process reaches RecordFirstWin. The flag is set even when the
    /// activity class is missing, so later calls do nothing either way.
    /// </summary>
    public static void Recordwin() {
        if (hasWon)
            return;

        hasWon = true;
        RecordFirstWin();
    }

    private static void RecordFirstWin() {
        if (activityClass == null) {
            return;
        }
        activityClass.CallStatic("recordFirstWin");
    }

    public static void ShowBanner() {
        if (activityClass == null) {
            return;
        }

        // Looks up the ad config for position 8 and takes the key of the first entry whose
        // ad_network is 4 or 10. No banner is requested if no entry matches or the chosen key is
        // empty.
        DraviVik.AdPositionConfig positionConfig = AppAdConfigs.GetAdConfig(8);
        string pidKey = null;
        if (positionConfig != null && positionConfig.ads != null) {
            foreach (DraviVik.AdKeyConfig keyConfig in positionConfig.ads) {
                if (keyConfig.ad_network == 4 ||
                    keyConfig.ad_network == 10) {
                    pidKey = keyConfig.key;
                    break;
                }
            }
        }
        if (string.IsNullOrEmpty(pidKey)) {
            return;
        }
        activityClass.CallStatic("showBanner", pidKey);
    }

    public static void HideBanner() {
        if (activityClass == null) {
            return;
        }
        activityClass.CallStatic("hideBanner");
    }

    /// <summary>
    /// True when the UUID's last hex digit is 0 to 7, which is 8 of the 16 possible values. Off
    /// Android the "null" fallback ends in 'l', which parses to 0 and so counts as true.
    /// </summary>
    public static bool IsPercentExtra() {
        return lastUuidNumber < 8;
    }

    /// <summary>
    /// Fixed to true on every platform, with no Java call.
    /// </summary>
    public static bool IsShopStyleList() {
        return true;
    }

    public static bool IsLevelGroupB() {
        return true;
    }

    /// <summary>
    /// The comparison is ordinal and ignores case. With the fallback UUID, a value of "NULL"
    /// compares equal.
    /// </summary>
    public static bool IsEqualToUUid(string value) {
        return 0 == String.Compare(value, androidUuid, System.StringComparison.OrdinalIgnoreCase);
    }


    /// <summary>
    /// Returns true once a non-empty code has been handed to Java. The return value does not say
    /// whether the code was accepted.
    /// </summary>
    public static bool TryVerifyGiftCode(string giftCode) {
        if (activityClass == null) {
            return false;
        }
        if (string.IsNullOrEmpty(giftCode)) {
            return false;
        }
        activityClass.CallStatic("verifyGiftCode", giftCode);
        return true;
    }

    public static bool IsLaunchFromNotification() {
        if (userNotificationManagerClass != null) {
            return userNotificationManagerClass.CallStatic<bool>("isFromNotification");
        }
        return false;
    }

    public static bool ShouldLaunchLuckySpin() {
        if (userNotificationManagerClass != null) {
            return userNotificationManagerClass.CallStatic<bool>("shouldLaunchLuckySpin");
        }
        return false;
    }

    /// <summary>
    /// Returns 0 when the notification manager is missing. Any other value is whatever Java's
    /// shouldStartNewMode returns.
    /// </summary>
    public static int GetNewGameMode() {
        if (userNotificationManagerClass != null) {
            return userNotificationManagerClass.CallStatic<int>("shouldStartNewMode");
        }
        return 0;
    }

    public static void ReportFirstOperation() {
        if (userNotificationManagerClass != null) {
            userNotificationManagerClass.CallStatic("recordFirstOperation");
        }
    }

    /// <summary>
    /// A null or empty answer forces miss to 0 and answer to an empty string before the call, so
    /// Java never receives a null answer. The current currency balance is sent as the fourth
    /// argument.
    /// </summary>
    public static void ReportCurrentMiss(int miss, string answer, int level) {
        if (string.IsNullOrEmpty(answer)) {
            miss = 0;
            answer = string.Empty;
        }
        if (userNotificationManagerClass != null) {
            userNotificationManagerClass.CallStatic("recordCurrentMiss", miss, answer, level, CurrencyController.GetBalance());
        }
    }

    /// <summary>
    /// Formats the message as "db_" followed by category, action and label separated by spaces, so
    /// ("level","win","12") gives "db_level win 12". It sends this through AndroidAdBridge instead
    /// of the classes held here.
    /// </summary>
    public static void ReportDebugEvent(string category, string action, string label) {
        string eventString = string.Format("db_{0} {1} {2}", category, action, label);
        AndroidAdBridge.Instance.logMsg(eventString);
    }

    /// <summary>
    /// Reads the UUID's last character as a hex digit after lowercasing: '7' gives 7, 'B' gives 11,
    /// and any other character, such as the 'l' of "null", gives 0.
    /// </summary>
    private static int parseLastUUidNumber() {
        int length = androidUuid.Length;
        char ch = androidUuid.ToLowerInvariant()[length - 1];
        if (ch >= '0' && ch <= '9') {
            return ch - '0';
        }
        if (ch >= 'a' && ch <= 'f') {
            return (ch - 'a' + 10);
        }
        return 0;
    }

    /// <summary>
    /// Nothing is returned here. isCallback defaults to 1 and is forwarded unchanged, and
    /// getLevelsString reads level data through a separate Java call.
    /// </summary>
    public static void requsetLevelData(int requestLevel, int isCallback = 1) {
        if (levelReplaceClass == null) {
            return;
        }
        levelReplaceClass.CallStatic("requestLevelData", requestLevel, isCallback);
    }

    /// <summary>
    /// Returns an empty string, not null, when the level bridge class is missing.
    /// </summary>
    public static string getLevelsString(int requestLevel) {
        if (levelReplaceClass == null) {
            return string.Empty;
        }
        return levelReplaceClass.CallStatic<string>("getLevelData", requestLevel);
    }

    public static bool IsTestLevel() {
        if (levelReplaceClass == null) {
            return false;
        }
        return levelReplaceClass.CallStatic<bool>("isTestLevel");
    }

    public static bool IsReplaceLevel(int level) {
        if (levelReplaceClass == null) {
            return false;
        }
        return levelReplaceClass.CallStatic<bool>("isReplaceLevel", level);
    }

    public static string GetLevelInfoString(int lettersCount, int answersCount, int answersLettersCount) {
        if (levelReplaceClass == null) {
            return null;
        }
        return levelReplaceClass.CallStatic<string>("getLevelInfo", lettersCount,  answersCount, answersLettersCount);
    }

    /// <summary>
    /// Null off Android or when the analytics helper is missing. Otherwise it returns whatever
    /// group string Java gives for testId.
    /// </summary>
    public static string GetTestUserGroup(string testId) {
        if (UnityEngine.Application.platform == RuntimePlatform.Android) {
            if (analyticsHelperClass != null) {
                var group = analyticsHelperClass.CallStatic<string>("getTestUserGroup", testId);
                return group;
            }
        }
        return null;
    }

    public static int GetBuildNumber() {
        return buildNumber;
    }

    public static void ReportEventByFireBase(string eventName, string paramsJson) {
        if (UnityEngine.Application.platform == RuntimePlatform.Android) {
            if (firebaseAnalyticsHelperClass != null) {
                firebaseAnalyticsHelperClass.CallStatic("sendEvent", eventName, paramsJson);
            }
        }
    }

    public static bool IsUserBehaviorLogEnable() {
        if (UnityEngine.Application.platform == RuntimePlatform.Android && activityClass != null) {
            return activityClass.CallStatic<bool>("isUserBehaviorLogEnable");
        }
        return false;
    }

    public static bool IsFucEnableByRemoteKey(string key) {
        if (UnityEngine.Application.platform == RuntimePlatform.Android) {
            if (remoteConfigHelper != null) {
                return remoteConfigHelper.CallStatic<bool>("isKeyEnable", key);
            }
        }
        return false;
    }

    /// <summary>
    /// defaultValue is used only when the Java helper is unavailable. It is not passed to Java, so
    /// on Android the result comes entirely from getValueByKey.
    /// </summary>
    public static int GetValueByRemoteKey(string key, int defaultValue) {
        if (UnityEngine.Application.platform == RuntimePlatform.Android) {
            if (remoteConfigHelper != null) {
                return remoteConfigHelper.CallStatic<int>("getValueByKey", key);
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Returns zero off Android or without the activity class.
    /// </summary>
    public static int getLoginRewardDiamond() {
        if (UnityEngine.Application.platform == RuntimePlatform.Android && activityClass != null) {
            return activityClass.CallStatic<int>("getLoginRewardDiamond");
        }
        return 0;
    }

    /// <summary>
    /// Forwards to the Java method named recordWelcomeBack.
    /// </summary>
    public static void recordLoginRewardShown() {
        if (UnityEngine.Application.platform == RuntimePlatform.Android && activityClass != null) {
            activityClass.CallStatic("recordWelcomeBack");
        }
    }

    public static void RequestNotification() {
        
    }

    /// <summary>
    /// This and OpenInMarket return false when the utility class is missing.
    /// </summary>
    public static bool IsAppInstalled(string pkg_appStoreId) {
        if (androidUtility != null) {
            return androidUtility.CallStatic<bool>("isAppInstalled", pkg_appStoreId);
        }
        return false;
    }

    public static bool OpenInMarket(string pkg_appStoreId) {
        if (androidUtility != null) {
            return androidUtility.CallStatic<bool>("openInMarket", pkg_appStoreId);
        }
        return false;
    }

    public static void TrackTrVideoAdClickLog(string appId, string pkg) {
        if (androidUtility != null) {
            androidUtility.CallStatic("trackTrVideoAdClickLog", appId, pkg);
        }
    }

    public static string GetLaunchURLString() {
        return null;
    }
}
