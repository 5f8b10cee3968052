// Stand-in for the Android app's analytics behind AnalyticsHelper, FirebaseAnalyticsHelper and
// UnityPlayerActivity (no analytics service on .NET): user-behaviour logging is on, and each event
// sent (sendEvents, sendRealTimeEvents, sendEvent, logEvent, recordFirstWin) is recorded plainly in
// Reporting.events as "method: arg, arg".
using System.Collections.Generic;
using UnityEngine;

public static class Reporting
{
    const string App = "com.word.puzzle.game.connect.";
    public static readonly List<string> events = new List<string>();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register() { AndroidDevice.AddService(Install); }

    static void Install()
    {
        events.Clear();
        Record(App + "analytics.AnalyticsHelper", "sendEvents", "sendRealTimeEvents");
        Record(App + "analytics.FirebaseAnalyticsHelper", "sendEvent");
        Record(App + "UnityPlayerActivity", "logEvent", "recordFirstWin");
        AndroidDevice.Handle(App + "UnityPlayerActivity", "isUserBehaviorLogEnable", args => true);
    }

    static void Record(string className, params string[] methods)
    {
        foreach (string method in methods)
            AndroidDevice.Handle(className, method, args => { events.Add(method + ": " + string.Join(", ", args)); return null; });
    }
}
