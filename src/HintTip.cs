/*
 * Hint tip guide that slides a message banner in from the right, then enables taps and starts an
 * arrow animation. It slides out to the left on a tap or on AutoHide, then calls Done.
 * animCompleted and isClicked make sure the dismissal runs once, and only after the entrance
 * finished. The arrow moves up when the banner-ads status event reports true.
 */
using static Reg;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HintTip : Guide
{
    public Text contentText;
    public Button toggleButton;
    public CanvasGroup canvasGroup;
    public RectTransform banner;
    public RectTransform arrow;
    public Animator arrowAnim;

    private Sequence tweener;
    private Sequence dismissTweener;
    private Vector2 bannerOriginalPosition;

    private bool animCompleted;
    private bool isClicked;

    public override void Initialize()
    {
        // The banner position is captured here. Both slide animations are offsets from it.
        bannerOriginalPosition = banner.anchoredPosition;
        base.Initialize();
        toggleButton.onClick.AddListener(OnToggleButtonClicked);
        Reg.EventDispatcher.AddEventListener("banner_ads_status_changed",new System.Action<AppEvent<bool>> (OnBannerAdsStatusChanged));
    }
    public override void Deinitialize()
    {
        dismissTweener.Kill();
        tweener.Kill();
        toggleButton.onClick.RemoveAllListeners();
        Reg.EventDispatcher.RemoveEventListener("banner_ads_status_changed",new System.Action<AppEvent<bool>> (OnBannerAdsStatusChanged));
        base.Deinitialize();
    }

    void OnBannerAdsStatusChanged(AppEvent<bool> evt)
    {
        if (evt.data)
        {
            arrow.anchoredPosition = new Vector2(0, 120);
        }
        else
        {
            arrow.anchoredPosition = new Vector2(0, 0);
        }
    }

    protected override void OnShow(GuideContext ctx)
    {
        // ctx must be a HintTipGuideContext; otherwise c is null and reading c.message throws.
        HintTipGuideContext c = ctx as HintTipGuideContext;
        tweener.Kill();
        dismissTweener.Kill();
        // The disable flag is written every time the tip is shown.
        CPlayerPrefs.SetBool("hint_tip_disabled", true);
        animCompleted = false;
        isClicked = false;
        contentText.text = string.IsNullOrEmpty(c.message) ? string.Empty : c.message;
        arrowAnim.gameObject.SetActive(false);
        canvasGroup.alpha = 0.0f;
        // Starts 1000 units to the right and transparent. It fades in over 0.2 s while sliding
        // back over 1 s.
        banner.anchoredPosition = bannerOriginalPosition + new Vector2(1000.0f, 0);

        tweener = DOTween.Sequence();
        tweener.Append(canvasGroup.DOFade(1.0f, 0.2f));
        tweener.Join(banner.DOAnchorPos(bannerOriginalPosition, 1.0f));
        tweener.AppendInterval(0.05f);
        tweener.OnComplete(OnTweenComplete);
        PlatformUtils.ReportEvent("hint_tip","show",SceneHelper.GetCurrentActiveLevelId());
    }

    void OnTweenComplete()
    {
        tweener.Kill();
        
        // Taps only register once the entrance has finished.
        canvasGroup.blocksRaycasts = true;

        animCompleted = true;
        arrowAnim.gameObject.SetActive(true);
        arrowAnim.SetTrigger("Playing");
    }
    protected override void OnHide()
    {
        tweener.Kill();
        // Marks the animation complete when the tip is hidden.
        animCompleted = true;
    }

    void OnToggleButtonClicked()
    {
        // Ignores taps during either animation and any repeated tap.
        if (isClicked || !animCompleted)
        {
            return;
        }
        isClicked = true;
        PlatformUtils.ReportEvent("hint_tip","click_dismiss",string.Empty);
        PlayDismissAnim();
    }

    protected override void AutoHide()
    {
        // Auto-dismiss also skips when the tip's GameObject is inactive.
        if (isClicked || !animCompleted || !gameObject.activeSelf)
        {
            return;
        }
        PlatformUtils.ReportEvent("hint_tip","auto_dismiss",string.Empty);
        PlayDismissAnim();
    }

    void PlayDismissAnim()
    {
        // Clearing animCompleted and raycasts blocks further taps and auto-dismiss while leaving.
        // CancelDone runs before the exit, and Done runs after it finishes.
        animCompleted = false;
        canvasGroup.blocksRaycasts = false;
        CancelDone();

        dismissTweener = DOTween.Sequence();
        dismissTweener.Append(canvasGroup.DOFade(0.0f, 0.2f));
        dismissTweener.Join(banner.DOAnchorPos(bannerOriginalPosition + new Vector2(-1000.0f, 0), 1.0f));
        dismissTweener.AppendInterval(0.05f);
        dismissTweener.OnComplete(()=>
        {
            Done();
        });
    }
}
