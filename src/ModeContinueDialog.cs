/*
 * Offers a revive in a game mode for a rewarded video and reports the player's choice through the
 * param's callback. OnShow registers the three "newModeReviveVideo" listeners and shows the score.
 * It enables the continue button when the revive ad is ready; otherwise it shows a spinner and
 * loads the ad. A reward event sets hasReward, and when the video closes the callback runs with
 * isContinue true, or the dialog falls back to the no-thanks path. The callback is nulled after
 * its call, and the listeners are removed only when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Adds the outcome the callback reads: true for a revive, false for giving up.
/// </summary>
public class ModeContinueDialogParam : TimeLimitedRewardDialogParam
{
    public bool isContinue;
}

[RequireComponent(typeof(SpringAction))]
public class ModeContinueDialog : Dialog
{
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private Image videoFlag;
    [SerializeField]
    private Text continueText;
    [SerializeField]
    private Text getText;
    [SerializeField]
    private Image continueLoading;
    [SerializeField]
    private Text noThanksText;
    [SerializeField]
    private Text scoreNumText;

    [SerializeField]
    private Image modeImg;
    

    public GameObject mainPanel;
    
    private bool hasReward = false;
    private bool shownWatchADLoading = false;
    

    private ModeContinueDialogParam currentParam = null;


    private bool isInited = false;


    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Makes sure the listeners are registered once per object; Cleanup clears this flag when
        // it removes them.
        if (!isInited)
        {
            isInited = true;

            SoundHelper.Open();

            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("newModeReviveVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.AddEventListener<AppEvent>("newModeReviveVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.AddEventListener<AppEvent>("newModeReviveVideoClosed", OnVideoClosed);
            currentParam = dialogParam as ModeContinueDialogParam;
            // The score, from and callback values come from the inherited param fields.
            scoreNumText.text = currentParam.score.ToString();

            if (AppHintRewardAd.NewModeReviveAd.IsLoadedWhenShow())
            {
                continueLoading.gameObject.SetActive(false);
                getText.gameObject.SetActive(false);
                videoFlag.gameObject.SetActive(true);
                continueText.gameObject.SetActive(true);
                continueButton.interactable = true;
            }
            else
            {
                continueLoading.gameObject.SetActive(true);
                getText.gameObject.SetActive(true);
                videoFlag.gameObject.SetActive(false);
                continueText.gameObject.SetActive(false);
                continueButton.interactable = false;
                shownWatchADLoading = true;

                // Starts loading right away; OnVideoLoaded turns the button on when the ad
                // arrives.
                AppHintRewardAd.NewModeReviveAd.LoadAd();
            }
            noThanksText.gameObject.SetActive(true);

            FirebaseAnalyticsUtil.recordUserBehavior("Challenge_continue_show");
        }
    }

    public void OnContinueButtonClick()
    {
        SoundHelper.Button();
        // Only starts the video; the outcome comes through the reward and closed events.
        MonoSingleton<VideoController>.Instance.TryLookVideo("new_mode_revive");
        UserBehaviorUtil.TrackUserBehavior("cl_continue", "watch_video", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_continue");
    }

    private void OnVideoClosed(AppEvent evt)
    {
        // On a reward the dialog closes, reports a revive and sets a saved per-mode flag for the
        // mole, nail or tooth modes; any other mode sets none.
        if (hasReward)
        {
            Close();
            if (currentParam.callback != null)
            {
                currentParam.isContinue = true;
                currentParam.callback();
                // Nulling the callback keeps a later close path from calling it a second time.
                currentParam.callback = null;

                string wouldShowAdKey = null;
                if (!string.IsNullOrEmpty(currentParam.from))
                {
                    if (currentParam.from.Equals("mole_mode"))
                    {
                        wouldShowAdKey = "is_mole_show_continue";
                    }
                    else if (currentParam.from.Equals("nail_mode"))
                    {
                        wouldShowAdKey = "is_nail_show_continue";
                    }
                    else if (currentParam.from.Equals("tooth_mode"))
                    {
                        wouldShowAdKey = "is_tooth_show_continue";
                    }
                }

                if (!string.IsNullOrEmpty(wouldShowAdKey))
                {
                    CPlayerPrefs.SetBool(wouldShowAdKey, true);
                    CPlayerPrefs.Save();
                }
            }
        }
        else
        {
            // A video closed without a reward counts as giving up.
            OnNoThanksClick();
        }
    }

    private void OnVideoReward(AppEvent<string> evt)
    {
        // Only records the reward; continuing waits for the closed event.
        hasReward = true;
        UserStrategy.RecordVideoAdWatchTimes();
    }

    private void OnVideoLoaded(AppEvent evt)
    {
        // Switches out of the loading state only once.
        if (shownWatchADLoading)
        {
            continueButton.interactable = true;
            videoFlag.gameObject.SetActive(true);
            continueText.gameObject.SetActive(true);
            getText.gameObject.SetActive(false);
            continueLoading.gameObject.SetActive(false);
            
            shownWatchADLoading = false;
        }
    }
    private void OnEscapeButtonClick()
    {
        OnNoThanksClick();
    }

    /// <summary>
    /// isContinue is set before the callback runs, so the callback sees false.
    /// </summary>
    public void OnNoThanksClick()
    {
        SoundHelper.Close();
        closeAndCleanUp();
        if (currentParam.callback != null)
        {
            currentParam.isContinue = false;
            currentParam.callback();
            currentParam.callback = null;
        }

        UserBehaviorUtil.TrackUserBehavior("cl_continue", "no_thxs", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_continue_give_up");
    }

    private void closeAndCleanUp()
    {
        Close();
    }

    protected override void OnDestroy()
    {
        // Listeners are removed here rather than on close, so they stay active while the dialog is
        // hidden.
        Cleanup();
        base.OnDestroy();
    }

    private void Cleanup()
    {
        // Skips removal when OnShow never registered the listeners.
        if (isInited)
        {
            isInited = false;
            Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("newModeReviveVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("newModeReviveVideoLoaded", OnVideoLoaded);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("newModeReviveVideoClosed", OnVideoClosed);
        }
    }

}
