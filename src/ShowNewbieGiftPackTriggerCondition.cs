/*
 * Offers the newbie gift pack on exactly the configured hint click. It returns false while any
 * dialog shows, once "newbie_gift_pack" is set, when the server trigger is absent, or when enable
 * is present and false; a missing enable counts as enabled.
 */
using SimpleJSON;

public class ShowNewbieGiftPackTriggerContext : TriggerBaseContext
{
    public int hintClick;

    public ShowNewbieGiftPackTriggerContext() {}
}

public class ShowNewbieGiftPackTriggerCondition : TriggerBaseCondition
{
    public ShowNewbieGiftPackTriggerCondition()
    {

    }

    public override bool Detect(TriggerBaseContext ctx)
    {
        ShowNewbieGiftPackTriggerContext context = ctx as ShowNewbieGiftPackTriggerContext;

        if(MonoSingleton<DialogController>.Instance.IsDialogShowing())
        {
            return false;
        }

        bool receive = CPlayerPrefs.GetBool("newbie_gift_pack");

        if(receive)
        {
            return false;
        }

        JSONNode trigger = MonoSingleton<ConfigController>.Instance.GetServerTrigger("newbie_gift_pack");

        if(trigger == null)
        {
            return false;
        }
        if(trigger["enable"] != null && !trigger["enable"].AsBool)
        {
            return false;
        }
        int hintClick = trigger["hint_click"].AsInt;

        // Example: with hint_click 3, only the third click can pass. The result then depends on
        // "can_get_newbie_gift_pack", which defaults to true and is written back unchanged here.
        if(context.hintClick != hintClick)
        {
            receive = false;
        }
        else if(context.hintClick == hintClick)
        {
            receive = CPlayerPrefs.GetBool("can_get_newbie_gift_pack", true);
            CPlayerPrefs.SetBool("can_get_newbie_gift_pack", receive);
        }
        return receive;
    }
}
