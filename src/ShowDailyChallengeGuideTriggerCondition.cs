/*
 * Decides when to show the daily-challenge guide after a level unlock. Detect returns true only if
 * the dialog is not already showing, a new level was just unlocked, daily play is unlocked, and
 * that level is exactly one past unlockedRequireLevel. Misses must also be at most maxMiss.
 * Analytics record "show" when it passes and "ignore" when misses are too high.
 */
using SimpleJSON;

public class ShowDailyChallengeGuideTriggerContext : TriggerBaseContext
{
    public bool isNewLevelUnlocked;
    public int unlockedLevel;
    public int totalMisses;

    public ShowDailyChallengeGuideTriggerContext() {}
}

public class ShowDailyChallengeGuideTriggerCondition : TriggerBaseCondition
{
    public ShowDailyChallengeGuideTriggerCondition()
    {

    }

    public override bool Detect(TriggerBaseContext ctx)
    {
        // ctx must be this context type, since its fields are read without a null check.
        ShowDailyChallengeGuideTriggerContext context = ctx as ShowDailyChallengeGuideTriggerContext;

        if(MonoSingleton<DialogController>.Instance.IsDialogShowing(Dialog.DialogType.DailyChallengeGuideDialog))
        {
            return false;
        }

        if(!context.isNewLevelUnlocked)
        {
            return false;
        }

        bool result = false;
        if(MonoSingleton<DailyController>.Instance.IsDailyUnlock())
        {
            // Example: with unlockedRequireLevel 5, only unlocking level 6 qualifies.
            if(context.unlockedLevel == MonoSingleton<DailyController>.Instance.dailyChallengeContext.unlockedRequireLevel + 1)
            {
                if(context.totalMisses <= MonoSingleton<DailyController>.Instance.dailyChallengeContext.maxMiss)
                {
                    result = true;
                    PlatformUtils.ReportEvent("dialy_guide", "show", string.Empty);
                }
                else
                {
                    PlatformUtils.ReportEvent("dialy_guide", "ignore", string.Empty);
                }

            }
        }

        return result;
    }
}
