/*
 * Grants the mystery gift at most once per configured tag, and only to devices whose UUID is in
 * the config's uuids list. It returns false while any dialog shows, when the config is missing or
 * disabled, or when the tag is already set. Any exception during the check also yields false.
 */
using SimpleJSON;
using System;

public class ShowMysteryGiftTriggerCondition : TriggerBaseCondition
{
    public ShowMysteryGiftTriggerCondition()
    {

    }

    public override bool Detect(TriggerBaseContext ctx)
    {
        bool result = false;
        try
        {
            if(MonoSingleton<DialogController>.Instance.IsDialogShowing())
            {
                return false;
            }
            JSONNode trigger = MonoSingleton<ConfigController>.Instance.GetTrigger("mystery_gift");
            if(trigger == null)
                return false;
            bool enable = trigger["enable"].AsBool;
            if(enable)
            {
                string tag = trigger["tag"].Value;
                if(CPlayerPrefs.GetBool(tag))
                {
                    return false;
                }
                if(trigger["uuids"] != null)
                {
                    foreach(JSONNode uuid in trigger["uuids"].AsArray)
                    {
                        if(PlatformUtils.IsEqualToUUid(uuid.Value))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                if(result)
                {
                    // The tag is set here, before the action opens the dialog. A later Detect
                    // returns false even if the dialog is never completed.
                    CPlayerPrefs.SetBool(tag, true);
                }
            }
        }
        catch(Exception)
        {
            result = false;
        }

        return result;
    }
}
