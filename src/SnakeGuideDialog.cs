/*
 * Invites the player to try a challenge mode. The mode in SnakeGuideDialogParam (1-based) selects
 * the sprite and the name sent to tracking. On show, the panel fades in and is scaled by a spring
 * through OnTweenCallback. Each of the three buttons closes the dialog and reports level_mode; Go
 * also starts the mode and sets Reg.isInTryMode.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SnakeGuideDialogParam : IDialogParam
{
    /// <summary>
    /// Range 1 to 7 is named in GetModeName; any other value reports an empty name.
    /// </summary>
    public int mode;
    /// <summary>
    /// Used only to build the report key.
    /// </summary>
    public int level;
}


/// <summary>
/// The attribute makes sure Awake's GetComponent finds a SpringAction.
/// </summary>
[RequireComponent(typeof(SpringAction))]
public class SnakeGuideDialog : Dialog
{
    public CanvasGroup canvasGroup;
    [SerializeField]
    protected GameObject panel;
    [SerializeField]
    protected Image displayImg;
    [SerializeField]
    protected Sprite[] imgs;
    [SerializeField]
    protected Text msgText;

    private SnakeGuideDialogParam currentParam;

    private void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundHelper.Open();
        currentParam = dialogParam as SnakeGuideDialogParam;
        // The dialog needs a SnakeGuideDialogParam whose mode is between 1 and imgs.Length; mode 1
        // selects imgs[0].
        displayImg.sprite = imgs[currentParam.mode - 1];
        msgText.text = "An interesting challenge is ready for you, try now?";
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);
        springAction.OnUpdate = OnTweenCallback;
        // 0.8 and 1 are passed as the current and end values; every spring update goes to
        // OnTweenCallback.
        springAction.SetCurrentAndEndValue(0.8F, 1F, true);
        // Level 12 in mode 3 reports "12_3".
        ReportHelper.ModeMix("show", currentParam.level + "_" + currentParam.mode.ToString());
        FirebaseAnalyticsUtil.recordUserBehavior("Play_challenge_show");
    }

    public void OnGoButtonClick()
    {
        SoundHelper.Button();
        Close();
        SceneHelper.StartGameMode(currentParam.mode, true);
        // Set after starting the mode; the finish and pause dialogs later read this flag to choose
        // their exit scene.
        Reg.isInTryMode = true;
        ReportHelper.ModeMix("go", currentParam.level + "_" + currentParam.mode.ToString());
        UserBehaviorUtil.TrackUserBehavior("cl_guide", GetModeName(), "go", true);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_challenge_yes");
    }

    public void OnNotNowButtonClick()
    {
        SoundHelper.Button();
        Close();
        ReportHelper.ModeMix("not_now", currentParam.level + "_" + currentParam.mode.ToString());
        UserBehaviorUtil.TrackUserBehavior("cl_guide", GetModeName(), "not_now", true);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_challenge_no");
    }

    public void OnCloseButtonClick()
    {
        SoundHelper.Close();
        Close();
        ReportHelper.ModeMix("close", currentParam.level + "_" + currentParam.mode.ToString());
        UserBehaviorUtil.TrackUserBehavior("cl_guide", GetModeName(), "close", true);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_challenge_close");
    }

    private void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        // Scales x and y only; z stays 1.
        panel.transform.localScale = new Vector3(value, value, 1);
    }

    private string GetModeName()
    {
        switch (currentParam.mode)
        {
            case 1:
                return "snake";
            case 2:
                return "mole";
            case 3:
                return "nail";
            case 4:
                return "tooth";
            case 5:
                return "emoji";
            case 6:
                return "findmode";
            case 7:
                return "lenovo";
            default:
                return string.Empty;
        }
    }
}
