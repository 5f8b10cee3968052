/*
 * Confirms quitting the app. OnShow wires the Yes and No buttons on the "BgImage" panel and starts
 * the fade and spring pop. Yes reports, closes and calls Application.Quit. No and the close button
 * only close the dialog. Each path records its own analytics event.
 */
using static Reg;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
[RequireComponent(typeof(SpringAction))]
public class QuitDialog : Dialog
{
    public CanvasGroup canvasGroup;
    private GameObject pausePanel;

    void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();

        SoundHelper.Open();

        pausePanel = transform.Find("BgImage").gameObject;
        // Listeners are added on every OnShow, with nothing removed beforehand.
        pausePanel.transform.Find("YesButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            OnYesButtonClick();
            
        });
        pausePanel.transform.Find("NoButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            OnNoButtonClick();
           
        });

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);

        //scale bounce
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1f);
    }

    private void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        pausePanel.transform.localScale = new Vector3(value, value, 1);
    }

    private void OnYesButtonClick()
    {
        SoundHelper.Button();
        ReportHelper.Quit("ok");
        Close();

        // Tracking calls follow the quit request on this path; on the No path they follow Close.
        Application.Quit();
        UserBehaviorUtil.TrackUserBehavior("quit_dialog", "yes", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Exit_yes");
    }

    private void OnNoButtonClick()
    {
        SoundHelper.Close();
        ReportHelper.Quit("no");
        Close();

        UserBehaviorUtil.TrackUserBehavior("quit_dialog", "no", false);
        
        FirebaseAnalyticsUtil.recordUserBehavior("Exit_no");
    }

    /// <summary>
    /// This close path sends only the Firebase event, with no ReportHelper or UserBehaviorUtil
    /// call.
    /// </summary>
    public void OnCloseBtnClicked()
    {
        SoundHelper.Close();
        Close();
        
        FirebaseAnalyticsUtil.recordUserBehavior("Exit_close");
    }
}
