/*
 * Pause dialog for a challenge run. The first OnShow keeps its SnakePauseDialogParam; Home leaves
 * to the main scene in try mode (after updating the try play mode) or to the home scene otherwise,
 * and Resume closes and invokes the caller's callback. Both buttons record the choice.
 */
using System;

using UnityEngine;


public class SnakePauseDialogParam : DialogBaseParam
{
    /// <summary>
    /// Resumes play; invoked after Close when Resume is chosen.
    /// </summary>
    public Action callback;
    public bool isInTryMode;

    public SnakePauseDialogParam(string from) : base(from)
    {
    }
}



public class SnakePauseDialog : Dialog
{

    private SnakePauseDialogParam dialogContext;
    private bool isInited;

    protected override void OnShow()
    {
        base.OnShow();
        // Runs once per instance, so the show report is sent only once.
        if (!isInited)
        {
            isInited = true;
            dialogContext = dialogParam as SnakePauseDialogParam;
            if (dialogContext != null && dialogContext.isInTryMode)
            {
                ReportHelper.ModeMix(dialogContext.From, "show_pause_dialog");
            }
        }
    }

    public void OnHomeClicked()
    {
        Close();
        if (dialogContext != null && dialogContext.isInTryMode)
        {
            // Try mode is updated before the scene change here, the reverse of the finish dialog's
            // give-up path.
            MonoSingleton<PlayModeController>.Instance.updateTryPlayMode();
            SceneHelper.GotoMainScene(true);
            ReportHelper.ModeMix(dialogContext.From, "home");
        }
        else
        {
            SceneHelper.GotoHomeScene(true);
        }
        UserBehaviorUtil.TrackUserBehavior("cl_pause", "give_up", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_giveup");
    }

    public void OnResumeClicked()
    {
        Close();
        if (dialogContext != null && dialogContext.callback != null)
        {
            dialogContext.callback.Invoke();
        }
        if (dialogContext != null && dialogContext.isInTryMode)
        {
            ReportHelper.ModeMix(dialogContext.From, "resume");
        }

        UserBehaviorUtil.TrackUserBehavior("cl_pause", "resume", false);
        FirebaseAnalyticsUtil.recordUserBehavior("Challenge_Play_resume");
    }
}
