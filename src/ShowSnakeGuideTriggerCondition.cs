/// <summary>
/// Context with the unlock flag and level number. Detect returns false while the daily-challenge
/// guide dialog shows or when no level was just unlocked. Otherwise MiscLevelController decides
/// from the unlocked level and the level last stored under TRIED_MODE_LEVEL.
/// </summary>
public class ShowSnakeGuideTriggerContext : TriggerBaseContext
{
    public bool isNewLevelUnlocked;
    public int unlockedLevel;

    public ShowSnakeGuideTriggerContext() {}
}

public class ShowSnakeGuideTriggerCondition : TriggerBaseCondition
{
    public ShowSnakeGuideTriggerCondition()
    {

    }

    public override bool Detect(TriggerBaseContext ctx)
    {
        ShowSnakeGuideTriggerContext context = ctx as ShowSnakeGuideTriggerContext;

        if(MonoSingleton<DialogController>.Instance.IsDialogShowing(Dialog.DialogType.DailyChallengeGuideDialog))
        {
            return false;
        }

        if(!context.isNewLevelUnlocked)
        {
            return false;
        }

        int lastTryModeLevel = CPlayerPrefs.GetInt("TRIED_MODE_LEVEL");
        return MonoSingleton<MiscLevelController>.Instance.CanTryPlayingLevel(context.unlockedLevel, lastTryModeLevel);
    }
}
