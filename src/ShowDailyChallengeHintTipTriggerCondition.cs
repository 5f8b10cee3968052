/*
 * Same gate as the hint-tip condition but without the periodic counter. It blocks when tips are
 * disabled, the tip is showing, or a hint was used. It passes only on a multiple of combo_miss,
 * and non-looped tips pass only before the action marks them done. It also copies the configured
 * text into context.message.
 */
using SimpleJSON;

public class ShowDailyChallengeHintTipTriggerCondition : TriggerBaseCondition
{
    public ShowDailyChallengeHintTipTriggerCondition()
    {

    }

    public override bool Detect(TriggerBaseContext ctx)
    {
        ShowHintTipTriggerContext context = ctx as ShowHintTipTriggerContext;

        if(CPlayerPrefs.GetBool("hint_tip_disabled"))
        {
            return false;
        }

        if(GuideController.instance.IsShowing(Guide.GuideType.HintTip))
        {
            return false;
        }

        if(context.useHintCount > 0)
        {
            return false;
        }
        JSONNode trigger = MonoSingleton<ConfigController>.Instance.GetTrigger("hint_tip_guide");
        int comboMiss = trigger["combo_miss"].AsInt;
        int period = trigger["period"].AsInt;
        bool looped = trigger["looped"].AsBool;
        context.message = trigger["text"].Value;
        // Example: combo_miss 3 lets 3, 6, 9… misses pass. An integer modulo by a combo_miss of 0
        // throws.
        if(context.comboMiss < comboMiss || context.comboMiss % comboMiss != 0 )
        {
            return false;
        }

        if(!looped)
        {
            if(context.isDone)
            {
                return false;
            }
        }
        return true;
    }
}
