/*
 * Shows the in-game pause menu with Home, Chapters, Setting and Close buttons. Its first OnShow
 * wires the button listeners, reports the open event, and starts the fade and the spring pop.
 * Later shows skip all of that because isInited stays true. Each button handler reports an event
 * and closes the dialog; Home and Chapters then load a scene, and Setting replaces this dialog
 * with the settings dialog.
 */
using static Reg;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(SpringAction))]
public class PauseDialog : Dialog
{
    public CanvasGroup canvasGroup;
    private GameObject pausePanel;

    /// <summary>
    /// Set on the first OnShow so listeners are added only once; because of it, the fade and bounce
    /// also run only on that first show.
    /// </summary>
    private bool isInited = false;

    void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        if(!isInited)
        {
            isInited = true;

            SoundHelper.Open();
            PlatformUtils.ReportEvent("pause_panel", "open", string.Empty);

            // pausePanel is assigned before the spring callback is set, since OnTweenCallback
            // scales it.
            pausePanel = transform.Find("BgImage").gameObject;
            pausePanel.transform.Find("HomeButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                OnHomeButtonClick();
                UserBehaviorUtil.TrackUserBehavior("pause", "back_home", true);
                
                FirebaseAnalyticsUtil.recordUserBehavior("Play_home");
            });
            pausePanel.transform.Find("ChaptersButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                OnChaptersButtonClick();
                UserBehaviorUtil.TrackUserBehavior("pause", "chapter", true);
                
                FirebaseAnalyticsUtil.recordUserBehavior("Play_chapters");
            });
            pausePanel.transform.Find("SettingButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                OnSettingButtonClick();
                UserBehaviorUtil.TrackUserBehavior("pause", "setting", true);
                
                FirebaseAnalyticsUtil.recordUserBehavior("Play_settings");
            });
            pausePanel.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                OnCloseButtonClick();
                UserBehaviorUtil.TrackUserBehavior("pause", "close", true);
                
                FirebaseAnalyticsUtil.recordUserBehavior("Play_setting_close");
            });

            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, duration);
        
            //scale bounce
            springAction.OnUpdate = OnTweenCallback;
            springAction.SetCurrentAndEndValue(0.8f, 1f);
        }
    }

    private void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        pausePanel.transform.localScale = new Vector3(value, value, 1);
    }

    private void OnHomeButtonClick()
    {
        SoundHelper.Button();
        PlatformUtils.ReportEvent("pause_panel", "home", string.Empty);
        // The dialog closes before the home scene load starts; Chapters uses the same order.
        Close();
        
        SceneHelper.GotoHomeScene(true);
    }

    private void OnChaptersButtonClick()
    {
        SoundHelper.Button();
        PlatformUtils.ReportEvent("pause_panel", "level", string.Empty);
        Close();
        
        SceneHelper.GotoLevelListScene(true);
    }

    private void OnSettingButtonClick()
    {
        PlatformUtils.ReportEvent("pause_panel", "settings", string.Empty);

        Close();

        // REPLACE_CURRENT shows the settings dialog in place of this one, with no parameter.
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Setting,DialogShow.REPLACE_CURRENT,null);
    }

    private void OnCloseButtonClick()
    {
        PlatformUtils.ReportEvent("pause_panel", "close", string.Empty);
        SoundHelper.Close();
        Close();
       
    }
}
