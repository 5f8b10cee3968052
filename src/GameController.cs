/*
 * Drives the in-level screen shared by the game modes. Initialize subscribes to app-wide events
 * and Deinitialize removes the same handlers; the handlers update the HUD, hints, rewards and
 * dialogs. Load runs WillLoad, which resets per-level state and raises the mask panel, then Setup,
 * which gets level data from the subclass's GetLevelInfo and retries on a timer while it is null.
 * The mask stays up until "gameIsReady" arrives, and again from "gameWillFinish" until
 * "gameDisFinish". Hint, free-hint and lucky-spin buttons spend or credit the currency balance,
 * and the coin display follows it through OnBalanceChanged, which is subscribed in Start and
 * released in Deinitialize.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// Subclasses supply the level data type, the level data itself and the feedback dialog; the rest
/// of the game flow here is shared and exposed through virtual hooks they can override.
/// </summary>
public abstract class GameController<T, E> : BaseController
    where T : LevelInfo<E>
    where E : AnswerInfo
{
    /// <summary>
    /// Prefab and anchors for the two bonus animations: copies are parented to effectLayer,
    /// AnimateBonus moves from bonusBeginPoint to bonusEndPoint, and FlyExtraWordBonus moves toward
    /// extraWordFlyTarget.
    /// </summary>
    public ExtraWordBonus extraWordPrefab;
    public RectTransform bonusBeginPoint;
    public RectTransform bonusEndPoint;
    public RectTransform extraWordFlyTarget;
    public RectTransform effectLayer;

    /// <summary>
    /// Blocks input while loading and while a finished level is completing; shown in WillLoad and
    /// OnGameWillFinish, hidden in OnAllReady and OnGameDidFinish.
    /// </summary>
    public GameObject maskPanel;
    /// <summary>
    /// Shown only when unreceived extra words reach the level controller's threshold; see
    /// AdjustExtraBonusStar.
    /// </summary>
    public GameObject extraStar;

    public GameObject saleLabel;

    public GameObject vipButton;
    public LevelHudGroup levelHud;
    public CoinGroup coinGroup;

    /// <summary>
    /// Holds the "Edited by" credit and is hidden when the level has no editor name.
    /// </summary>
    public Text editText;


    protected abstract void ShowPreferDialog();

    protected abstract T GetLevelInfo();

    /// <summary>
    /// Null until SetUpInit gets a non-null value from GetLevelInfo.
    /// </summary>
    protected T gameLevelInfo;

    /// <summary>
    /// Guards OnGameWillFinish against running twice; cleared by OnGameDidFinish and Deinitialize.
    /// </summary>
    protected bool isGameCompleting;
    protected bool gameCompleted;
    /// <summary>
    /// Returned by CanPopQuitDialog; true after WillLoad, false once the level starts finishing.
    /// </summary>
    protected bool canPopQuitDialog;
    /// <summary>
    /// Set from the "gameWillFinish" payload; prevmiss keeps the value it replaced.
    /// </summary>
    protected int miss;
    protected int prevmiss;

    /// <summary>
    /// Price of one paid hint, refreshed by UpdateHintLabel; totalCostDiamonds sums the costs
    /// reported by "hintSucceed" and is reset per level in WillLoad.
    /// </summary>
    protected int hintCostDiamonds;
    protected int totalCostDiamonds;

    public GameObject hintCostObject;
    public Text hintCostLabel;
    public FreeHintButton freeHintButton;
    public GameObject freeHintDisabledButton;
    public LuckySpinButton luckySpinButton;

    /// <summary>
    /// The second value of "gameTryWrongAnswer" must equal this for the lucky spin button to
    /// appear; it starts in 6..10 and moves up in blocks of ten.
    /// </summary>
    private int luckySpinNextShowIndex;

    /// <summary>
    /// Built in Initialize and disposed in Deinitialize; CheckNewbieGiftPack feeds it a context
    /// holding the hint click count.
    /// </summary>
    protected TriggerObject<ShowNewbieGiftPackTriggerContext> newbieGiftPackTrigger;

#region LIFE_CYCLE

    /// <summary>
    /// Each listener added here has a matching removal with the same event type, name and handler
    /// in Deinitialize; keep the two lists in step when adding or renaming events.
    /// </summary>
    protected override void Initialize ()
    {
        base.Initialize();
        Reg.EventDispatcher.AddEventListener<AppEvent>("gameIsReady", OnAllReady);
        Reg.EventDispatcher.AddEventListener<AppEvent<int>> ("gameWillFinish", OnGameWillFinish);
        Reg.EventDispatcher.AddEventListener<AppEvent>("gameDisFinish", OnGameDidFinish);
        Reg.EventDispatcher.AddEventListener<AppEvent<int, int>>("gameTryWrongAnswer", OnTryWrongAnswer);
        Reg.EventDispatcher.AddEventListener<AppEvent>("useHintForFree", OnUseHintForFree);
        //for reward currency and animation control
        Reg.EventDispatcher.AddEventListener<AppEvent<float>> ("animateCurrency", OnAnimateCurrency);

        Reg.EventDispatcher.AddEventListener<AppEvent>("clearDialogClosed", OnClearDialogClosed);
        Reg.EventDispatcher.AddEventListener<AppEvent<GameObject>>("findExtraWord", OnFindExtraWord);
        Reg.EventDispatcher.AddEventListener<AppEvent<int, RectTransform>>("addExtraWordBonus", OnAddExtraWordBonus);

        Reg.EventDispatcher.AddEventListener<AppEvent>("hideFreeHint", OnHideFreeHint);
        Reg.EventDispatcher.AddEventListener<AppEvent<int>>("adjustCounterOnWatching", OnAdjustCounterOnWatching);
        Reg.EventDispatcher.AddEventListener<AppEvent>("videoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("videoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("videoClosed", OnVideoClosed);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("luckyVideoRewarded", OnLuckySpinVideoRewarded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("luckyVideoClosed", OnLuckySpinVideoClosed);
        // Both lucky-spin notification events reuse the lucky-spin handlers, so rewards from
        // either path go through OnLuckySpinVideoRewarded.
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("luckyNotifyVideoRewarded", OnLuckySpinVideoRewarded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("luckyNotifyVideoClosed", OnLuckySpinVideoClosed);

        Reg.EventDispatcher.AddEventListener<AppEvent>("showSaleLabel", ShowSaleLabel);
        Reg.EventDispatcher.AddEventListener<AppEvent>("hideSaleLabel", HideSaleLabel);


        Reg.EventDispatcher.AddEventListener<AppEvent<string, int>>("addDiamondsAction", OnAddDiamondsAction);

        Reg.EventDispatcher.AddEventListener<AppEvent<int, WordAnswer>>("hintSucceed", OnHintSucceed);
        Reg.EventDispatcher.AddEventListener<AppListEvent<WordAnswer>>("answerMatched", OnAnswerMatched);

        newbieGiftPackTrigger = new TriggerObject<ShowNewbieGiftPackTriggerContext>();
        newbieGiftPackTrigger.AddConditions(new ShowNewbieGiftPackTriggerCondition());
        newbieGiftPackTrigger.AddActions(new ShowNewbieGiftPackTriggerAction());

        // Clears the try-mode flag on entering the level.
        Reg.isInTryMode = false;
        MonoSingleton<LevelController>.Instance.TryUpdateLevels();
    }

    protected override void Deinitialize ()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("gameIsReady", OnAllReady);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int>> ("gameWillFinish", OnGameWillFinish);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("gameDisFinish", OnGameDidFinish);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int, int>>("gameTryWrongAnswer", OnTryWrongAnswer);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("useHintForFree", OnUseHintForFree);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<float>> ("animateCurrency", OnAnimateCurrency);

        Reg.EventDispatcher.RemoveEventListener<AppEvent>("clearDialogClosed", OnClearDialogClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<GameObject>>("findExtraWord", OnFindExtraWord);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int, RectTransform>>("addExtraWordBonus", OnAddExtraWordBonus);

        Reg.EventDispatcher.RemoveEventListener<AppEvent>("hideFreeHint", OnHideFreeHint);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<int>>("adjustCounterOnWatching", OnAdjustCounterOnWatching);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("videoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("videoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("videoClosed", OnVideoClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("luckyVideoRewarded", OnLuckySpinVideoRewarded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("luckyVideoClosed", OnLuckySpinVideoClosed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("luckyNotifyVideoRewarded", OnLuckySpinVideoRewarded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("luckyNotifyVideoClosed", OnLuckySpinVideoClosed);

        Reg.EventDispatcher.RemoveEventListener<AppEvent>("showSaleLabel", ShowSaleLabel);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("hideSaleLabel", HideSaleLabel);

        Reg.EventDispatcher.RemoveEventListener<AppEvent<string, int>>("addDiamondsAction", OnAddDiamondsAction);

        Reg.EventDispatcher.RemoveEventListener<AppEvent<int, WordAnswer>>("hintSucceed", OnHintSucceed);
        Reg.EventDispatcher.RemoveEventListener<AppListEvent<WordAnswer>>("answerMatched", OnAnswerMatched);

        newbieGiftPackTrigger.Dispose();

        MonoUtil.instance.Deinitialize();
        base.Deinitialize();
        // Cleared here as well as in OnGameDidFinish, for a level left while it is still
        // completing.
        isGameCompleting = false;

        // Undoes the subscription made in Start.
        CurrencyController.OnBalanceChanged -= OnCurrencyChanged;
    }

    protected override void Start ()
    {
        // Hidden before base.Start so the button stays stopped until OnTryWrongAnswer shows it.
        HideLuckySpinButton();//hide it as default
        base.Start();

        miss = 0;
        // The display is seeded with the current balance before subscribing; later updates come
        // from OnCurrencyChanged.
        coinGroup.Init(CurrencyController.GetBalance());
        CurrencyController.OnBalanceChanged += OnCurrencyChanged;

        OnStart();
    }

    protected virtual void OnStart() { }

    /// <summary>
    /// Order matters: WillLoad resets state and shows the mask before DidLoad runs Setup, and only
    /// then is the level controller asked to update levels.
    /// </summary>
    public virtual void Load()
    {
        WillLoad();
        DidLoad();
        MonoSingleton<LevelController>.Instance.TryUpdateLevels();
    }

    protected override void WillLoad()
    {
        gameCompleted = false;
        totalCostDiamonds = 0;

        // Lucky spin report counters restart per level; ShowLuckySpinButton increments
        // SpinShowCount.
        ReportHelper.SpinShowCount = 0;
        ReportHelper.SpinClaimedCount = 0;

        canPopQuitDialog = true;
        maskPanel.SetActive(true);
        Compliment.instance.Hide();

        if (null != extraStar)
        {
            extraStar.SetActive(false);
        }

        // The label shows only when the sale checks pass and a sale context exists and is active;
        // otherwise it is hidden so a label from an earlier level does not linger.
        if (MonoSingleton<SaleController>.Instance.CheckSaleConditions(!UserStrategy.IsFirstLaunch())
            && MonoSingleton<SaleController>.Instance.SaleContext != null
            && MonoSingleton<SaleController>.Instance.SaleContext.IsActive())
        {
            ShowSaleLabel();
        }
        else
        {
            HideSaleLabel();
        }
    }

    protected override void DidLoad()
    {
        Setup();
    }

    protected void ShowSaleLabel(AppEvent evt = null)
    {
        // Checking activeSelf first means the "show" report is sent once per transition, not on
        // every "showSaleLabel" event or reload.
        if (!saleLabel.activeSelf)
        {
            saleLabel.SetActive(true);
            PlatformUtils.ReportEvent("sale_tag", "show", string.Empty);
        }
    }

    protected void HideSaleLabel(AppEvent evt = null)
    {
        if (saleLabel.activeSelf)
        {
            saleLabel.SetActive(false);
        }
    }

    protected virtual void Setup()
    {
        SetUpInit(0);
    }

    /// <summary>
    /// Retries while GetLevelInfo returns null. Calls with i from 0 to 4 schedule another attempt
    /// one second later with i+1, and the call with i = 5 gives up, so there are six attempts over
    /// about five seconds. Once data is present it fills the HUD, hint price and editor credit,
    /// refreshes the star and picks the first lucky spin target.
    /// </summary>
    private void SetUpInit(int i)
        {
        gameLevelInfo = GetLevelInfo ();
        if (gameLevelInfo == null)
        {
            if (i<5){
                Timer.Schedule(1.0f, () => {
                    i++;
                    SetUpInit(i);
                }, this);
            }
            // Returning here leaves the HUD and labels untouched; the scheduled retry does the
            // setup later.
            return;
        }

        if (null != levelHud && gameLevelInfo!=null)
        {
            AndroidAdBridge.Instance.logMsg("gameLevelInfo!=null");
            levelHud.SetInfo<E> (gameLevelInfo);
        }

        UpdateHintLabel();

        if (null != editText)
        {
            if (string.IsNullOrEmpty(gameLevelInfo.editedBy))
            {
                editText.text = string.Empty;
                editText.gameObject.SetActive(false);
            }
            else
            {
                editText.text = string.Format("Edited by {0}", gameLevelInfo.editedBy);
                editText.gameObject.SetActive(true);
            }
        }

        AdjustExtraBonusStar();

        // Unity's integer Random.Range excludes the maximum, so the first target is 6 to 10.
        luckySpinNextShowIndex = Random.Range(6, 11);
    }

    protected virtual void UpdateHintLabel()
    {
        SimpleJSON.JSONNode hintTrigger = MonoSingleton<ConfigController>.Instance.GetServerTrigger("hint");
        // Falls back to 60 diamonds when the server has no "hint" trigger.
        hintCostDiamonds = hintTrigger != null ? hintTrigger["cost_diamonds"].AsInt : 60;
        hintCostLabel.text = hintCostDiamonds.ToString();
    }

    protected virtual void OnAllReady(AppEvent evt)
    {
        maskPanel.SetActive(false);
    }

    /// <summary>
    /// Only the first "gameWillFinish" is handled until "gameDisFinish" clears isGameCompleting. It
    /// records misses, blocks the quit dialog, raises the mask and runs the two completion hooks in
    /// order.
    /// </summary>
    private void OnGameWillFinish(AppEvent<int> evt)
    {
        if (isGameCompleting)
        {
            return;
        }

        gameCompleted = true;
        prevmiss = miss;
        miss = evt.data;

        canPopQuitDialog = false;
        isGameCompleting = true;
        maskPanel.SetActive(true);

        OnGameCompletionBefore();

        OnGameCompletionAfter();
    }

    protected virtual void OnGameCompletionBefore()
    {
    }

    protected virtual void OnGameCompletionAfter()
    {
    }

    protected virtual void OnGameDidFinish(AppEvent evt)
    {
        isGameCompleting = false;
        maskPanel.SetActive(false);
    }

    protected virtual void OnTryWrongAnswer(AppEvent<int, int> evt)
    {
        int wrongAnswerCount = evt.first;
        int currentWordLength = evt.second;

        // Loads the lucky spin ad early, on the first wrong answer, when the balance is below 300.
        if (wrongAnswerCount == 1 && CurrencyController.GetBalance() < 300)
            AppHintRewardAd.LuckySpinAd.LoadAd();

        if (luckySpinNextShowIndex == currentWordLength)  //check lucky spin display
        {
            // Reaching the target shows the button only below 300 diamonds, and
            // ShowLuckySpinButton also needs a network connection.
            if (CurrencyController.GetBalance() < 300)
                ShowLuckySpinButton();
            // After a hit, the next target moves into the following block of ten whether or not
            // the button was shown. A target of 7 gives (6/10+1)*10+1 = 11 and a new target in
            // 11..20; a target of 15 gives 21 and a new target in 21..30.
            int startValue = ((luckySpinNextShowIndex - 1) / 10 + 1) * 10 + 1;
            int endValue = startValue + 10;
            luckySpinNextShowIndex = Random.Range(startValue, endValue);
        }
        else
        {
        }
    }

    private void OnUseHintForFree(AppEvent evt)
    {
        SoundHelper.PlaySound("Hint");
        // Sends a hint with cost 0, unlike the paid path in OnHintClicked, which sends
        // hintCostDiamonds.
        Reg.EventDispatcher.DispatchEventWith("showHint", 0);
    }

    protected virtual void OnClearDialogClosed(AppEvent evt)
    {
    }

    //extra word
    protected virtual void OnFindExtraWord(AppEvent<GameObject> evt)
    {
        AnimateBonus(evt.data);
    }

    protected virtual void OnAddExtraWordBonus(AppEvent<int, RectTransform> evt)
    {
        FlyExtraWordBonus(evt.first, evt.second);
        // The star is refreshed as the fly starts; the balance itself changes only when the fly
        // finishes.
        AdjustExtraBonusStar();
    }

    protected virtual void OnHideFreeHint(AppEvent evt)
    {
        HideFreeHintButton();
    }

    protected virtual void OnAdjustCounterOnWatching(AppEvent<int> evt)
    {
        if (null != freeHintButton)
        {
            freeHintButton.OnCountChanged(evt.data);
        }
    }

    protected virtual void OnVideoLoaded(AppEvent evt)
    {
        // Updates both free-hint counters before showing the button.
        MonoSingleton<VideoRewardUtil>.Instance.OnFreeHintLoaded();
        FreeHintsCounter.OnFreeHintLoaded();
        ShowFreeHintButton();
    }

    protected virtual void OnVideoRewarded(AppEvent<string> evt)
    {
        // Only rewards tagged "video_panel", the placement that OnFreeHintButtonClick requests,
        // open the collect dialog here.
        if (evt.data == "video_panel")
        {
            //video reward
            int diamondValue = MonoSingleton<VideoRewardUtil>.Instance.GetRewardNum();
            PlatformUtils.ReportDebugEvent("free_hint", "game", string.Format("{0}", diamondValue));

            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.FreeHintCollectDialog, DialogShow.REPLACE_CURRENT, new FreeHintCollectDialogParam(diamondValue));
            MonoSingleton<VideoRewardUtil>.Instance.OnVideoRewarded();

            UserStrategy.RecordVideoAdWatchTimes();
        }
    }

    protected virtual void OnVideoClosed(AppEvent evt) { }

    protected virtual void OnLuckySpinVideoRewarded(AppEvent<string> evt)
    {
        // The pending amount is read and zeroed at once so one reward is not credited twice;
        // OnLuckySpinVideoClosed also zeroes it on close.
        int amount = Reg.AdRewardedCount;
        Reg.AdRewardedCount = 0;

        if (amount > 0) // spin award
        {
            ReportHelper.LuckySpin("ads_bonus", string.Format("{0}", amount));
            CurrencyController.ChangeBalanceBy(amount, false);
            ReportHelper.BalanceChange("lucky_spin_ad", amount); //reward by ad click on spin notification
            PlatformUtils.ReportDebugEvent("lucky_spin", "ads_bonus", string.Format("{0}", amount));
            // The dialog gets the balance before the credit, the amount, and a third value of
            // amount/10 capped at 5: 30 diamonds gives 3, 80 gives 5.
            CollectDiamondsDialogParam param = new CollectDiamondsDialogParam(CurrencyController.GetBalance() - amount, amount, Mathf.Min(5, amount / 10));
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.CollectDiamondsDialog, DialogShow.OVER_CURRRENT, param);
        }
        else  //getting hint from lucky spin
        {
            // With no amount, the reward is a hint, dispatched half a second later through
            // "useHintForFree", which ends in a zero-cost "showHint".
            Timer.Schedule(0.5f, () => {
                Reg.EventDispatcher.DispatchEvent("useHintForFree");
            });
        }

        UserStrategy.RecordVideoAdWatchTimes();
    }

    protected virtual void OnLuckySpinVideoClosed(AppEvent evt)
    {
        Reg.AdRewardedCount = 0;
    }

    /// <summary>
    /// Sets the display instantly on balance changes; OnAnimateCurrency instead animates to the
    /// balance over the event's duration.
    /// </summary>
    private void OnCurrencyChanged(int oldValue, int newValue)
    {
        coinGroup.SetAmount(newValue);
    }

    private void OnAnimateCurrency(AppEvent<float> evt)
    {
        coinGroup.SetAmountDur(CurrencyController.GetBalance(), evt.data);
    }

#endregion

    #region ON_BUTTON_CLICK
    public void OnPauseClicked()
    {
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Pause);

        UserBehaviorUtil.TrackUserBehavior("game", "pause", true);

        FirebaseAnalyticsUtil.recordUserBehavior("Play_head_setting");
    }

    public virtual void OnCoinsClicked()
    {
        // The tracking category is "daily_puzzle" when this controller is the daily challenge one
        // and "game" otherwise; other click handlers use the same test.
        UserBehaviorUtil.TrackUserBehavior(this is Activities.DailyChallenge.DailyChallengeController ? "daily_puzzle" : "game", "shop", true);

        FirebaseAnalyticsUtil.recordUserBehavior("Play_head_coins");
    }

    public void OnSaleLabelClicked()
    {
        // A missing sale context also hides the label; the click is reported either way.
        if (MonoSingleton<SaleController>.Instance.SaleContext != null)
        {
            MonoSingleton<SaleController>.Instance.TryOpenSaleDialog();
        }
        else
        {
            HideSaleLabel();
        }

        PlatformUtils.ReportEvent("sale_tag", "click", string.Empty);

    }

    public void OnBonusClicked()
    {
        ShowExtraWordDialog();
        UserBehaviorUtil.TrackUserBehavior("game", "extra_word", true);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_extra_entry");
    }

    public void OnFeedbackClicked()
    {
        ShowPreferDialog();
        UserBehaviorUtil.TrackUserBehavior("game", "feedBack", true);
    }

    public void OnLuckySpinClicked()
    {
        // The guide flag is written only the first time.
        bool showed = CPlayerPrefs.GetBool("done_lucky_spin_guide", false);
        if (!showed)
            CPlayerPrefs.SetBool("done_lucky_spin_guide", true);

        HideLuckySpinButton();
        ShowLuckySpinPanel();

        UserBehaviorUtil.TrackUserBehavior(this is Activities.DailyChallenge.DailyChallengeController ? "daily_puzzle" : "game", "lucky_spin", true);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_luckspin_click");
    }

    /// <summary>
    /// A stored free chance is consumed first and sends a zero-cost hint. Otherwise the click count
    /// is stored, the newbie pack check runs a second later with that count, and the hint is bought
    /// if the balance covers hintCostDiamonds; if not, the shop opens. With a cost of 60 and a
    /// balance of 59, the shop dialog appears and no hint is sent.
    /// </summary>
    public void OnHintClicked()
    {
        string levelId = SceneHelper.GetCurrentActiveLevelId();

        //remove hint_free_guide when player clicks on hint
        if (CPlayerPrefs.GetBool("hint_free_guide", true)) {        
            CPlayerPrefs.SetBool("hint_free_guide", false);
            CPlayerPrefs.Save();
        }

        //has free hint
        bool hasFreeHint = CPlayerPrefs.GetBool("hint_free_chance", false);
        if (hasFreeHint) {
            CPlayerPrefs.SetBool("hint_free_chance", false);
            CPlayerPrefs.Save();

            UpdateHintLabel();
            PlatformUtils.ReportEvent("hint_button", "use", levelId);
            Reg.EventDispatcher.DispatchEvent("useHintForFree");
        }
        else {
            //update hint click count
            int hintClicks = CPlayerPrefs.GetInt("hint_clicks", 0);
            ++hintClicks;
            CPlayerPrefs.SetInt("hint_clicks", hintClicks);

            Timer.Schedule(1.0f, () => {
                // The lambda captures this click's count, not a value read from prefs later.
                CheckNewbieGiftPack(hintClicks);
            });

            int balance = CurrencyController.GetBalance();

            if (balance >= hintCostDiamonds) {
                SoundHelper.PlaySound("Hint");
                PlatformUtils.ReportEvent("hint_button", "use", levelId);
                Reg.EventDispatcher.DispatchEventWith("showHint", hintCostDiamonds);
            } else {
                PlatformUtils.ReportEvent("hint_button", "shop", levelId);
                ReportHelper.Hint("no");
                MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Shop, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, ShopDialogParam.HINT);
            }
        }

        UserBehaviorUtil.TrackUserBehavior(this is Activities.DailyChallenge.DailyChallengeController ? "daily_puzzle" : "game", "use_hint", true);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_hint");
    }

    protected void CheckNewbieGiftPack(int hintClicks)
    {
        // Once the pack is claimed, the trigger is no longer checked.
        bool isNewbieGiftPackClaimed = CPlayerPrefs.GetBool("newbie_gift_pack", false);
        if (!isNewbieGiftPackClaimed) {
            ShowNewbieGiftPackTriggerContext context = new ShowNewbieGiftPackTriggerContext();
            context.hintClick = hintClicks;

            newbieGiftPackTrigger.CheckForTrigger(context);
        }
    }

    private void ShowLuckySpinButton()
    {
        // With no network there is no button, no show count and no ad load.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        if (luckySpinButton != null) {
            ++ReportHelper.SpinShowCount;
            // The button runs for eight seconds; HideLuckySpinButton stops it early.
            luckySpinButton.StartWithDuration(8f);
            AppHintRewardAd.LuckySpinAd.LoadAd();

            FirebaseAnalyticsUtil.recordUserBehavior("Play_luckspin_show");
        }
    }

    private void HideLuckySpinButton()
    {
        if (luckySpinButton != null) {
            luckySpinButton.Stop();
        }
    }
    
    protected void ShowLuckySpinPanel()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            return;
        }

        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.LuckySpinDialog, DialogShow.OVER_CURRRENT);
    }

    public void ShowExtraWordDialog()
    {
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.ExtraWordBonus);
    }

    public void ShowFreeHintButton()
    {
        if (null != freeHintButton)
        {
            freeHintButton.SetActive(true);
            ReportHelper.NewFreeHint("show");
        }
    }

    public void HideFreeHintButton()
    {
        if (null != freeHintButton)
        {
            freeHintButton.SetActive(false);
        }
    }

    public void OnFreeHintButtonClick()
    {        
        // Either opens the free hint dialog or starts the reward video directly; the usage report
        // at the end is made in both cases.
        if (UserStrategy.isShowHintDialog())
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.FreeHintDialog, DialogShow.REPLACE_CURRENT);
        else {
            ReportHelper.NewFreeHint("click_hint_ad");
            MonoSingleton<VideoRewardUtil>.Instance.AdjustCounterOnWatching();
            FreeHintsCounter.AdjustCounterOnWatching();

            // This placement string must match the one OnVideoRewarded tests.
            MonoSingleton<VideoController>.Instance.TryLookVideo("video_panel");

            //Report Fb event
            if (UserStrategy.isHintAdLogEnable()) {
                PlatformUtils.RecordAppEvent("fb_mobile_spent_credits");
            }

            // Hides the button through the event, which lands in OnHideFreeHint in this class.
            Reg.EventDispatcher.DispatchEvent("hideFreeHint");
            FirebaseAnalyticsUtil.recordUserBehavior("Play_freehint");
            FirebaseAnalyticsUtil.recordUserBehavior("free_coin_video");
        }

        UserBehaviorUtil.TrackUserBehavior(this is Activities.DailyChallenge.DailyChallengeController ? "daily_puzzle" : "game", "free_hint", true);
    }

    protected void OnAddDiamondsAction(AppEvent<string, int> evt)
    {
        //show compliment
        if (CanAddDiamondsWithCompliment() && null != Compliment.instance) {
            Compliment.instance.ShowSuccessAnimation(evt.first, evt.second);
        }
    }

    protected virtual void OnHintSucceed(AppEvent<int, WordAnswer> evt)
    {
        // Sums the cost of each successful hint for this level; WillLoad resets the total.
        totalCostDiamonds += evt.first;
    }

    protected virtual void OnAnswerMatched(AppListEvent<WordAnswer> evt)
    {
        // A matched answer restarts the lucky spin target at 6..10.
        luckySpinNextShowIndex = Random.Range(6, 11);

        FirebaseAnalyticsUtil.recordUserBehavior("Play_ok");
    }

    #endregion

    #region EXTRA_FEATURES

    protected virtual bool CanAddDiamondsWithCompliment() {
        return true;
    }

    /// <summary>
    /// Spawns a bonus copy at trans in the effect layer, waits 0.5 s, then moves it to
    /// extraWordFlyTarget over 1 s while scaling it to one over the first 0.5 s. The diamonds are
    /// credited and reported only in OnComplete, about 1.5 s after the call.
    /// </summary>
    public void FlyExtraWordBonus(int value, RectTransform trans)
    {
        ExtraWordBonus bonus = Instantiate<ExtraWordBonus>(extraWordPrefab);
        bonus.myTransform.SetParent(effectLayer, false);
        bonus.myTransform.position = trans.position;

        Sequence seq = DOTween.Sequence();
        seq.Append(bonus.myTransform.DOMove(extraWordFlyTarget.position, 1f));
        seq.Join(bonus.myTransform.DOScale(Vector3.one, 0.5f));
        seq.SetDelay(0.5f);
        seq.OnComplete(() => {
            Destroy(bonus.gameObject);
            CurrencyController.ChangeBalanceBy(value);
            ReportHelper.BalanceChange("bonus_reward", value);
        });
    }

    /// <summary>
    /// The copy scales to 3 (0 to 0.3 s), back to 1 (to 0.6 s), then moves to bonusEndPoint while
    /// shrinking (to 1.1 s). The end point pulses to 1.1 at 1.0 s and back at 1.2 s, so the
    /// sequence ends at 1.4 s, when the copy is destroyed and the star refreshed.
    /// </summary>
    public void AnimateBonus(GameObject gameObject)
    {
        GameObject go = Object.Instantiate(gameObject) as GameObject;
        Transform trans = go.transform;
        // worldPositionStays is false, so the world position is set after parenting to the effect
        // layer, as in FlyExtraWordBonus.
        trans.SetParent(effectLayer, false);
        trans.position = bonusBeginPoint.position;

        Sequence seq = DOTween.Sequence();
        seq.Append(trans.DOScale(new Vector3(3, 3, 1), 0.3f));
        seq.Append(trans.DOScale(new Vector3(1, 1, 1), 0.3f));
        seq.Append(trans.DOMove(bonusEndPoint.position, 0.5f));
        // Vector3.forward is (0, 0, 1), so x and y scale to zero while z stays 1.
        seq.Join(trans.DOScale(Vector3.forward, 0.5f));
        seq.Insert(1f, bonusEndPoint.DOScale(Vector3.one * 1.1f, 0.2f).SetEase(Ease.InQuad));
        seq.Insert(1.2f, bonusEndPoint.DOScale(Vector3.one , 0.2f).SetEase(Ease.OutQuad));
        seq.OnComplete(() =>
        {
            Destroy(trans.gameObject);
            AdjustExtraBonusStar();
        });
    }


    /// <summary>
    /// Calls SetActive only when the wanted state differs from the current one.
    /// </summary>
    public void AdjustExtraBonusStar()
    {
        if (null != extraStar)
        {
            var currentUnreceivedCount = MonoSingleton<LevelController>.Instance.GetAllUnreceivedExtraWordsCount();
            var threshold = MonoSingleton<LevelController>.Instance.GetExtraWordThresHold();
            bool showWithStar = currentUnreceivedCount >= threshold;

            if (extraStar.activeSelf != showWithStar)
            {
                extraStar.SetActive(showWithStar);
            }
        }

    }



    #endregion

    protected virtual void ShowRatingOrWinnigAd()
    {
    }

    public override bool CanPopQuitDialog ()
    {
        return canPopQuitDialog;
    }

    /// <summary>
    /// Escape closes the top dialog if there is one; otherwise it goes to the home scene.
    /// </summary>
    public override void OnEscape()
    {
        if (!MonoSingleton<DialogController>.Instance.TryCloseCurrentDialog())
        {
            SceneHelper.GotoHomeScene();
        }
    }
    /// <summary>
    /// Unity calls this with false on resume. The ad-ignore flag is one-shot: it is cleared after
    /// every resume, whether or not it suppressed the dialog.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause == false) // resume
        {
            if(AppAdConfigs.IgnoreNextResumeAd == false)
            {
                ShowResumeDialog();
            }
            AppAdConfigs.IgnoreNextResumeAd = false;
        }        
    }

    private void ShowResumeDialog()
    {
        int reward = PlatformUtils.getLoginRewardDiamond();
        // Nothing is shown for zero or negative rewards; delayTime is a random float between 1 and
        // 2 seconds.
        if (reward > 0) {
            HomeLoadingDialogParam param = new HomeLoadingDialogParam();
            param.normalDiamond = reward;
            param.delayTime = Random.Range(1.0f, 2.0f);
            param.from = "resume";
            
            DialogShow dialogShow = MonoSingleton<DialogController>.Instance.getLoginRewardShowType();
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.HomeLoadingDialog, dialogShow, param);
        }
    }
}
