/// <summary>
/// Enables the daily challenge swipe-word guide trigger only when its config exists and its enable
/// flag is true; a missing config returns false.
/// </summary>
public class DailyChallengeSwipeToFormAWordTriggerContidion : TriggerBaseCondition
{
    public override bool Detect(TriggerBaseContext ctx)
    {
        SimpleJSON.JSONNode config = MonoSingleton<ConfigController>.Instance.GetTrigger("daily_challenge_swipe_word_guide");
        if(config == null)
        {
            return false;
        }
        bool enable = config["enable"].AsBool;
        return enable;
    }
}
