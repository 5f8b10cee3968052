// Stand-in for the Android app's ad SDKs behind its AdBridge class (no ad network on .NET): a
// rewarded video asked for under a placement loads at once; one shown reports reward and, a frame
// later, close; an interstitial asked for loads; showing one and the banner calls are answered
// plainly (recorded, nothing back). Answers go to the game's "AndroidAdBridge" object.
using UnityEngine;

static class VideoService
{
    const string Bridge = "AndroidAdBridge";
    const string AdBridge = "com.word.puzzle.game.connect.adbridge.AdBridge";

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register() { AndroidDevice.AddService(Install); }

    static void Install()
    {
        AndroidDevice.Handle(AdBridge, "loadRewardedVideo", args =>
        {
            AndroidDevice.UnitySendMessage(Bridge, "OnRewardedVideoLoaded", (string)args[0]);
            return null;
        });
        AndroidDevice.Handle(AdBridge, "showRewardedVideo", args =>
        {
            string placement = (string)args[0];
            AndroidDevice.UnitySendMessage(Bridge, "OnRewardedVideoRewarded", placement);
            EngineLoop.Later(() => AndroidDevice.UnitySendMessage(Bridge, "OnRewardedVideoClosed", placement));
            return null;
        });
        AndroidDevice.Handle(AdBridge, "loadInterstitial", args =>
        {
            AndroidDevice.UnitySendMessage(Bridge, "OnInterstitialLoaded", args[0].ToString());
            return null;
        });
    }
}
