/// <summary>
/// Trigger action that opens the daily-challenge guide dialog over the current one, with no
/// parameter; ctx is ignored.
/// </summary>
public class ShowDailyChallengeGuideTriggerAction : TriggerBaseAction
{
    public ShowDailyChallengeGuideTriggerAction()
    {

    }

    public override void Done(TriggerBaseContext ctx)
    {
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.DailyChallengeGuideDialog, DialogShow.OVER_CURRRENT, null);
    }
}
