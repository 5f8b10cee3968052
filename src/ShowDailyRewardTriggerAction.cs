/// <summary>
/// Opens the daily reward dialog, replacing the current dialog, with a DailyRewardDialogParam built
/// from false; ctx is ignored.
/// </summary>
public class ShowDailyRewardTriggerAction : TriggerBaseAction
{
    public ShowDailyRewardTriggerAction()
    {

    }

    public override void Done(TriggerBaseContext ctx)
    {
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.DailyRewardDialog, DialogShow.REPLACE_CURRENT, new DailyRewardDialogParam(false));
    }
}
