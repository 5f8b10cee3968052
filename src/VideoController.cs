/*
 * Routes rewarded-video requests to one of several ad objects by a source string and turns their
 * callbacks into counted statistics and dispatched events. TryLookVideo records the requesting
 * source and shows the ad only if it is loaded; the rewarded callback later sends that source with
 * its event. Each ad object gets its own event names, so listeners can tell which ad fired, and
 * OnDestroy clears every callback.
 */
using UnityEngine;

public class VideoController : MonoSingleton<VideoController>
{
    /// <summary>
    /// Last source passed to TryLookVideo, shared by all ads, so the rewarded event carries the
    /// most recent request.
    /// </summary>
    string source = null;
    public const string dailyReward = "daily_reward";
    public const string levelClear = "level_clear";
    public const string chapterClear = "chapter_clear";
    public const string videoPanel = "video_panel";
    public const string shopPanel = "shop_panel";
    public const string timeReward = "time_reward";
    public const string reviveChance = "revive_chance";
    public const string luckySpin = "lucky_spin";
    public const string luckySpinNotify = "lucky_spin_notify";
    public const string supply = "supply";
    public const string loginReward = "login_reward";
    public const string newModeRevive = "new_mode_revive";
    public const string newModeReward = "new_mode_reward"; 

    protected void OnStart()
    {
        // Each ad gets its own set of four event names, which listeners use to tell the ads apart.
        Init(AppHintRewardAd.Instance, "videoLoaded", "videoRewarded", "videoClosed", "videoClicked");
        Init(AppHintRewardAd.BonusAd, "bonusVideoLoaded", "bonusVideoRewarded", "bonusVideoClosed", "bonusVideoClicked");
        Init(AppHintRewardAd.LevelAd, "levelVideoLoaded", "levelVideoRewarded", "levelVideoClosed", "levelVideoClicked");
        Init(AppHintRewardAd.TimeRewardAd, "timeRewardVideoLoaded", "timeRewardVideoRewarded", "timeRewardVideoClosed", "timeRewardVideoClicked");
        Init(AppHintRewardAd.ReviveAd, "reviveVideoLoaded", "reviveVideoRewarded", "reviveVideoClosed", "reviveVideoClicked");
        Init(AppHintRewardAd.LuckySpinAd, "luckyVideoLoaded", "luckyVideoRewarded", "luckyVideoClosed", "luckyVideoClicked");
        Init(AppHintRewardAd.LuckySpinNotifyAd, "luckyNotifyVideoLoaded", "luckyNotifyVideoRewarded", "luckyNotifyVideoClosed", "luckyNotifyVideoClicked");
        Init(AppHintRewardAd.SupplyAd, "supplyVideoLoaded", "supplyVideoRewarded", "supplyVideoClosed", "supplyVideoClicked");
        Init(AppHintRewardAd.LoginReward, "loginVideoLoaded", "loginVideoRewarded", "loginVideoClosed", "loginVideoClicked");
        Init(AppHintRewardAd.NewModeReviveAd, "newModeReviveVideoLoaded", "newModeReviveVideoRewarded", "newModeReviveVideoClosed", "newModeReviveVideoClicked");
        Init(AppHintRewardAd.NewModeRewardAd, "newModeRewardVideoLoaded", "newModeRewardVideoRewarded", "newModeRewardVideoClosed", "newModeRewardVideoClicked");
    }

    /// <summary>
    /// Stores the source even when no ad is ready; returns true only if an ad was shown and the
    /// impression counted.
    /// </summary>
    public bool TryLookVideo(string sou)
    {
        source = sou;
        bool ret = false;
        if (IsLoaded(sou)){
            ReportHelper.Strategy.ad_impression++;
            ReportHelper.Save(true);
            ReportHelper.FreeHint("show");

            ret = true;
            GetVideoInstance(sou).ShowAd();
        }
        return ret;
    }
    /// <summary>
    /// Unknown sources map to null and report not loaded.
    /// </summary>
    public bool IsLoaded(string sou)
    {
        bool ret = false;
        AppHintRewardAd vedio = GetVideoInstance(sou);
        if (vedio != null)
        {
            ret = vedio.IsLoadedWhenShow();
        }
        
        return ret;
    }

    /// <summary>
    /// Several sources share one ad object: videoPanel and shopPanel use Instance, and dailyReward
    /// and chapterClear use BonusAd.
    /// </summary>
    private AppHintRewardAd GetVideoInstance(string sou)
    {
        switch (sou)
        {
            case videoPanel:
                return AppHintRewardAd.Instance;
            case shopPanel:
                return AppHintRewardAd.Instance;
            case dailyReward:
                return AppHintRewardAd.BonusAd;
            case chapterClear:
                return AppHintRewardAd.BonusAd;
            case levelClear:
                return AppHintRewardAd.LevelAd;
            case timeReward:
                return AppHintRewardAd.TimeRewardAd;
            case reviveChance:
                return AppHintRewardAd.ReviveAd;
            case luckySpin:
                return AppHintRewardAd.LuckySpinAd;
            case luckySpinNotify:
                return AppHintRewardAd.LuckySpinNotifyAd;
            case supply:
                return AppHintRewardAd.SupplyAd;
            case loginReward:
                return AppHintRewardAd.LoginReward;
            case newModeRevive:
                return AppHintRewardAd.NewModeReviveAd;
            case newModeReward:
                return AppHintRewardAd.NewModeRewardAd;
        }
        return null;
    }

    /// <summary>
    /// Uses the overload below, which only clears callbacks and does not destroy the ad objects.
    /// </summary>
    void OnDestroy()
    {
        Destroy(AppHintRewardAd.Instance);
        Destroy(AppHintRewardAd.BonusAd);
        Destroy(AppHintRewardAd.LevelAd);
        Destroy(AppHintRewardAd.TimeRewardAd);
        Destroy(AppHintRewardAd.ReviveAd);
        Destroy(AppHintRewardAd.LuckySpinAd);
        Destroy(AppHintRewardAd.LuckySpinNotifyAd);
        Destroy(AppHintRewardAd.SupplyAd);
        Destroy(AppHintRewardAd.LoginReward);
        Destroy(AppHintRewardAd.NewModeReviveAd);
        Destroy(AppHintRewardAd.NewModeRewardAd);
    }
    /// <summary>
    /// Loaded, rewarded and clicked update the saved ad counters before dispatching; closed only
    /// dispatches.
    /// </summary>
    void Init(AppHintRewardAd obj, string video_loaded, string video_rewarded, string video_closed, string video_clicked)
    {
        obj.OnVideoLoaded = () =>
        {
            ReportHelper.Strategy.ad_fill++;
            ReportHelper.Save(true);
            Reg.EventDispatcher.DispatchEvent(video_loaded);
        };
        obj.OnVideoRewarded = () =>
        {

            ReportHelper.Strategy.ad_complete++;
            ReportHelper.Save(true);
            ReportHelper.FreeHint("rewarded");
            // The event carries source as it was at reward time, not when Init ran.
            Reg.EventDispatcher.DispatchEventWith<string>(video_rewarded, source);
        };
        obj.OnVideoClosed = () =>
        {
            Reg.EventDispatcher.DispatchEvent(video_closed);
        };
        obj.OnVideoClicked = () =>
        {

            ReportHelper.Strategy.ad_click++;
            ReportHelper.Save(true);
            ReportHelper.FreeHint("click");
            Reg.EventDispatcher.DispatchEvent(video_clicked);
        };
    }
    /// <summary>
    /// Detaches all four callbacks so the ad object no longer calls into this controller.
    /// </summary>
    void Destroy(AppHintRewardAd obj)
    {
        obj.OnVideoLoaded = null;
        obj.OnVideoRewarded = null;
        obj.OnVideoClosed = null;
        obj.OnVideoClicked = null;
    }
}
