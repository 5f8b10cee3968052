/*
 * Decides when to show the hint tip after repeated misses and carries the state it shares with
 * ShowHintTipTriggerAction. It uses the same blocks and combo_miss multiple check as the daily
 * variant and also stores the configured text in context.message. A persistent "hint_tip" counter
 * then spaces out shows by period until the action sets isDone. After that, only looped configs
 * keep passing.
 */
using SimpleJSON;

public class ShowHintTipTriggerContext : TriggerBaseContext
{
    public int useHintCount;
    public int comboMiss;
    public bool isDone;
    public string message;

    public ShowHintTipTriggerContext() {}
}

public class ShowHintTipTriggerCondition : TriggerBaseCondition
{
    public ShowHintTipTriggerCondition()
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

        bool result = false;

        JSONNode trigger = MonoSingleton<ConfigController>.Instance.GetTrigger("hint_tip_guide");
        int comboMiss = trigger["combo_miss"].AsInt;
        int period = trigger["period"].AsInt;
        bool looped = trigger["looped"].AsBool;
        context.message = trigger["text"].Value;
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
        // The counter defaults to period, so the first qualifying check shows. Example with period
        // 3: the first check shows and stores 1, the next two store 2 and 3 without showing, and
        // the fourth shows again.
        int showCounter = CPlayerPrefs.GetInt("hint_tip", period);
        if(!context.isDone)
        {
            if(showCounter >= period)
            {
                showCounter = 1;
                result = true;
            }
            else
            {
                ++showCounter;
                result = false;
            }
            CPlayerPrefs.SetInt("hint_tip", showCounter);
        }
        else if(looped)
        {
            result = true;
        }

        return result;
    }
}
