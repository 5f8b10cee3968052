/*
 * Asks for like or dislike feedback on the current level. The PreferDialogParam passed in picks
 * the source. Both choices record feedback only when a level id is available. Dislike usually
 * replaces this dialog with the FeedbackDialog, but for the TIME_LIMITED source it just closes
 * with a thank-you tip. Like always closes with the tip.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PreferDialogParam : IDialogParam
{
    public PreferDialogParam(string source)
    {
        Source = source;
    }

    public string Source { get; private set; }
    
    /// <summary>
    /// Shared instances for the three sources. The dislike handler compares against TIME_LIMITED by
    /// reference, so only this exact instance counts as time limited.
    /// </summary>
    public static readonly PreferDialogParam NORMAL = new PreferDialogParam("normal");
    public static readonly PreferDialogParam DAILY = new PreferDialogParam("daily");
    public static readonly PreferDialogParam TIME_LIMITED = new PreferDialogParam("timeLimited");

}

[RequireComponent(typeof(SpringAction))]
public class PreferDialog : Dialog
{
    public CanvasGroup canvasGroup;
    public GameObject mainPanel;

    private PreferDialogParam currentParam;

    void Awake()
    {
        springAction = GetComponent<SpringAction>();
    }

    protected override void OnShow()
    {
        base.OnShow();

        SoundHelper.Open();
        currentParam = dialogParam as PreferDialogParam;
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, duration);

        //scale bounce
        springAction.OnUpdate = OnTweenCallback;
        springAction.SetCurrentAndEndValue(0.8f, 1f);
    }

    private void OnTweenCallback(Spring spring)
    {
        float value = spring.GetCurrentValue();
        mainPanel.transform.localScale = new Vector3(value, value, 1);
    }

    public void OnDislikeClicked()
    {
        var levelId = SceneHelper.GetCurrentActiveLevelId();
        // An empty or null level id skips the feedback record, but the dialog flow below still
        // runs.
        if (!string.IsNullOrEmpty(levelId))
        {
            FeedbackUtils.Dislike(levelId);
        }

        // A null parameter or any other source opens the detailed feedback dialog in place of this
        // one.
        if (PreferDialogParam.TIME_LIMITED != currentParam)
        {
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.FeedbackDialog, DialogShow.REPLACE_CURRENT);
        }
        else
        {
            Close();
            TipController.instance.ShowTip("Thank you for your feedback!");
        }

        UserBehaviorUtil.TrackUserBehavior("feedback", "dislike", true);
    }

    public void OnLikeClicked()
    {
        SoundHelper.Button();
        var levelId = SceneHelper.GetCurrentActiveLevelId();
        if (!string.IsNullOrEmpty(levelId))
        {
            FeedbackUtils.Like(levelId);
        }
        Close();
        TipController.instance.ShowTip("Thank you for your feedback!");

        UserBehaviorUtil.TrackUserBehavior("feedback", "like", true);
    }

    public void OnCloseClicked()
    {
        SoundHelper.Close();
        Close();

        UserBehaviorUtil.TrackUserBehavior("feedback", "close", true);
    }
}
