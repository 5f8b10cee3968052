/*
 * Bridges cloud saving of progress through a Java class reached over JNI. Login state, login and
 * logout calls pass straight through to Java. SaveData packs the level, daily count and diamond
 * balance into JSON and uploads it only while logged in. RestoreRecordData applies a downloaded
 * SyncRecord to the game controllers.
 */
using SimpleJSON;
using UnityEngine;

public class LoginPlatformUtils {

    private static AndroidJavaClass syncManagerClass;

    /// <summary>
    /// Any exception from the class lookup is swallowed. On non-Android platforms, or after such a
    /// failure, syncManagerClass stays null.
    /// </summary>
    static LoginPlatformUtils() {
        if (Application.platform == RuntimePlatform.Android) {
            try {
                syncManagerClass = new
                    AndroidJavaClass("com.word.puzzle.game.connect.sync.DataSyncManager");
            } catch {
            }
        }
    }

    public static bool IsFacebookLoggedIn() {
        return syncManagerClass.CallStatic<bool>("isFacebookLoggedIn");
    }

    public static void FacebookLogIn() {
        syncManagerClass.CallStatic("facebookLogIn");
    }

    public static void FacebookLogOut() {
        syncManagerClass.CallStatic("facebookLogOut");
    }

    public static void LoadData() {
        syncManagerClass.CallStatic("loadData");
    }

    public static void SaveData() {
        if (!IsFacebookLoggedIn()) {
            return;
        }
        syncManagerClass.CallStatic("uploadData", GetRecordString());
    }

    /// <summary>
    /// Builds an object such as {"currentLevel":12,"daily_level":3,"diamond":250}. These three keys
    /// are the whole uploaded record.
    /// </summary>
    private static string GetRecordString() {
        JSONObject records = new JSONObject();
        records["currentLevel"] = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal();
        records["daily_level"] = MonoSingleton<DailyController>.Instance.GetChallengeCount();
        records["diamond"] = CurrencyController.GetBalance();
        return records.ToString();
    }

    public static void RestoreRecordData(SyncRecord syncRecord) {
        CurrencyController.SetBalance(syncRecord.diamond);
        MonoSingleton<LevelController>.Instance.SetCurrentLevelOrdinal(syncRecord.level);
        MonoSingleton<RewardsController>.Instance.SetChallengeCount(syncRecord.daily_level);
        MonoSingleton<LevelController>.Instance.TryGetNoLevels();

        // Unless the active scene is already named Home (compared ignoring case), this reloads
        // Home with a forced full load.
        if (!StringUtil.IsEqualToIgnoreCase(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "Home")) {
            SceneHelper.GotoHomeScene(forceFullLoad: true);
        }
    }
}
