/// <summary>
/// Central table of string keys named for saved game state, plus two builders for keys that vary by
/// guide type or by chapter and level. Changing any value makes data saved under the old string
/// unreachable under the new one, so values should stay as they are once shipped.
/// </summary>
public static class PrefKeys
{
    public const string REPORT_FIELDS = "report_fields";
    public const string LEVEL_STRATEGY = "level_strategy";

    public const string CHAPTER_PROGRESS = "chapterProgress";
    public const string LEVEL_PROGRESS = "levelProgress";

    public const string LEVEL_PROGRESS_RECORD = "level_progress_record";
    public const string DAILY_CHALLENGE_PROGRESS_RECORD = "daily_challenge_progress_record";

    public const string CARD_RECORDS = "card_records";
    public const string MAIN_HANGMAN_RECORDS = "main_hangman_records";
    public const string SPECIAL_OFFER_RECORDS = "special_offer_records";
    public const string DAILY_BONUS = "daily_bonus";
    public const string LEVEL_BONUS = "level_bonus";

    public const string CURRENCY_AMOUNT = "currency_amount";

    public const string FEEDBACK_INPUT_NAME = "feedback_input_name";

    /// <summary>
    /// Constant names and string values need not match, as here, so search by value when tracing
    /// stored data.
    /// </summary>
    public const string ADJUST_LEVELS = "new_adjust_levels";

    public const string HINT_TIP_DISABLED = "hint_tip_disabled";
    public const string HINT_TIP = "hint_tip";
    public const string HINT_CLICKS = "hint_clicks";

    public const string NEWBIE_GIFT_PACK = "newbie_gift_pack";
    public const string CAN_GET_NEWBIE_GIFT_PACK = "can_get_newbie_gift_pack";

    public const string BEST_SCORE = "best_score";
    public const string BEST_COST_TIME = "best_cost_time";
    public const string BEST_CORRECT_WORDS = "best_correct_words";
    public const string LAST_LOGIN_REWARD = "last_login_reward";

    //preference for swipe to form a word
    public const string DC_SWIPE_TO_FORM_A_WORD = "dc_swipe_word";
    //preference for swipe to form a word
    public const string TL_SWIPE_TO_FORM_A_WORD = "tl_swipe_word";

    public const string DONE_LUCKY_SPIN_GUIDE = "done_lucky_spin_guide";
    public const string DONE_SHUFFLE_BUTTON_GUIDE = "done_shuffle_guide";
    public const string DONE_HINT_BUTTON_GUIDE = "done_hint_guide";
    public const string HINT_FREE_GUIDE = "hint_free_guide";
    public const string HINT_FREE_CHANCE = "hint_free_chance";

    public const string DONE_MOLE_GUIDE = "done_mole_guide";
    public const string DONE_NAIL_GUIDE = "done_nail_guide";
    public const string DONE_PIC2WORD_GUIDE = "done_pic2word_guide";
    public const string DONE_LENOVO_GUIDE = "done_lenovo_guide";

    public const string IS_MOLE_SHOW_CONTINUE = "is_mole_show_continue";
    public const string IS_NAIL_SHOW_CONTINUE = "is_nail_show_continue";
    public const string IS_TOOTH_SHOW_CONTINUE = "is_tooth_show_continue";
    public const string IS_SNAKE_SHOW_CONTINUE = "is_snake_show_continue";
    public const string IS_EMOJI_SHOW_CONTINUE = "is_emoji_show_continue";

    /// <summary>
    /// key for current snake level of player
    /// </summary>
    public const string SNAKE_USER_LEVEL = "snake_user_lvl";

    public static string GetGuideKey(Guide.GuideType type)
    {
        // string.Format writes the enum member's name, so renaming a GuideType member changes its
        // key; a member named Hint would give "is_guide_Hint_done".
        return string.Format("is_guide_{0}_done", type);
    }

    public static string GetPanWordKey(int chapter, int level)
    {
        // Chapter 2, level 5 gives "pan_word_indexes_2_5", one distinct key per chapter and level
        // pair.
        return string.Format("pan_word_indexes_{0}_{1}", chapter, level);
    }

    /// <summary>
    /// For displaying the keyword when the game starts first.
    /// </summary>
    public const string FIRST_LAUNCHER_KEYWORD = "SP_FIRST_LAUNCHER_KEYWORD";

    /// <summary>
    /// This key and the two around it use upper-case values, unlike most keys; the exact casing is
    /// part of the key.
    /// </summary>
    public const string SHOWN_TRY_MODE_DIALOG_LEVEL = "TRIED_MODE_LEVEL";

    public const string PREF_KEY_SHOWN_NOTIFICATIN_GUIDE = "SHOWN_NOTIFICATIN_GUIDE";

    public const string LAST_SUBSCRIPTION_REWARD_DIAMONDS_TIME = "last_reward_diamonds_time";

    public const string WATCH_VIDEO_AD_COUNT = "watch_video_ad_count";
    public const string WATCH_VIDEO_AD_TOTAL_COUNT = "watch_video_ad_total_count";

    public const string LAST_MAIN_PAGE_SHOW_VIP_GUIDE_TIME = "last_mp_show_vip_guide_time";

    public const string CLEAR_PROGRESS_V = "clear_progress_v1";
}
