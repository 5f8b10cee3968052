using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers a lucky spin gem win as is, or multiplied by watching the spin video. The multiplied
/// amount waits in Reg.AdRewardedCount until the game controller gets the video's reward.
/// </summary>
[RequireComponent(typeof(SpringAction))]
public class AdRewardDialog : Dialog
{
    public GameObject mainPanel;
    public CanvasGroup canvasGroup;
    public Text diamondText;
    public Text adDiamondText;
    public Text multiplierText;
    public Button claimButton;
    public Button watchButton;

    private AdRewardDialogParam currentParam;
    private string videoSource;
    private bool isDone;

    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        currentParam = dialogParam as AdRewardDialogParam;
        // The spin dialog clears the notify flag when it is destroyed, so the placement is read
        // now, while it still shows which video the spin offered.
        videoSource = Reg.ShouldLaunchLuckySpin ? "lucky_spin_notify" : "lucky_spin";

        diamondText.text = string.Format("{0}", currentParam.Diamonds);
        adDiamondText.text = string.Format("{0}", currentParam.AdDiamonds);
        if (null != multiplierText)
        {
            multiplierText.text = string.Format("x{0}", currentParam.Multiplier);
        }
        claimButton.onClick.RemoveAllListeners();
        claimButton.onClick.AddListener(OnClaimButtonClick);
        watchButton.onClick.RemoveAllListeners();
        watchButton.onClick.AddListener(OnWatchButtonClick);
        PlatformUtils.ReportEvent("lucky_spin_ad", "show", string.Format("{0}", currentParam.AdDiamonds));

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1.0f, true);
    }

    private void OnTweenCallback(Spring spring)
    {
        float cs = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(cs, cs, 1f);
    }

    /// <summary>
    /// Credits the plain amount, like a claim on the spin wheel.
    /// </summary>
    public void OnClaimButtonClick()
    {
        if (isDone)
        {
            return;
        }
        isDone = true;
        SoundHelper.Button();
        Close();
        int diamonds = currentParam.Diamonds;
        ReportHelper.LuckySpin("claim", ("d" + diamonds));
        CurrencyController.ChangeBalanceBy(diamonds, false);
        ReportHelper.BalanceChange("lucky_spin", diamonds);
        CollectDiamondsDialogParam param = new CollectDiamondsDialogParam(CurrencyController.GetBalance() - diamonds,
                diamonds, Mathf.Min(5, diamonds / 10));
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.CollectDiamondsDialog, DialogShow.OVER_CURRRENT, param);
    }

    /// <summary>
    /// The game controller pays Reg.AdRewardedCount on the spin video's reward. With neither spin
    /// placement ready the plain amount is claimed instead, so the win is never lost.
    /// </summary>
    public void OnWatchButtonClick()
    {
        if (isDone)
        {
            return;
        }
        SoundHelper.Button();
        Reg.AdRewardedCount = currentParam.AdDiamonds;
        var video = MonoSingleton<VideoController>.Instance;
        if (video.TryLookVideo(videoSource) || (videoSource != "lucky_spin" && video.TryLookVideo("lucky_spin")))
        {
            isDone = true;
            PlatformUtils.ReportEvent("lucky_spin_ad", "watch", string.Format("{0}", currentParam.AdDiamonds));
            UserBehaviorUtil.TrackUserBehavior("lucky_spin", "watch_video", true);
            Close();
        }
        else
        {
            Reg.AdRewardedCount = 0;
            OnClaimButtonClick();
        }
    }

    public void OnCloseButtonClick()
    {
        // Closing without a choice still pays the plain win.
        OnClaimButtonClick();
    }
}
