/*
 * Returns whether the "time_limited_swipe_word_guide" trigger config exists and has enable set to
 * true; a missing config yields false.
 */
using SimpleJSON;

public class TimeLimitedSwipeToFormAWordTriggerContidion : TriggerBaseCondition
{
	public TimeLimitedSwipeToFormAWordTriggerContidion()
	{

	}

	public override bool Detect(TriggerBaseContext ctx)
	{
		JSONNode trigger = MonoSingleton<ConfigController>.Instance.GetTrigger("time_limited_swipe_word_guide");
		if(trigger == null)
		{
			return false;
		}

		bool enabled = trigger["enable"].AsBool;

		return enabled;
	}
}
