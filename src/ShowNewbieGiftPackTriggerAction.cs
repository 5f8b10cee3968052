/*
 * Opens the mystery gift dialog over the current one with the title, message and diamond count
 * from the server "newbie_gift_pack" trigger. The tag passed is the fixed string
 * "claimNewbieGiftPack". It then sends a debug event carrying the diamond count. The server
 * trigger must exist, since it is indexed without a null check.
 */
using SimpleJSON;

public class ShowNewbieGiftPackTriggerAction : TriggerBaseAction
{
    public ShowNewbieGiftPackTriggerAction()
    {

    }

    public override void Done(TriggerBaseContext ctx)
    {
        JSONNode trigger = MonoSingleton<ConfigController>.Instance.GetServerTrigger("newbie_gift_pack");

        int diamond = trigger["diamond"].AsInt;

        MysteryGiftDialogParam mysteryGiftParam = new MysteryGiftDialogParam(trigger["title"].Value, 
                                                                            trigger["message"].Value, 
                                                                            diamond, 
                                                                            "claimNewbieGiftPack",
                                                                            true);
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.MysteryGiftDialog, DialogShow.OVER_CURRRENT, mysteryGiftParam);
        PlatformUtils.ReportDebugEvent("newbie", "gift", string.Format("{0}", diamond));
    }
}
