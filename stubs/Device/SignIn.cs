// Stand-in for the Android app's Facebook sign-in and cloud save behind DataSyncManager (no account
// on .NET): no one is signed in; a sign-in (facebookLogIn) is refused, answered a frame later with
// ReportFacebookLogInCancel to the object holding the game's SettingDialog; a load (loadData) finds
// no cloud record (ReportLoadDataComplete with ""); an upload (uploadData) is refused
// (ReportUploadDataComplete "false"); sign-out does nothing.
using System.Linq;
using UnityEngine;

static class SignIn
{
    const string Sync = "com.word.puzzle.game.connect.sync.DataSyncManager";

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register() { AndroidDevice.AddService(Install); }

    static void Install()
    {
        AndroidDevice.Handle(Sync, "facebookLogIn", args => Answer("ReportFacebookLogInCancel", ""));
        AndroidDevice.Handle(Sync, "loadData", args => Answer("ReportLoadDataComplete", ""));
        AndroidDevice.Handle(Sync, "uploadData", args => Answer("ReportUploadDataComplete", "false"));
    }

    static object Answer(string method, string message)
    {
        GameObject settings = GameObject.SceneObjects().FirstOrDefault(g => g.components.Any(c => c.GetType().Name == "SettingDialog"));
        if (settings != null) AndroidDevice.UnitySendMessage(settings.name, method, message);
        return null;
    }
}
