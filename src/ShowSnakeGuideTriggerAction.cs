/// <summary>
/// Opens the snake guide dialog over the current one with Reg.curTriedModeNum and the unlocked
/// level. It stores that level under TRIED_MODE_LEVEL, which the condition reads next time, copies
/// curTriedModeNum into lastTriedModeNum and increments triedModeNum.
/// </summary>
public class ShowSnakeGuideTriggerAction : TriggerBaseAction
{
    public ShowSnakeGuideTriggerAction()
    {

    }

    public override void Done(TriggerBaseContext ctx)
    {
        ShowSnakeGuideTriggerContext context = ctx as ShowSnakeGuideTriggerContext;

        SnakeGuideDialogParam param = new SnakeGuideDialogParam();
        param.mode = Reg.curTriedModeNum;
        param.level = context.unlockedLevel;

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SnakeGuideDialog, DialogShow.OVER_CURRRENT, param);
        CPlayerPrefs.SetInt("TRIED_MODE_LEVEL", context.unlockedLevel);
		Reg.lastTriedModeNum = Reg.curTriedModeNum;
		Reg.triedModeNum++;
    }
}
