/// <summary>
/// String constants that tie in-game milestones, such as finishing a level tier, watching a double
/// or hint ad, or starting from home, to fixed event names with the fb_mobile_ prefix.
/// </summary>
public class AppEventConstants
{
    public const string EVENT_LOW_LEVEL_FINISH = "fb_mobile_tutorial_completion";
    public const string EVENT_MID_LEVEL_FINISH = "fb_mobile_achievement_unlocked";
    public const string EVENT_HIGH_LEVEL_FINISH = "fb_mobile_content_view";
    public const string EVENT_LTV = "fb_mobile_add_payment_info";
    public const string EVENT_LEVEL_FINISH = "fb_mobile_level_achieved";
    public const string EVENT_DOUBLE_AD = "fb_mobile_search";
    public const string EVENT_HINT_AD = "fb_mobile_spent_credits";
    public const string EVENT_HOME_START = "fb_mobile_rate";
}
