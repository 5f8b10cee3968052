/*
 * Opens the mystery gift dialog over the current one, using the title, message, diamond count and
 * tag from the "mystery_gift" trigger config. The tag is passed as null when it is absent; ctx is
 * ignored.
 */
using SimpleJSON;

public class ShowMysteryGiftTriggerAction : TriggerBaseAction
{
    public ShowMysteryGiftTriggerAction()
    {

    }

    public override void Done(TriggerBaseContext ctx)
    {
        JSONNode trigger = MonoSingleton<ConfigController>.Instance.GetTrigger("mystery_gift");
        MysteryGiftDialogParam mysteryGiftParam = new MysteryGiftDialogParam(trigger["title"].Value, trigger["message"].Value, trigger["diamond"].AsInt, trigger["tag"] != null ? trigger["tag"].Value : null, true);

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.MysteryGiftDialog, DialogShow.OVER_CURRRENT, mysteryGiftParam);
    }
}
