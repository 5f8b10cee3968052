/*
 * Shows a pause panel that fades in and springs from 80% to full scale, and offers three ways out:
 * quit the application, go back to the home scene, or close the dialog and keep playing. Each
 * button plays a sound and reports an event before it acts.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(SpringAction))]
public class QuitGameDialog : Dialog
{
    public CanvasGroup canvasGroup;

    private GameObject pausePanel;

    void Awake()
    {
        // OnShow sets the spring's update callback, so the component has to be fetched here before
        // the dialog is shown.
        this.springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        PlatformUtils.ReportEvent("test", "quit_game_panel", "open");

        this.pausePanel = transform.Find("BgImage").gameObject;
        pausePanel.transform.Find("ExitButton").GetComponent<Button>().onClick.AddListener(() => OnExitButtonClick());
        pausePanel.transform.Find("HomeButton").GetComponent<Button>().onClick.AddListener(() => OnHomeButtonClick());
        pausePanel.transform.Find("ContinueButton").GetComponent<Button>().onClick.AddListener(() => OnContinueButtonClick());

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);

        this.springAction.OnUpdate = OnTweenCallback;
        // The spring starts at 0.8 and is driven to 1. On each update, OnTweenCallback copies its
        // value into the panel's x and y scale.
        this.springAction.SetCurrentAndEndValue(0.8f, 1f, true);
    }

    private void OnTweenCallback(Spring spring)
    {
        float scale = spring.GetCurrentValue();
        this.pausePanel.transform.localScale = new Vector3(scale, scale, 1);
    }

    private void OnExitButtonClick()
    {
        SoundHelper.Button();
        PlatformUtils.ReportEvent("test", "quit_game_panel", "exit");
        // Close runs before Application.Quit, so the dialog is still dismissed where quitting is
        // ignored, such as in the editor.
        Close();
        Application.Quit();
    }

    private void OnHomeButtonClick()
    {
        SoundHelper.Button();
        PlatformUtils.ReportEvent("test", "quit_game_panel", "home");
        Close();
        SceneHelper.GotoHomeScene(true);
    }

    private void OnContinueButtonClick()
    {
        SoundHelper.Close();
        PlatformUtils.ReportEvent("test", "quit_game_panel", "continue");
        Close();
    }
}
