/// <summary>
/// Defines the string keys used to name game events, grouped loosely by area: game flow and letter
/// operations, hints, extra words, rewarded-video placements, payments, dialogs, offers, and
/// per-mode round, tooth, snake and hidden-char keys. The class holds only public const strings, so
/// it has no state and no call order. Each value is inlined at compile time into the code that
/// references it, so a changed value takes effect only where that code is rebuilt. All values are
/// distinct, and they must stay distinct for the keys to be told apart.
/// </summary>
public class EventName
{
    /// <summary>
    /// In most places the values are camelCase forms of the constant names, but not everywhere, so
    /// compare against the constant rather than a retyped literal.
    /// </summary>
    public const string GAME_IS_READY = "gameIsReady";
    public const string GAME_WILL_FINISH = "gameWillFinish";
    /// <summary>
    /// The value is the exact text "gameDisFinish", which is not a camelCase form of
    /// GAME_DID_FINISH, so any hand-written match must use this spelling.
    /// </summary>
    public const string GAME_DID_FINISH = "gameDisFinish";
    public const string GAME_TRY_WRONG_ANSWER = "gameTryWrongAnswer";

    public const string CHECK_ANSWER_FAILED = "checkAnswerFailed";
    public const string OPERATION_BEGAN = "operationBegan"; // { dragLayer: char }, op 开始
    public const string OPERATION_ENDED = "operationEnded"; // { result: boolean, selectedWord: char[] }, op 结束
    public const string OPERATION_CANCELED = "operationCanceled"; // 取消一个op
    public const string RECOGNIZE_STATE_CHANGED = "recognizeStateChanged";
    public const string REQUEST_CANCEL_OPERATION = "requestCancelOperation";
    public const string REQUEST_END_OPERATION = "requestEndOperation"; // 请求结束op
    public const string REQUEST_SHUFFLE = "requestShuffle";
    public const string MOVE_COMPLETED = "moveCompleted";
    public const string ANSWER_MATCHED = "answerMatched";

    public const string SHOW_HINT = "showHint";
    public const string HINT_SUCCEED = "hintSucceed";
    //通知WordPreview改变
    public const string CHANGE_WORDPREVIEW_INDEXES = "changeWorePreviewIndexes";
    //通知UI上的Char改变状态
    public const string CHANGE_LETTER_STATE = "changeLetterState";
    //清除UI上Char的选择状态
    public const string CLEAR_LETTER_SELECTION_STATE = "clearLetterSelectionState";

    public const string ADD_EXTRA_WORD_BONUS = "addExtraWordBonus";
    public const string FIND_EXTRA_WORD = "findExtraWord";

    public const string ANSWER_ANIM_COMPLETED = "answerAnimCompleted";
    public const string ADD_SCORE = "addScore";
    //消耗 5 个 gem 使用提示，显示视频提示后使用提示不消耗
    public const string USE_HINT_FOR_FREE = "useHintForFree";
    public const string COMBO_CHANGED = "comboChanged";

    public const string HINT_LIGHT_SET = "hintLightSet";
    public const string HINT_LIGHT_RESET = "hintLightReset";

    public const string HIDE_FREE_HINT = "hideFreeHint";
    public const string ADJUST_COUNTER_ON_WATCHING = "adjustCounterOnWatching";
    public const string CLEAR_DIALOG_CLOSED = "clearDialogClosed";

    //video ads
    public const string VIDEO_LOADED = "videoLoaded";
    /// <summary>
    /// Every rewarded-video placement from here down to NEW_MODE_REWARD has the same four keys,
    /// LOADED, REWARDED, CLOSED and CLICKED, and carries the placement prefix into each value. A
    /// new placement should follow the same four-key pattern so that each stage has its own key.
    /// </summary>
    public const string VIDEO_REWARDED = "videoRewarded";
    public const string VIDEO_CLOSED = "videoClosed";
    public const string VIDEO_CLICKED = "videoClicked";

    public const string BONUS_VIDEO_LOADED = "bonusVideoLoaded";
    public const string BONUS_VIDEO_REWARDED = "bonusVideoRewarded";
    public const string BONUS_VIDEO_CLOSED = "bonusVideoClosed";
    public const string BONUS_VIDEO_CLICKED = "bonusVideoClicked";

    public const string LEVEL_VIDEO_LOADED = "levelVideoLoaded";
    public const string LEVEL_VIDEO_REWARDED = "levelVideoRewarded";
    public const string LEVEL_VIDEO_CLOSED = "levelVideoClosed";
    public const string LEVEL_VIDEO_CLICKED = "levelVideoClicked";

    public const string TIME_REWARD_VIDEO_LOADED = "timeRewardVideoLoaded";
    public const string TIME_REWARD_VIDEO_REWARDED = "timeRewardVideoRewarded";
    public const string TIME_REWARD_VIDEO_CLOSED = "timeRewardVideoClosed";
    public const string TIME_REWARD_VIDEO_CLICKED = "timeRewardVideoClicked";

    public const string REVIVE_VIDEO_LOADED = "reviveVideoLoaded";
    public const string REVIVE_VIDEO_REWARDED = "reviveVideoRewarded";
    public const string REVIVE_VIDEO_CLOSED = "reviveVideoClosed";
    public const string REVIVE_VIDEO_CLICKED = "reviveVideoClicked";

    public const string LUCKY_VIDEO_LOADED = "luckyVideoLoaded";
    public const string LUCKY_VIDEO_REWARDED = "luckyVideoRewarded";
    public const string LUCKY_VIDEO_CLOSED = "luckyVideoClosed";
    public const string LUCKY_VIDEO_CLICKED = "luckyVideoClicked";

    public const string LUCKY_NOTIFY_VIDEO_LOADED = "luckyNotifyVideoLoaded";
    public const string LUCKY_NOTIFY_VIDEO_REWARDED = "luckyNotifyVideoRewarded";
    public const string LUCKY_NOTIFY_VIDEO_CLOSED = "luckyNotifyVideoClosed";
    public const string LUCKY_NOTIFY_VIDEO_CLICKED = "luckyNotifyVideoClicked";

    public const string SUPPLY_VIDEO_LOADED = "supplyVideoLoaded";
    public const string SUPPLY_VIDEO_REWARDED = "supplyVideoRewarded";
    public const string SUPPLY_VIDEO_CLOSED = "supplyVideoClosed";
    public const string SUPPLY_VIDEO_CLICKED = "supplyVideoClicked";

    public const string LOGIN_VIDEO_LOADED = "loginVideoLoaded";
    public const string LOGIN_VIDEO_REWARDED = "loginVideoRewarded";
    public const string LOGIN_VIDEO_CLOSED = "loginVideoClosed";
    public const string LOGIN_VIDEO_CLICKED = "loginVideoClicked";

    //----------new_mode_video----------
    public const string NEW_MODE_REVIVE_VIDEO_LOADED = "newModeReviveVideoLoaded";
    /// <summary>
    /// The new-mode placements use the same four-stage pattern, with a "newMode" prefix on each
    /// value.
    /// </summary>
    public const string NEW_MODE_REVIVE_VIDEO_REWARDED = "newModeReviveVideoRewarded";
    public const string NEW_MODE_REVIVE_VIDEO_CLOSED = "newModeReviveVideoClosed";
    public const string NEW_MODE_REVIVE_VIDEO_CLICKED = "newModeReviveVideoClicked";

    public const string NEW_MODE_REWARD_VIDEO_LOADED = "newModeRewardVideoLoaded";
    public const string NEW_MODE_REWARD_VIDEO_REWARDED = "newModeRewardVideoRewarded";
    public const string NEW_MODE_REWARD_VIDEO_CLOSED = "newModeRewardVideoClosed";
    public const string NEW_MODE_REWARD_VIDEO_CLICKED = "newModeRewardVideoClicked";
    //----------new_mode_video----------

    // payments
    public const string PAYMENT_SUCCESSED = "paymentSuccessed"; // { productID: string }
    public const string PAYMENT_FAILED = "paymentFailed"; // { productID: string }
	// { type: "currency", count: "10", anchor: position object, isReverse }
	// { type: "heart", count: 1, anchor: position object, isReverse }
	public const string ANIMATE_CURRENCY = "animateCurrency";
	/// <summary>
	/// Unlike its neighbours, this value is snake_case, so any listener matching on the raw string
	/// needs the underscores.
	/// </summary>
	public const string BANNER_ADS_STATUS_CHANGED = "banner_ads_status_changed";

    //各个模式内控制播放各自的提示动画的通知
    public const string HINT_PLAY_ONE = "playHintAnim";
    /// <summary>
    /// HINT_PLAY_ONE and HINT_PLAY_ALL have values that do not echo their names ("playHintAnim" and
    /// "showAnswer"), so searching for the key text will not find the constant name.
    /// </summary>
    public const string HINT_PLAY_ALL = "showAnswer";
	public const string SHOW_SALE_LABEL = "showSaleLabel";
	public const string HIDE_SALE_LABEL = "hideSaleLabel";

	public const string DIALOG_OPENED = "dialogOpened";
    /// <summary>
    /// DIALOG_CLEARED and DIALOGS_CLEARED differ only by a plural s, in both the name and the
    /// value, so the two are easy to mix up.
    /// </summary>
    public const string DIALOG_CLEARED = "dialogCleared";
    public const string DIALOGS_CLEARED = "dialogsCleared";
    public const string TIME_LIMITED_START="timeLimitedStart";
    public const string TIME_LIMITED_RESET_TIMER = "timeLimitedResetTimer";
    public const string CARD_BUYED = "cardBuyed";
    public const string CARD_EXPIRED = "cardExpired";
    public const string CLAIM_NEWBIE_GIFT_PACK = "claimNewbieGiftPack";
    public const string CLAIM_DAILY_BONUS = "claimDailyBonus";
    public const string CLAIM_LEVEL_BONUS = "claimLevelBonus";
    public const string GIFT_CODE_COMPLETED = "giftCodeCompleted";
    //-----event for add diamonds-----
    public const string ADD_DIAMONDS_ACTION = "addDiamondsAction";
    //-----event for add diamonds-----
    public const string MISC_ITEM_CLICKED = "miscItemClicked";
    public const string MISC_ITEM_DISAPPEAR = "miscItemDisappear";

    public const string ROUND_TIMING = "roundTiming";
    public const string ROUND_WILL_FINISH = "roundWillFinish";
    public const string ROUND_FINISHED = "roundFinished";
    public const string ROUND_WORD = "roundWord";

    public const string TOOTH_CAN_MOVE = "toothCanMove";
    public const string TOOTH_INTERACTABLE = "toothInteractable";
    public const string SHOW_HIDDEN_CHAR = "showHiddenChar";

    public const string SNAKE_COLLISION = "snakeCollision";
    public const string FOOD_COLLISION = "foodCollision";
    public const string SNAKE_COLLISION_COMPLETED = "snakeCollisionCompleted";

    public const string FIND_HIDDEN_CHAR_REWARD = "findHiddenCharReward";

    /////Lenovo log
    public const string LENOVO_PIECE_RESULT = "lenovopieceres";
    /// <summary>
    /// The two Lenovo keys use all-lowercase values with no separators, unlike the camelCase keys
    /// above.
    /// </summary>
    public const string LENOVO_POINT_DOWN = "lenovopointdown";
}
