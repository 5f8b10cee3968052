/*
 * Shows a login reward of gems and offers to multiply it by watching a rewarded video. OnShow
 * reads the "login_reward" config for the multiplier and log tag, and takes the base amount from
 * the dialog param. It enables the video button only when the login ad is ready; otherwise it
 * waits for the "loginVideoLoaded" event. OnVideoReward credits the multiplied amount and sets
 * hasReward, while the claim and video-closed handlers credit the plain amount only when no reward
 * arrived. The close and claim buttons and a closed video all go through closeAndCleanUp, which
 * removes the three listeners OnShow registered before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;

[RequireComponent(typeof(SpringAction))]
public class LoginRewardDialog : Dialog
{
    [SerializeField]
    private Button watchADButton;

    [SerializeField]
    private Image watchADButtonLoading;

    [SerializeField]
    private Text initCountText;

    [SerializeField]
    private Text multipleText;

    [SerializeField]
    private Button claimButton;

    [SerializeField]
    private GameObject diamondImage;

    [SerializeField]
    private Text watchAdDiamondText;

    public GameObject mainPanel;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Set by OnVideoReward; tells the claim and video-closed handlers that the multiplied gems
    /// were already credited.
    /// </summary>
    private bool hasReward = false;
    private int multiple;
    private int initReward;
    /// <summary>
    /// True while the video button shows its loading state, so OnVideoLoaded switches the button
    /// only once.
    /// </summary>
    private bool shownWatchADLoading = false;
    private LoginRewardDialogParam currentParam = null;
    /// <summary>
    /// Analytics tag "wel_back", with the config's "tf" value appended when present; it is the
    /// first argument of every ReportEvent here.
    /// </summary>
    private string testLogFlag;

    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        currentParam = dialogParam as LoginRewardDialogParam;

        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("loginVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("loginVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("loginVideoClosed", OnVideoClosed);
        JSONNode Trigger = MonoSingleton<ConfigController>.Instance.GetTrigger("login_reward");
        // Defaults used when no config trigger or param amount is given: 1 gem and 3x.
        initReward = 1;
        multiple = 3;
        testLogFlag = "wel_back";

        if (Trigger != null)
        {
            multiple = Trigger["multiple"].AsInt;
            if (Trigger["tf"] != null)
            {
                testLogFlag = testLogFlag + (string)Trigger["tf"];
            }
        }
        // A param amount of zero or less keeps the default of 1.
        if (currentParam != null && currentParam.normalDiamond > 0)
        {
            initReward = currentParam.normalDiamond;
        }
        initCountText.text = string.Empty + initReward;
        // For example, 5 gems with a multiple of 3 shows 15 on the video button.
        watchAdDiamondText.text = string.Empty + initReward * multiple;

        // When the ad is ready the caption is yellow and the button active; otherwise the caption
        // is white and a spinner shows over a disabled button until OnVideoLoaded.
        if (AppHintRewardAd.LoginReward.IsLoadedWhenShow())
        {

            PlatformUtils.ReportEvent(testLogFlag, currentParam.from, "loaded");

            multipleText.text = string.Format("<color=#FBEE6D>GET {0}X WITH VIDEO</color>", multiple);
            watchADButtonLoading.gameObject.SetActive(false);
            diamondImage.SetActive(true);
            watchADButton.interactable = true;
            watchAdDiamondText.gameObject.SetActive(true);
        }
        else
        {
            PlatformUtils.ReportEvent(testLogFlag, currentParam.from, "no_loaded");

            multipleText.text = string.Format("<color=#ffffff>GET {0}X WITH VIDEO</color>", multiple);
            watchADButtonLoading.gameObject.SetActive(true);
            diamondImage.SetActive(false);

            watchADButton.interactable = false;
            watchAdDiamondText.gameObject.SetActive(false);
            shownWatchADLoading = true;

            // After app resumed, there may be no loaded video
            if (StringUtil.IsEqualToIgnoreCase(currentParam.from, "resume"))
            {
                AppHintRewardAd.LoginReward.LoadAd();
            }
            
        }

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);

        canvasGroup.alpha = 0;
        // The spring drives the panel scale from 0.8 up to 1 through OnTweenCallback.
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8F, 1F, true);

        PlatformUtils.recordLoginRewardShown();
    }

    /// <summary>
    /// Applies the spring's current value to the panel's x and y scale, keeping z at 1.
    /// </summary>
    private void OnTweenCallback(Spring spring)
    {
        var v = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(v, v, 1);
    }

    public void OnWatchAdButtonClick()
    {
        PlatformUtils.ReportEvent(testLogFlag, currentParam.from, "clk_3x");

        SoundHelper.Button();
        // Only starts the video; the outcome arrives through the loginVideoRewarded and
        // loginVideoClosed events.
        MonoSingleton<VideoController>.Instance.TryLookVideo("login_reward");
    }

    public void OnClaimButtonClick()
    {
        PlatformUtils.ReportEvent(testLogFlag, currentParam.from, "clk_claim");
        int diamonds;
        // This is the amount shown in the collect dialog: multiplied after a rewarded video, plain
        // otherwise.
        if (hasReward)
        {
            diamonds = initReward * multiple;
        }
        else
        {
            diamonds = initReward;
        }

        // Credits only the plain amount: after a rewarded video OnVideoReward has credited
        // initReward * multiple already.
        if (!hasReward)
        {
            CurrencyController.ChangeBalanceBy(diamonds, true);
        }

        // The listeners are removed here, so later video events no longer reach this dialog.
        closeAndCleanUp();

        // The start balance is the current balance minus the gems just credited; the last argument
        // is diamonds/10 capped at 5, so 30 gems gives 3 and 1 gem gives 0.
        CollectDiamondsDialogParam param = new CollectDiamondsDialogParam(CurrencyController.GetBalance() - diamonds,
                diamonds, Mathf.Min(5, diamonds / 10));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.CollectDiamondsDialog, DialogShow.OVER_CURRRENT, param);
    }

    private void OnVideoClosed(AppEvent evt)
    {

        // With a reward the gems came from OnVideoReward; a video closed before its reward gets
        // the plain amount credited here, as Claim does.
        int diamonds;
        if (hasReward)
        {
            diamonds = initReward * multiple;
        }
        else
        {
            diamonds = initReward;
            CurrencyController.ChangeBalanceBy(diamonds, true);
        }

        closeAndCleanUp();

        CollectDiamondsDialogParam param = new CollectDiamondsDialogParam(CurrencyController.GetBalance() - diamonds,
                diamonds, Mathf.Min(5, diamonds / 10));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.CollectDiamondsDialog, DialogShow.OVER_CURRRENT, param);

    }

    private void OnVideoReward(AppEvent<string> evt)
    {
        // Credits initReward * multiple as soon as the reward fires, before the video closes.
        CurrencyController.ChangeBalanceBy(initReward * multiple, true);
        hasReward = true;
        UserStrategy.RecordVideoAdWatchTimes();
    }

    private void OnVideoLoaded(AppEvent evt)
    {
        // Acts only while the loading state is shown, turning the button on once.
        if (shownWatchADLoading && multipleText != null)
        {
            multipleText.text = string.Format("<color=#FBEE6D>GET {0}X WITH VIDEO</color>", multiple);
            watchADButton.interactable = true;
            diamondImage.gameObject.SetActive(true);

            watchAdDiamondText.gameObject.SetActive(true);
            watchADButtonLoading.gameObject.SetActive(false);

            shownWatchADLoading = false;
        }
        // Logged on every load event, even when the button was already active.
        PlatformUtils.ReportEvent(testLogFlag, currentParam.from, "wait_loaded");
    }
    public void OnCloseButtonClick()
    {
        PlatformUtils.ReportEvent(testLogFlag, currentParam.from, "clk_x");

        SoundHelper.Close();
        closeAndCleanUp();
    }

    /// <summary>
    /// This is the only place the three listeners are removed.
    /// </summary>
    private void closeAndCleanUp()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("loginVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("loginVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("loginVideoClosed", OnVideoClosed);

        Close();
    }

}
