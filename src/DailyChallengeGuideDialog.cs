/*
 * Offers the daily challenge. Each show rewires the Go, Not Now and Close buttons under BgImage,
 * fades the canvas in and springs the panel from 80% to full scale. Each button runs its handler,
 * which plays a sound, closes the dialog and records analytics, and then tracks the choice under
 * "dp_guide"; only Go loads the daily challenge scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SpringAction))]
public class DailyChallengeGuideDialog : Dialog
{
    public CanvasGroup canvasGroup;
    private GameObject panel;

    private void Awake()
    {
        springAction = transform.GetComponent<SpringAction>();
    }

	protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        // Listeners are replaced on every show, so each button keeps a single handler.
        panel = transform.Find("BgImage").gameObject;
        panel.transform.Find("GoButton").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.transform.Find("NotButton").GetComponent<Button>().onClick.RemoveAllListeners();
        panel.transform.Find("CloseButton").GetComponent<Button>().onClick.RemoveAllListeners();
        // The handler runs before tracking, so Close has already been called when the choice is
        // recorded.
        panel.transform.Find("GoButton").GetComponent<Button>().onClick.AddListener(delegate {
            OnGoButtonClick();
            UserBehaviorUtil.TrackUserBehavior("dp_guide","go",true);
        });
        panel.transform.Find("NotButton").GetComponent<Button>().onClick.AddListener(delegate {
            OnNotNowButtonClick();
            UserBehaviorUtil.TrackUserBehavior("dp_guide","not_now",true);
        });
        panel.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(delegate {
            OnCloseButtonClick();
            UserBehaviorUtil.TrackUserBehavior("dp_guide","close",true);
        });
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1,duration);
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1.0f, true);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_daily_challenge_guide_show");
    }

    private void OnGoButtonClick()
    {
        SoundHelper.Button();
        Close();
        // The scene load comes after Close on every Go click.
        SceneHelper.GotoDailyChallengeScene(true);
        PlatformUtils.ReportEvent("dialy_guide", "go", string.Empty);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_daily_challenge_yes");
    }

    private void OnNotNowButtonClick()
    {
        SoundHelper.Button();
        Close();
        PlatformUtils.ReportEvent("dialy_guide", "not_now", string.Empty);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_daily_challenge_no");
    }

    private void OnCloseButtonClick()
    {
        SoundHelper.Close();
        Close();
        FirebaseAnalyticsUtil.recordUserBehavior("Play_daily_challenge_close");
    }
    private void OnTweenCallback(Spring spring)
    {
        float cs = spring.GetCurrentValue();
        panel.transform.localScale = new Vector3(cs, cs, 1);
    }
}
