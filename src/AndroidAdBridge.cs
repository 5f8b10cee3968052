using UnityEngine;

/// <summary>
/// The game's end of the ad SDKs in the Android app. Requests are static calls on the app's
/// AdBridge class; the app answers through UnitySendMessage to this object, a hidden runner named
/// "AndroidAdBridge" that outlives scene loads, with the placement or position as the message.
/// </summary>
public class AndroidAdBridge : MonoBehaviour
{
    public const string ObjectName = "AndroidAdBridge";

    private static AndroidAdBridge instance;
    private AndroidJavaClass adBridgeClass;

    public static AndroidAdBridge Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject(ObjectName);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AndroidAdBridge>();
            }
            return instance;
        }
    }

    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                adBridgeClass = new AndroidJavaClass("com.word.puzzle.game.connect.adbridge.AdBridge");
            }
            catch
            {
            }
        }
        // A new bridge means the app's ads start over: nothing counts as loaded until it says so.
        AppHintRewardAd.ResetAll();
        AppInterstialAd.Reset();
    }

    public void logMsg(string msg)
    {
        Debug.Log("AdBridge: " + msg);
        if (adBridgeClass != null)
        {
            adBridgeClass.CallStatic("logMsg", msg);
        }
    }

    /// <summary>
    /// The cross-promotion offers as JSON ({"offers":[…]}), or null when the app has none.
    /// </summary>
    public string GetTransferFlowAds()
    {
        return adBridgeClass == null ? null : adBridgeClass.CallStatic<string>("getTransferFlowAds");
    }

    public string GetAdConfig(int position)
    {
        return adBridgeClass == null ? null : adBridgeClass.CallStatic<string>("getAdConfig", position);
    }

    public void LoadRewardedVideo(string placement)
    {
        if (adBridgeClass != null)
        {
            adBridgeClass.CallStatic("loadRewardedVideo", placement);
        }
    }

    public void ShowRewardedVideo(string placement)
    {
        if (adBridgeClass != null)
        {
            adBridgeClass.CallStatic("showRewardedVideo", placement);
        }
    }

    public void LoadInterstitial(int position)
    {
        if (adBridgeClass != null)
        {
            adBridgeClass.CallStatic("loadInterstitial", position);
        }
    }

    public void ShowInterstitial(int position)
    {
        if (adBridgeClass != null)
        {
            adBridgeClass.CallStatic("showInterstitial", position);
        }
    }

    #region Answers from the app (UnitySendMessage)
    void OnRewardedVideoLoaded(string placement)
    {
        AppHintRewardAd ad = AppHintRewardAd.Find(placement);
        if (ad != null) ad.HandleLoaded();
    }

    void OnRewardedVideoFailed(string placement)
    {
        AppHintRewardAd ad = AppHintRewardAd.Find(placement);
        if (ad != null) ad.HandleFailed();
    }

    void OnRewardedVideoRewarded(string placement)
    {
        AppHintRewardAd ad = AppHintRewardAd.Find(placement);
        if (ad != null) ad.HandleRewarded();
    }

    void OnRewardedVideoClosed(string placement)
    {
        AppHintRewardAd ad = AppHintRewardAd.Find(placement);
        if (ad != null) ad.HandleClosed();
    }

    void OnRewardedVideoClicked(string placement)
    {
        AppHintRewardAd ad = AppHintRewardAd.Find(placement);
        if (ad != null) ad.HandleClicked();
    }

    void OnInterstitialLoaded(string position)
    {
        int value;
        if (int.TryParse(position, out value))
        {
            AppInterstialAd.HandleLoaded(value);
        }
    }
    #endregion
}
