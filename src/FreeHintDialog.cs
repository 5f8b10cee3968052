/*
 * Offers a reward video for diamonds. Showing it reports the open, fills the title with the
 * minimum reward from VideoRewardUtil, and fades in while a spring scales the panel from 0.8 to 1.
 * Watching closes the dialog, advances both watch counters, requests the video and broadcasts
 * "hideFreeHint"; closing only reports and closes. A check image works as a "don't show again"
 * toggle, and only the watch path reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

[RequireComponent(typeof(SpringAction))]
public class FreeHintDialog : Dialog
{
    public CanvasGroup canvasGroup;
    [SerializeField] Text titleText;
    public Image reminderCheckImage;

    private GameObject panel;

    void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }


    protected override void OnShow()
    {
        base.OnShow();
        ReportHelper.NewFreeHint("open", string.Empty);
        SoundHelper.Open();
        panel = transform.Find("BgImage").gameObject;
        panel.transform.Find ("WatchVideoButton").GetComponent<Button>().onClick.AddListener(() => {OnWatchButtonClick();});
        panel.transform.Find ("CloseButton").GetComponent<Button>().onClick.AddListener(() => {OnCloseButtonClick();});
        // For example, a minimum of 20 gives "Watch a video to earn 20+ diamonds and buy more
        // hints!".
        titleText.text = string.Format("Watch a video to earn {0}+ diamonds and buy more hints!", VideoRewardUtil.Instance.GetFreeHintMinRewardNum());

        canvasGroup.alpha = 0;
        this.canvasGroup.DOFade(1, duration);
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1);

        FirebaseAnalyticsUtil.recordUserBehavior("Play_freehint_firstguide_show");

    }

    private void OnTweenCallback(Spring spring)
    {
        float current_value = spring.GetCurrentValue();
        panel.transform.localScale = new Vector3(current_value, current_value, 1);
    }

    #region AnimCallback

    public void OnCheckClick()
    {
        // The image's own active state is the stored choice; nothing else in this class keeps it.
        reminderCheckImage.gameObject.SetActive(!reminderCheckImage.gameObject.activeSelf);
    }

    private void OnWatchButtonClick()
    {
        ReportHelper.NewFreeHint("watch", string.Empty);
        SoundHelper.Button();
       
        // The dialog is closed before the counters change and the video is requested.
        Close ();

        VideoRewardUtil.Instance.AdjustCounterOnWatching();
        FreeHintsCounter.AdjustCounterOnWatching();

        VideoController.Instance.TryLookVideo("video_panel");

        if (UserStrategy.isHintAdLogEnable())
        {
            PlatformUtils.RecordAppEvent("fb_mobile_spent_credits");
        }

        Reg.EventDispatcher.DispatchEvent("hideFreeHint");

        // Only the watch path saves the opt-out, so closing with the box ticked leaves it unsaved.
        if (reminderCheckImage.gameObject.activeSelf)
        {
            UserStrategy.setIsNotShowHintDialog();
        }

        FirebaseAnalyticsUtil.recordUserBehavior("Play_freehint_firstguide_watch");
        FirebaseAnalyticsUtil.recordUserBehavior("free_coin_video");

    }

    private void OnCloseButtonClick()
    {
        ReportHelper.NewFreeHint("close", string.Empty);
        SoundHelper.Close();
        Close();

        FirebaseAnalyticsUtil.recordUserBehavior("Play_freehint_firstguide_close");
    }
    #endregion
}
