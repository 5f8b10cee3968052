/// <summary>
/// Returns true when the daily reward dialog is not already showing and daily play is unlocked.
/// When daily play is locked, it shows the Daily mode's lock text as a tip, if entry info exists,
/// and returns false.
/// </summary>
public class ShowDailyRewardTriggerCondition : TriggerBaseCondition
{
    public ShowDailyRewardTriggerCondition()
    {

    }

    public override bool Detect(TriggerBaseContext ctx)
    {
        if(MonoSingleton<DialogController>.Instance.IsDialogShowing(Dialog.DialogType.DailyRewardDialog))
        {
            return false;
        }

        bool result = false;
        if(MonoSingleton<DailyController>.Instance.IsDailyUnlock())
        {
            result = true;
        }
        else
        {
            PlayModeEntryInfo entryInfo = MonoSingleton<PlayModeController>.Instance.GetEntryInfo(PlayMode.Daily);
            if(entryInfo != null)
            {
                TipController.instance.ShowTip(entryInfo.LockText);
            }
        }

        return result;
    }
}
