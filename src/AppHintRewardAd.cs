using System;
using System.Collections.Generic;

/// <summary>
/// One rewarded-video placement of the app. Loading and showing go to the app through
/// AndroidAdBridge under the placement's name; the app's answers come back there and are handed on
/// to the callbacks that VideoController wires.
/// </summary>
public class AppHintRewardAd
{
    private static readonly List<AppHintRewardAd> placements = new List<AppHintRewardAd>();

    public static readonly AppHintRewardAd Instance = new AppHintRewardAd("hint");
    public static readonly AppHintRewardAd BonusAd = new AppHintRewardAd("bonus");
    public static readonly AppHintRewardAd LevelAd = new AppHintRewardAd("level");
    public static readonly AppHintRewardAd TimeRewardAd = new AppHintRewardAd("time_reward");
    public static readonly AppHintRewardAd ReviveAd = new AppHintRewardAd("revive");
    public static readonly AppHintRewardAd LuckySpinAd = new AppHintRewardAd("lucky_spin");
    public static readonly AppHintRewardAd LuckySpinNotifyAd = new AppHintRewardAd("lucky_spin_notify");
    public static readonly AppHintRewardAd SupplyAd = new AppHintRewardAd("supply");
    public static readonly AppHintRewardAd LoginReward = new AppHintRewardAd("login_reward");
    public static readonly AppHintRewardAd NewModeReviveAd = new AppHintRewardAd("new_mode_revive");
    public static readonly AppHintRewardAd NewModeRewardAd = new AppHintRewardAd("new_mode_reward");

    public Action OnVideoLoaded;
    public Action OnVideoRewarded;
    public Action OnVideoClosed;
    public Action OnVideoClicked;

    public string Placement { get; private set; }

    private bool isLoaded;

    private AppHintRewardAd(string placement)
    {
        Placement = placement;
        placements.Add(this);
    }

    public static AppHintRewardAd Find(string placement)
    {
        return placements.Find(x => x.Placement == placement);
    }

    public static void ResetAll()
    {
        placements.ForEach(x => x.isLoaded = false);
    }

    /// <summary>
    /// Asks the app for a video unless one is already waiting; a request still under way may be
    /// asked again, the app answers once per video.
    /// </summary>
    public void LoadAd()
    {
        if (!isLoaded)
        {
            AndroidAdBridge.Instance.LoadRewardedVideo(Placement);
        }
    }

    public bool IsLoaded()
    {
        return isLoaded;
    }

    /// <summary>
    /// For the moment a video is about to be offered: a missing video is reported as a show failure
    /// and requested, so it may be there next time.
    /// </summary>
    public bool IsLoadedWhenShow()
    {
        if (!isLoaded)
        {
            ReportHelper.AdShowFailure("not_loaded", Placement);
            LoadAd();
        }
        return isLoaded;
    }

    /// <summary>
    /// A video is shown once: it stops counting as loaded as soon as it is handed to the app.
    /// </summary>
    public void ShowAd()
    {
        if (!isLoaded)
        {
            return;
        }
        isLoaded = false;
        AppAdConfigs.IgnoreNextResumeAd = true;
        AndroidAdBridge.Instance.ShowRewardedVideo(Placement);
    }

    public void HandleLoaded()
    {
        // A second answer for a video already waiting is the same video.
        if (isLoaded)
        {
            return;
        }
        isLoaded = true;
        if (OnVideoLoaded != null) OnVideoLoaded();
    }

    public void HandleFailed()
    {
        isLoaded = false;
    }

    public void HandleRewarded()
    {
        if (OnVideoRewarded != null) OnVideoRewarded();
    }

    public void HandleClosed()
    {
        if (OnVideoClosed != null) OnVideoClosed();
    }

    public void HandleClicked()
    {
        if (OnVideoClicked != null) OnVideoClicked();
    }
}
