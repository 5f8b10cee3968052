/*
 * Shows the end-of-run dialog for a snake try, in a success layout (diamonds won, offer to double
 * them) or a failure layout (offer a revive video). The first OnShow reads SnakeFinishDialogParam,
 * subscribes the same three handlers to both the reward-video and revive-video events, and lays
 * out the widgets; checkAdButton then either enables the watch button or starts an ad load that
 * OnVideoLoaded completes. A closed video leads either to scene navigation after a short delay
 * (success) or to the restart callback (failure). Cleanup runs from both DoClose and OnDestroy,
 * and isInited makes only the first call unsubscribe.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class SnakeFinishDialog : Dialog
{
    [SerializeField]
    protected Sprite[] imgs;
    [SerializeField]
    public Image topImage;
    [SerializeField]
    protected Text subTitleText;
    [SerializeField]
    protected Image subTitleBg;
    [SerializeField]
    protected Text giveUpText;
    [SerializeField]
    public Button watchADButton;
    [SerializeField]
    public Image watchAdLoading;
    [SerializeField]
    public Image watchAdDiamodFlag;
    [SerializeField]
    public Text watchAdDiamodNum;
    [SerializeField]
    public Text get2xDiamondHint;
    [SerializeField]
    public Image videoIcon;
    [SerializeField]
    public Text restartText;
    [SerializeField]
    public Image gotDiamonImage;
    [SerializeField]
    public Text gotDiamonText;
    [SerializeField]
    protected ParticleSystem systemConfetti;

    /// <summary>
    /// Null when dialogParam is not a SnakeFinishDialogParam; most uses below check for null first.
    /// </summary>
    protected SnakeFinishDialogParam dialogContext;
    /// <summary>
    /// Set by the first OnShow and cleared by Cleanup, so listeners are added once and removed once
    /// even though both DoClose and OnDestroy call Cleanup.
    /// </summary>
    private bool isInited;
    /// <summary>
    /// Base diamonds from bonusDiamonds; a finished reward video doubles it, e.g. 15 becomes 30.
    /// </summary>
    private int rewardNum;
    /// <summary>
    /// Set only when checkAdButton had to start an ad load; OnVideoLoaded ignores load events until
    /// then.
    /// </summary>
    private bool shownWatchADLoading;
    private bool isSuccess;

    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    private void Cleanup()
    {
        // The second caller (DoClose or OnDestroy, whichever comes later) returns here.
        if (!isInited)
        {
            return;
        }
        isInited = false;
        // Each removal must match its AddEventListener call in OnShow by event type and name, or
        // the handler stays registered.
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("newModeRewardVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("newModeRewardVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("newModeRewardVideoClosed", OnVideoClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("newModeReviveVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("newModeReviveVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("newModeReviveVideoClosed", OnVideoClosed);
    }

    protected override void OnShow()
    {
        base.OnShow();
        // OnShow can run again on the same instance; setup and subscriptions happen only the first
        // time.
        if (!isInited)
        {
            isInited = true;
            dialogContext = dialogParam as SnakeFinishDialogParam;

            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("newModeRewardVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.AddEventListener<AppEvent>("newModeRewardVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.AddEventListener<AppEvent>("newModeRewardVideoClosed", OnVideoClosed);
            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("newModeReviveVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.AddEventListener<AppEvent>("newModeReviveVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.AddEventListener<AppEvent>("newModeReviveVideoClosed", OnVideoClosed);
            int level = MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal();
            // With no context the reward is 0 and the failure layout is used.
            rewardNum = dialogContext == null ? 0 : dialogContext.bonusDiamonds;
            isSuccess = dialogContext == null ? false : dialogContext.isTrySucceed;
            // This reads the global try-mode flag, not dialogContext.isInTryMode, which only gates
            // the ModeMix reports.
            if (Reg.isInTryMode)
            {
                int nextLevel = MonoSingleton<MiscLevelController>.Instance.GetNextPlayingLevel(level);
                subTitleText.text = "Next challenge at level "+ nextLevel;
                subTitleText.gameObject.SetActive(true);
                subTitleBg.gameObject.SetActive(true);
            }
            else
            {
                subTitleText.gameObject.SetActive(false);
                subTitleBg.gameObject.SetActive(false);
            }
            // Visible by default; checkAdButton hides it in the failure case once a revive ad is
            // ready.
            get2xDiamondHint.gameObject.SetActive(true);
            if (isSuccess)
            {
                giveUpText.text = "No Thanks";
                topImage.overrideSprite = imgs[1];
                gotDiamonText.text = string.Format("+ {0}", rewardNum);
                gotDiamonImage.gameObject.SetActive(true);
                gotDiamonText.gameObject.SetActive(true);
                videoIcon.gameObject.SetActive(false);
                restartText.gameObject.SetActive(false);
                if (null != systemConfetti)
                {
                    systemConfetti.gameObject.SetActive(true);
                    systemConfetti.Play();
                }
            }
            else
            {
                giveUpText.text = "Give Up";
                gotDiamonImage.gameObject.SetActive(false);
                gotDiamonText.gameObject.SetActive(false);
                videoIcon.gameObject.SetActive(true);
                restartText.gameObject.SetActive(true);
                if (null != systemConfetti)
                {
                    systemConfetti.gameObject.SetActive(false);
                }
            }
            // Runs after the layout above because it can override the hint, video icon and restart
            // text.
            checkAdButton();
            if (dialogContext != null && dialogContext.isInTryMode)
            {
                ReportHelper.ModeMix(dialogContext.From, "show_finish_dialog");
            }
            FirebaseAnalyticsUtil.recordUserBehavior("Snake_Finish_show");
        }
    }

    /// <summary>
    /// Picks the ad by outcome: reward ad on success, revive ad on failure. If the ad is loaded,
    /// the button is enabled at once; otherwise it is disabled, a spinner shows,
    /// shownWatchADLoading is set, and LoadAd is called so OnVideoLoaded can finish the job.
    /// </summary>
    private void checkAdButton()
    {
        watchADButton.gameObject.SetActive(true);
        if (isSuccess)
        {
            if (AppHintRewardAd.NewModeRewardAd.IsLoadedWhenShow())
            {
                watchAdLoading.gameObject.SetActive(false);
                // The button shows the doubled amount, e.g. a reward of 15 shows "30".
                watchAdDiamodNum.text = (rewardNum*2).ToString();
                watchADButton.interactable = true;
                watchAdDiamodFlag.gameObject.SetActive(true);
                watchAdDiamodNum.gameObject.SetActive(true);
            }
            else
            {
                watchAdLoading.gameObject.SetActive(true);
                watchAdDiamodFlag.gameObject.SetActive(false);
                watchAdDiamodNum.gameObject.SetActive(false);
                watchADButton.interactable = false;
                shownWatchADLoading = true;
                AppHintRewardAd.NewModeRewardAd.LoadAd();
            }
        }
        else
        {
            // A failed run never shows a diamond count on the button.
            watchAdDiamodFlag.gameObject.SetActive(false);
            watchAdDiamodNum.gameObject.SetActive(false);
            if (AppHintRewardAd.NewModeReviveAd.IsLoadedWhenShow())
            {
                watchAdLoading.gameObject.SetActive(false);
                watchADButton.interactable = true;
                get2xDiamondHint.gameObject.SetActive(false);
                videoIcon.gameObject.SetActive(true);
                restartText.gameObject.SetActive(true);
            }
            else
            {
                shownWatchADLoading = true;
                watchAdLoading.gameObject.SetActive(true);
                watchADButton.interactable = false;
                get2xDiamondHint.gameObject.SetActive(true);
                get2xDiamondHint.text = "Get lives with video";
                videoIcon.gameObject.SetActive(false);
                restartText.gameObject.SetActive(false);
                AppHintRewardAd.NewModeReviveAd.LoadAd();
            }
        }
    }

    /// <summary>
    /// Stores the base reward in Reg.RewardsForSnakeTry on success, records the choice, closes, and
    /// returns to the main scene in try mode or to the home scene otherwise.
    /// </summary>
    public void onGiveUpClicked()
    {
        if (isSuccess)
        {
            Reg.RewardsForSnakeTry = rewardNum;
            FirebaseAnalyticsUtil.recordUserBehavior("Snake_Finish_no_thxs");
        }
        else
        {
            FirebaseAnalyticsUtil.recordUserBehavior("Snake_Finish_give_up");
        }
        // The steps after Close use only fields already read, so they still run correctly once the
        // dialog is closing.
        Close();
        if (dialogContext != null && dialogContext.isTrySucceed)
        {
            // bonusDiamonds is the value rewardNum was read from in OnShow, so this writes the
            // same amount as the success branch above.
            Reg.RewardsForSnakeTry = dialogContext.bonusDiamonds;
        }
        if (Reg.isInTryMode)
        {
            SceneHelper.GotoMainScene(true);
            MonoSingleton<PlayModeController>.Instance.updateTryPlayMode();
            if (dialogContext != null && dialogContext.isInTryMode)
            {
                if (dialogContext.isTrySucceed)
                {
                    ReportHelper.ModeMix(dialogContext.From, "continue");
                }
                else
                {
                    ReportHelper.ModeMix(dialogContext.From, "give_up");
                }
            }
        }
        else
        {
            SceneHelper.GotoHomeScene(true);
        }
    }

    /// <summary>
    /// Also called by OnVideoClosed after a failure, so closing a revive video restarts the run
    /// through the caller's callback.
    /// </summary>
    public void OnRestartClicked()
    {
        Close();
        if (dialogContext != null && dialogContext.callback != null)
        {
            dialogContext.callback.Invoke();
        }
        if (dialogContext != null && dialogContext.isInTryMode)
        {
            ReportHelper.ModeMix(dialogContext.From, "restart");
        }
    }

    /// <summary>
    /// The string passed to TryLookVideo comes back as the rewarded event's data; OnVideoReward
    /// acts only on "new_mode_reward", so a revive video grants nothing here and only its close
    /// matters.
    /// </summary>
    public void OnWatchButtonClick()
    {
        if (isSuccess)
        {
            // The base reward stands until the video pays, so a video closed early keeps it.
            Reg.RewardsForSnakeTry = rewardNum;
            MonoSingleton<VideoController>.Instance.TryLookVideo("new_mode_reward");
            FirebaseAnalyticsUtil.recordUserBehavior("Snake_Finish_double");
        }
        else
        {
            MonoSingleton<VideoController>.Instance.TryLookVideo("new_mode_revive");
            FirebaseAnalyticsUtil.recordUserBehavior("Snake_Finish_restart");
        }
    }

    /// <summary>
    /// Subscribed to both rewarded events, so it filters on the tag. On a match it overwrites the
    /// stored reward with twice the base, e.g. 15 becomes 30, and reports that amount.
    /// </summary>
    private void OnVideoReward(AppEvent<string> evt)
    {
        if (evt.data == "new_mode_reward")
        {
            int num = rewardNum * 2;
            Reg.RewardsForSnakeTry = num;
            ReportHelper.BalanceChange("time_reward_ad", num);
            UserStrategy.RecordVideoAdWatchTimes();
        }
    }

    /// <summary>
    /// Fires when either video closes. isTrySucceed gives the same answer as isSuccess, since
    /// isSuccess was copied from it with null meaning false.
    /// </summary>
    private void OnVideoClosed(AppEvent evt)
    {
        if (dialogContext != null && dialogContext.isTrySucceed)
        {
            // Hiding the button stops a second video from starting during the delay.
            watchADButton.gameObject.SetActive(false);
            StartCoroutine(DelayToInvoke());
        }
        else
        {
            OnRestartClicked();
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so the 0.4-second wait before closing and leaving
    /// stretches or stalls with Time.timeScale.
    /// </summary>
    IEnumerator DelayToInvoke()
    {
        yield return new WaitForSeconds(0.4f);
        Close();
        if (Reg.isInTryMode)
        {
            SceneHelper.GotoMainScene(true);
        }
        else
        {
            SceneHelper.GotoHomeScene(true);
        }
    }

    /// <summary>
    /// Handles load events from both ads, but only after this dialog started a load. It then
    /// enables the button and repeats the ready-state layout of the matching branch in
    /// checkAdButton: the doubled count on success, the video icon and restart text on failure.
    /// </summary>
    private void OnVideoLoaded(AppEvent evt)
    {
        if (shownWatchADLoading)
        {
            watchADButton.interactable = true;
            watchADButton.gameObject.SetActive(true);
            watchAdLoading.gameObject.SetActive(false);
            watchAdDiamodNum.text = (rewardNum * 2).ToString();
            if (dialogContext != null && dialogContext.isTrySucceed)
            {
                watchAdDiamodFlag.gameObject.SetActive(true);
                watchAdDiamodNum.gameObject.SetActive(true);
            }
            else
            {
                get2xDiamondHint.gameObject.SetActive(false);
                watchAdDiamodFlag.gameObject.SetActive(false);
                watchAdDiamodNum.gameObject.SetActive(false);
                videoIcon.gameObject.SetActive(true);
                restartText.gameObject.SetActive(true);
            }
        }
    }

    private void PlayRewardAnim()
    {
        SoundHelper.PlaySound("DiamandCollect");
    }

    /// <summary>
    /// Unsubscribing on close means a closed dialog no longer reacts to later ad events, even
    /// before it is destroyed.
    /// </summary>
    protected override void DoClose()
    {
        Cleanup();
        base.DoClose();
    }
}
