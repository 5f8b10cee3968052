/*
 * Gives the player a five-second chance to continue a time-limited game, either by watching a
 * rewarded video or by paying diamonds. OnShow does its setup once, guarded by isInited: it
 * subscribes to dispatcher events, wires the buttons and starts a FrameTimer whose ticks count
 * remainingTime down and redraw the fill and number. Taking the chance dispatches a timer reset
 * and closes. Any other close, including a timeout, ends the game in DoClose. Cleanup reverses the
 * setup and is reached from both DoClose and OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Activities.TimeLimited;

[RequireComponent(typeof(SpringAction))]
public class SecondChanceDialog : Dialog
{
    private void Awake()
    {
        this.springAction = GetComponent<SpringAction>();

        // The label and the amount charged in OnDiamondButtonClick both come from costDiamondNum.
        this.diamondText.text = this.costDiamondNum.ToString();
    }

    protected override void OnDestroy()
    {
        Cleanup();
        base.OnDestroy();
    }

    private void Cleanup()
    {
        // Only the first of DoClose or OnDestroy tears down, because resetting isInited makes the
        // later call do nothing.
        if (isInited)
        {
            isInited = false;
            countDown.Stop();
            tweener.Kill();
            tweener = null;

            Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("reviveVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.RemoveEventListener<AppEvent>("reviveVideoClosed", OnVideoClosed);
            Reg.EventDispatcher.RemoveEventListener<AppEvent<DialogType>>("dialogCleared", OnDialogClose);
        }
    }

    protected override void OnShow()
    {
        // A repeated OnShow while already set up would otherwise subscribe the same events a
        // second time.
        if (!isInited)
        {
            isInited = true;
            base.OnShow();
            SoundHelper.Open();
            PlatformUtils.ReportEvent("second_chance", "open", string.Empty);

            Reg.EventDispatcher.AddEventListener<AppEvent<string>>("reviveVideoRewarded", OnVideoReward);
            Reg.EventDispatcher.AddEventListener<AppEvent>("reviveVideoClosed", OnVideoClosed);
            Reg.EventDispatcher.AddEventListener<AppEvent<DialogType>>("dialogCleared", OnDialogClose);

            panel = transform.Find("BgImage").gameObject;
            watchVideoButton = panel.transform.Find("WatchVideoButton").GetComponent<Button>();
            // Listeners are cleared before adding, so showing the same instance again does not
            // stack handlers.
            watchVideoButton.onClick.RemoveAllListeners();
            watchVideoButton.onClick.AddListener(() => OnWatchButtonClick());
            diamondButton = panel.transform.Find("DiamondButton").GetComponent<Button>();
            diamondButton.onClick.RemoveAllListeners();
            diamondButton.onClick.AddListener(() => OnDiamondButtonClick());

            isVideoLoaded = MonoSingleton<VideoController>.Instance.IsLoaded("revive_chance");
            // With no video ready, the watch button is hidden and the diamond button is moved to
            // local x 0 so it stands alone.
            if (!isVideoLoaded)
            {
                watchVideoButton.gameObject.SetActive(false);
                diamondButton.transform.localPosition = new Vector2(0, diamondButton.transform.localPosition.y);
            }

            remainingTime = totalTime;
            UpdateProgress();
            countDown.onTimeUpdated = OnCountDown;
            countDown.Play();

            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, duration);

            this.springAction.OnUpdate = OnTweenCallback;
            this.springAction.SetCurrentAndEndValue(0.8f, 1f, true);
        }
    }

    private void OnTweenCallback(Spring spring)
    {
        float scale = spring.GetCurrentValue();
        this.panel.transform.localScale = new Vector3(scale, scale, 1);
    }

    private void OnVideoReward(AppEvent<string> evt)
    {
        // The reward event is shared, so only the revive_chance placement counts here.
        if (evt.data == "revive_chance")
        {
            SeizeTheOpportunity("watch_ad");
            UserStrategy.RecordVideoAdWatchTimes();
        }
    }

    private void OnVideoClosed(AppEvent evt)
    {
        // Resumes the countdown that OnWatchButtonClick paused, unless the chance has already been
        // taken.
        if (!isUseChance)
        {
            countDown.Resume();
        }
    }

    private void OnWatchButtonClick()
    {
        SoundHelper.Button();
        // The countdown stops while the video plays, and the watch button is hidden so it cannot
        // be pressed twice.
        countDown.Pause();
        watchVideoButton.gameObject.SetActive(false);
        diamondButton.transform.localPosition = new Vector2(0, diamondButton.transform.localPosition.y);
        PlatformUtils.ReportEvent("second_chance", "watch_ad", string.Empty);
        ReportHelper.Revive("watch_ads", isVideoLoaded);
        MonoSingleton<VideoController>.Instance.TryLookVideo("revive_chance");
    }

    private void OnDiamondButtonClick()
    {
        // Example: with a balance of 45, the 30-diamond cost is charged, leaving 15. With a
        // balance of 20, the timer pauses and the shop opens instead.
        if (CurrencyController.GetBalance() >= costDiamondNum)
        {
            CurrencyController.ChangeBalanceBy(-costDiamondNum, true);
            ReportHelper.BalanceChange("time_revive", -costDiamondNum);
            SeizeTheOpportunity("cost_diamond");
        }
        else
        {
            // The countdown stays paused until OnDialogClose sees this dialog still showing after
            // the shop closes.
            countDown.Pause();
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Shop, DialogShow.OVER_CURRRENT, ShopDialogParam.REVIVE);
        }
    }

    private void SeizeTheOpportunity(string src)
    {
        PlatformUtils.ReportEvent("second_chance", "reward", src);
        ReportHelper.Revive("ok", isVideoLoaded);
        // This is set before Close, so DoClose sees the chance as taken and does not finish the
        // game.
        isUseChance = true;
        Reg.EventDispatcher.DispatchEvent("timeLimitedResetTimer");
        Close();
    }

    private void OnCountDown(float deltaTime, float frameTime)
    {
        // Trace: with remainingTime 0.3 and deltaTime 0.5, _remainingTime is -0.2. remainingTime
        // is clamped to 0, the label shows 0 and the dialog closes. The upper clamp covers a
        // negative delta.
        float _remainingTime = remainingTime - deltaTime;
        if (_remainingTime <= 0)
        {
            remainingTime = 0;
        }
        else if (_remainingTime > totalTime)
        {
            remainingTime = totalTime;
        }
        else
        {
            remainingTime = _remainingTime;
        }
        UpdateProgress();
        // This tests the unclamped value with < 0, so landing exactly on 0 shows 0 without
        // closing. The next positive tick goes below 0 and closes.
        if (_remainingTime < 0)
        {
            ReportHelper.Revive("time_over", isVideoLoaded);
            Close();
        }
    }

    private void UpdateProgress()
    {
        // Fill is remaining over total, clamped to 0–1. The text rounds up, so 4.2 seconds shows
        // as 5.
        this.progressImage.fillAmount = Mathf.Max(0, Mathf.Min(1, remainingTime / totalTime));
        this.timeText.text = string.Format("{0}", Mathf.CeilToInt(remainingTime));
    }

    private void OnDialogClose(AppEvent<DialogType> evt)
    {
        // This fires when any dialog is cleared, but the countdown resumes only while this dialog
        // is still on show, for example after the shop opened over it closes.
        if (MonoSingleton<DialogController>.Instance.IsDialogShowing(Dialog.DialogType.SecondChanceDialog))
        {
            countDown.Resume();
        }
    }

    protected override void DoClose()
    {
        Cleanup();
        base.DoClose();
        // Any close without a taken chance, including a timeout, finishes the time-limited game.
        if (!isUseChance)
        {
            TimeLimitedWordRegion.instance.FinishGame();
        }
    }

    public CanvasGroup canvasGroup;

    public Image progressImage;
    public Text timeText;

    public Text diamondText;

    const float totalTime = 5;

    public FrameTimer countDown;

    private Button watchVideoButton;
    private Button diamondButton;

    private GameObject panel;

    private Tweener tweener = null;

    private bool isUseChance = false;

    private int costDiamondNum = 30;

    private float remainingTime;

    private bool isVideoLoaded = false;

    private bool isInited = false;
}
