/*
 * Sends analytics events to Firebase through PlatformUtils, either with a JSON payload from the
 * caller or, if behavior logging is on, with one built from game state.
 */
using SimpleJSON;

public static class FirebaseAnalyticsUtil
{
    public static void SendEvent(string eventName, string json)
    {
        PlatformUtils.ReportEventByFireBase(eventName, json);
    }

    public static void recordUserBehavior(string eventName)
    {
        if (!PlatformUtils.IsUserBehaviorLogEnable())
        {
            return;
        }
        JSONObject jsonobject = new JSONObject();
        // Joins the level ordinal and the balance with '@', so level 5 with a balance of 120 gives
        // "5@120".
        string str = string.Format("{0}@{1}", MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal(), CurrencyController.GetBalance());
        jsonobject.Add("info", str);
        PlatformUtils.ReportEventByFireBase(eventName, jsonobject.ToString());
    }
}
