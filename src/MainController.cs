/*
 * Runs the main word-puzzle scene for one level at a time. Initialize wires up singletons, the
 * three guide triggers and a floating video ad. Each Setup snapshots the level's position from
 * LevelController, preloads ads, applies test-group visuals, picks hangman or hidden-letter mode
 * and builds the layout. Matched answers feed dictionary definitions. OnAllReady fires sales,
 * guides and pending snake rewards, and OnGameCompletionAfter reports analytics before advancing
 * the level. OnGameDidFinish picks a clear dialog, and closing it runs a blind transition into the
 * next level or home.
 */
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class MainController : GameController<GameLevelInfo, CrossAnswerInfo>
{
	/// <summary>
	/// Static, so it survives scene reloads: the lucky-spin check in OnAllReady runs only the first
	/// time any MainController becomes ready.
	/// </summary>
	public static bool isFirstIn = true;
	/// <summary>
	/// Assigned in Initialize and nulled in Deinitialize; the delayed callback in DoTransition
	/// reads it to skip work once this controller is gone.
	/// </summary>
	public static MainController Instance;
	public GameObject background;
	public GameObject tablecloth;
	public GameObject wordRegionFrame;
	public GameObject panDecorate;
	public GameObject hintFreeObject;

	public Button bonusButton;
	public Button dailyChallengeButton;
	public Button timeLimitedButton;

	public GameObject floatVideoContainer;
	public GameObject[] FloatVideoAdPositions;

	public GameObject dictionaryButton;

	/// <summary>
	/// Snapshot filled by Setup; ShowClearDialog and DoTransition read these instead of querying
	/// LevelController again.
	/// </summary>
	int currentChapter;
	int currentLevel;
	int currentLevelOrdinal;
	string currrentLevelId;

	int currentUnlockedLevelOrdinal;

	bool IsInLastUnlockedLevel;
	bool isChapterClear;
	List<string> allAnswersInChapter;

	/// <summary>
	/// True only when the platform enables hangman, the level has at most 6 answers and
	/// hidden-letter mode is off.
	/// </summary>
	bool hasHangman;

	/// <summary>
	/// Newest definition first; stays null until the first definition is found, and Setup clears it
	/// rather than nulling it.
	/// </summary>
	List<WordDefinition> wordDefinitions;

	TriggerObject<ShowDailyChallengeGuideTriggerContext> dailyChallengeTrigger;
	TriggerObject<TriggerBaseContext> mysteryGiftTrigger;
	TriggerObject<ShowSnakeGuideTriggerContext> snakeGuideTrigger;

	FloatVideoAd floatVideoAd;
	/// <summary>
	/// Lets only the first Setup preload the interstitial; later levels preload it from
	/// DoTransition's exit callback.
	/// </summary>
	bool isFirstTimeInSetup = true;

	/// <summary>
	/// Instance is set before base.Initialize so anything the base triggers can already reach it;
	/// each trigger pairs one condition with one action and is checked in OnAllReady.
	/// </summary>
	protected override void Initialize()
	{
		Instance = this;
		base.Initialize();
		GuideController.instance.Initialize();

		dailyChallengeTrigger = new TriggerObject<ShowDailyChallengeGuideTriggerContext>();
		dailyChallengeTrigger.AddConditions(new ShowDailyChallengeGuideTriggerCondition());
		dailyChallengeTrigger.AddActions(new ShowDailyChallengeGuideTriggerAction());

		mysteryGiftTrigger = new TriggerObject<TriggerBaseContext>();
		mysteryGiftTrigger.AddConditions(new ShowMysteryGiftTriggerCondition());
		mysteryGiftTrigger.AddActions(new ShowMysteryGiftTriggerAction());

		snakeGuideTrigger = new TriggerObject<ShowSnakeGuideTriggerContext>();
		snakeGuideTrigger.AddConditions(new ShowSnakeGuideTriggerCondition());
		snakeGuideTrigger.AddActions(new ShowSnakeGuideTriggerAction());

		Pan.instance.Initialize();
		WordRegion.instance.Initialize();
		MainHud.instance.Initialize();
		Reg.isInTryMode = false;

		PreLoadFloatVideoAds();
	}

	/// <summary>
	/// Tears down roughly in reverse of Initialize; Instance is cleared last, after the base class.
	/// </summary>
	protected override void Deinitialize()
	{
		GuideController.instance.Deinitialize();
		dailyChallengeTrigger.Dispose();
		mysteryGiftTrigger.Dispose();
		snakeGuideTrigger.Dispose();

		Pan.instance.Deinitialize();
		WordRegion.instance.Deinitialize();
		MainHud.instance.Deinitialize();
		base.Deinitialize();
		Instance = null;
	}

	public override void OnCoinsClicked()
	{
		base.OnCoinsClicked();
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Shop, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, ShopDialogParam.PLAY);
	}

	protected override GameLevelInfo GetLevelInfo()
	{
		return MonoSingleton<LevelController>.Instance.GetLevelInfo(GameState.currentChapter, GameState.currentLevel);
	}

	protected override void ShowPreferDialog()
	{
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PreferDialog, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, PreferDialogParam.NORMAL);
	}

	/// <summary>
	/// gameLevelInfo, read below, is inherited from the base class, so base.Setup must run first.
	/// </summary>
	protected override void Setup()
	{
		base.Setup();
		currentChapter = MonoSingleton<LevelController>.Instance.GetCurrentChapter();
		currentLevel = MonoSingleton<LevelController>.Instance.GetCurrentLevel();
		currentLevelOrdinal = SceneHelper.GetCurrentActiveLevelOrdinal();
		currrentLevelId = SceneHelper.GetCurrentActiveLevelId();
		currentUnlockedLevelOrdinal = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal();
		isChapterClear = MonoSingleton<LevelController>.Instance.IsLastLevelInChapter();
		IsInLastUnlockedLevel = MonoSingleton<LevelController>.Instance.IsInLastUnlockedLevel();
		allAnswersInChapter = MonoSingleton<LevelController>.Instance.GetAnswersInChapter(currentChapter);

		// The interstitial is preloaded only on the first Setup after Initialize.
		if (UserStrategy.ShouldShowWinAD(currentLevelOrdinal) && isFirstTimeInSetup)
		{
			AppInterstialAd.LoadAd(2);
		}

		if (!AppHintRewardAd.Instance.IsLoaded())
		{
			AppHintRewardAd.Instance.LoadAd();
		}

		if (UserStrategy.ShouldLoadDoubleAD(currentLevel, currentChapter))
		{
			AppHintRewardAd.BonusAd.LoadAd();
		}

		if (UserStrategy.ShouldShowLevelRewardAD(currentLevelOrdinal))
		{
			AppHintRewardAd.LevelAd.LoadAd();
		}

		// Test group "122" variant B swaps both background sprites and shows the frame and pan
		// decoration; other groups keep the scene's defaults.
		if (StringUtil.IsEqualToIgnoreCase("B", PlatformUtils.GetTestUserGroup("122")))
		{
			background.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/test_game_bg_top");
			tablecloth.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/test_game_bg_bottom");
			wordRegionFrame.gameObject.SetActive(true);
			panDecorate.gameObject.SetActive(true);
		}

		// Bonus button appears from ordinal 11 onward, e.g. ordinal 10 hides it and 11 shows it.
		if (currentLevelOrdinal > 10)
		{
			bonusButton.gameObject.SetActive(true);
		}
		else
		{
			bonusButton.gameObject.SetActive(false);
		}
		// For example, a level with 7 answers never gets hangman, even when the platform enables
		// it.
		hasHangman = PlatformUtils.IsHangmanEnabled() && gameLevelInfo.NumAnswers <= 6;
		// Hidden-letter mode needs test group "123" variant B, a non-empty unkownChar and
		// currentLevel 1; it forces hangman off so the two modes never combine, and is decided
		// before Pan and the layout read the info.
		if (StringUtil.IsEqualToIgnoreCase("B", PlatformUtils.GetTestUserGroup("123")) && !string.IsNullOrEmpty(gameLevelInfo.unkownChar) && (currentLevel == 1))
		{
			gameLevelInfo.isHideChar = true;
			hasHangman = false;
		}
		else
		{
			gameLevelInfo.isHideChar = false;
		}
		if (Pan.instance != null)
		{
			Pan.instance.SetInfo(gameLevelInfo);
		}

		// Cross levels get their own layout; only the normal layout receives the hangman flag.
		IDisplayZoneLayout<CrossAnswerInfo> layout = null;
		if (gameLevelInfo.IsCrossLevel)
		{
			layout = new CrossDisplayZoneLayout(gameLevelInfo);
		}
		else
		{
			layout = new NormalDisplayZoneLayout<CrossAnswerInfo>(gameLevelInfo, hasHangman);
		}

		WordRegion.instance.SetLayout(layout);
		isFirstTimeInSetup = false;

		// The timer is owned by this controller, unlike the ownerless timer in DoTransition.
		Timer.Schedule(0.25f, delegate() {
			TryToShowNotificationGuide();
		}, this);

		vipButton.SetActive(UserStrategy.IsShowVIPEntry());
		// Resets the definitions and hides the button, then queries answers already shown at start
		// so the button reflects them.
		if (wordDefinitions != null)
		{
			wordDefinitions.Clear();
		}
		dictionaryButton.SetActive(false);
		List<WordAnswer> answers = layout.GetAnswers().FindAll(x => x.IsShown);
		if (answers.Count > 0)
		{
			QueryWords(answers);
		}

		if (AppHintRewardAd.Instance.IsLoadedWhenShow())
		{
			ShowFreeHintButton();
		}
		else
		{
			HideFreeHintButton();
		}
	}

	/// <summary>
	/// Lets the base handle the match first, then adds definitions for the words just matched.
	/// </summary>
	protected override void OnAnswerMatched(AppListEvent<WordAnswer> evt)
	{
		base.OnAnswerMatched(evt);
		QueryWords(evt.data);
	}
	/// <summary>
	/// Words with no definition are skipped; each found one goes to the front of the list. The
	/// button pops in from scale 0.5 to 1 over 0.25s only when it first becomes active, so later
	/// words don't replay the animation.
	/// </summary>
	private void QueryWords(List<WordAnswer> wordAnswers)
	{
		if (wordAnswers == null) { return; }
		foreach (var answer in wordAnswers)
		{
			WordDefinition wordDefinition = MonoSingleton<DictionaryManager>.Instance.GetWordDefinition(answer.answerInfo.word);
			if (wordDefinition != null)
			{
				if (wordDefinitions == null)
				{
					wordDefinitions = new List<WordDefinition>() { wordDefinition };
				}
				else
				{
					wordDefinitions.Insert(0, wordDefinition);
				}
				if (!dictionaryButton.activeSelf)
				{
					dictionaryButton.SetActive(true);
					dictionaryButton.transform.localScale = Vector3.one * 0.5f;
					dictionaryButton.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack);
				}
			}
		}
	}

	/// <summary>
	/// When "hint_free_guide" is still true (its default) at ordinal 4, a persistent free-hint
	/// chance is granted and "hintLightSet" is sent with 0; otherwise it is sent with 10. This
	/// method only reads "hint_free_guide".
	/// </summary>
	protected override void UpdateHintLabel()
	{
		bool isHintGuidGo = CPlayerPrefs.GetBool("hint_free_guide", true);
		if (isHintGuidGo && MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal() == 4)
		{
			CPlayerPrefs.SetBool("hint_free_chance", true);
			CPlayerPrefs.Save();
			Reg.EventDispatcher.DispatchEventWith("hintLightSet", 0f);
		}
		else
		{
			Reg.EventDispatcher.DispatchEventWith("hintLightSet", 10f);
		}

		// A granted free chance shows the free label; otherwise the cost comes from the server
		// "hint" trigger, falling back to 60 diamonds when no trigger exists.
		bool hintFreeChance = CPlayerPrefs.GetBool("hint_free_chance", false);
		if (hintFreeChance)
		{
			hintFreeObject.gameObject.SetActive(true);
			hintCostObject.gameObject.SetActive(false);
		}
		else
		{
			JSONNode trigger = MonoSingleton<ConfigController>.Instance.GetServerTrigger("hint");
			hintCostDiamonds = (trigger != null) ? trigger["cost_diamonds"].AsInt : 60;
			hintCostLabel.text = hintCostDiamonds.ToString();
			hintCostObject.gameObject.SetActive(true);
			hintFreeObject.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the base guides, tries a sale, then evaluates each trigger with the current unlock
	/// state; prevmiss is inherited.
	/// </summary>
	protected override void OnAllReady(AppEvent evt)
	{
		base.OnAllReady(evt);
		WordRegion.instance.ShowSwipeToFormAWord();
		WordRegion.instance.ShowShullfeButtonGuide();
		WordRegion.instance.ShowHintTipButtonGuide();

		//try to trigger a sale
		bool isNewLevelUnlocked = MonoSingleton<LevelController>.Instance.IsNewLevelUnlocked;
		int unlockedOrdinal = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal();
		MonoSingleton<SaleController>.Instance.TryTriggerSale(isNewLevelUnlocked);

		ShowDailyChallengeGuideTriggerContext dailyChallengeContext = new ShowDailyChallengeGuideTriggerContext() { isNewLevelUnlocked = isNewLevelUnlocked, unlockedLevel = unlockedOrdinal, totalMisses = prevmiss };
		dailyChallengeTrigger.CheckForTrigger(dailyChallengeContext);
		mysteryGiftTrigger.CheckForTrigger(new TriggerBaseContext());

		ShowSnakeGuideTriggerContext snakeContext = new ShowSnakeGuideTriggerContext() { isNewLevelUnlocked = isNewLevelUnlocked, unlockedLevel = unlockedOrdinal };
		snakeGuideTrigger.CheckForTrigger(snakeContext);
		if (isFirstIn)
		{
			isFirstIn = false;
			if (Reg.ShouldLaunchLuckySpin)
			{
				ShowLuckySpinPanel();
			}
		}

		// The pending reward is zeroed before crediting so a later OnAllReady can't pay it twice.
		// The dialog counts up from the balance before the credit, with min(5, amount/10) as its
		// third value: 30 gives 3, 120 gives 5, 5 gives 0.
		if (Reg.RewardsForSnakeTry > 0)
		{
			int amount = Reg.RewardsForSnakeTry;
			Reg.RewardsForSnakeTry = 0;
			CurrencyController.ChangeBalanceBy(amount);
			CollectDiamondsDialogParam param = new CollectDiamondsDialogParam(CurrencyController.GetBalance() - amount, amount, Mathf.Min(5, amount / 10));
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.CollectDiamondsDialog, DialogShow.OVER_CURRRENT, param);
		}
	}

	protected override void OnGameCompletionBefore()
	{
		base.OnGameCompletionBefore();
		GuideController.instance.Done(Guide.GuideType.SwipeToFormAWord);
	}

	/// <summary>
	/// All reporting here uses the level just won; GotoNextLevel runs last, after it.
	/// </summary>
	protected override void OnGameCompletionAfter()
	{
		base.OnGameCompletionAfter();

		string chapter = MonoSingleton<LevelController>.Instance.GetCurrentChapter().ToString();
		string levelIndex = MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal().ToString();

		// track info
		PlatformUtils.RecordGameWinForRating();

		// Takes the second '_' segment of the id, or the whole id when there is none: "a_17" gives
		// "17", "x_12_3" gives "12", "42" gives "42". int.Parse throws if that segment isn't
		// numeric.
		string levelMajor = "1";
		string[] splitResult = gameLevelInfo.id.Split('_');
		if (splitResult != null)
		{
			levelMajor = splitResult.Length > 1 ? splitResult[1] : splitResult[0];
		}
		// For example, ordinal 7 with major 17 gives "L0007_0017".
		string level_id = string.Format("L{0:D4}_{1:D4}", currentLevelOrdinal, int.Parse(levelMajor));

		PlatformUtils.ReportRealTimeEvent("level_finish", level_id, string.Format("{0}@{1}@{2}@{3}", miss, ReportHelper.PlayHintCount, ReportHelper.SpinShowCount, ReportHelper.SpinClaimedCount));
		JSONObject parameters = new JSONObject();
		parameters.Add("miss", miss);
		parameters.Add("use_hint_count", ReportHelper.PlayHintCount);
		parameters.Add("spin_show_count", ReportHelper.SpinShowCount);
		parameters.Add("spin_claimed_count", ReportHelper.SpinClaimedCount);
		parameters.Add("level_name", chapter + "_" + levelIndex);
		parameters.Add("coin_count", CurrencyController.GetBalance());
		FirebaseAnalyticsUtil.SendEvent("level_finish", parameters.ToString());

		// record fb log.
		int curLevel = MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal();
		int fb_low_level_key = UserStrategy.getFBLowLevelValue();
		int fb_mid_level_key = UserStrategy.getFBMidLevelValue();
		int fb_high_level_key = UserStrategy.getFBHighLevelValue();

		// Each milestone fires at most once: its record key joins the prefix and threshold and is
		// set after sending. Because the check is >=, passing several thresholds at once fires all
		// of them in the same completion.
		string fb_low_log = UserStrategy.GetRecordLog("fb_lf", fb_low_level_key.ToString());
		string fb_mid_log = UserStrategy.GetRecordLog("fb_lf", fb_mid_level_key.ToString());
		string fb_high_log = UserStrategy.GetRecordLog("fb_lf", fb_high_level_key.ToString());
		if (!UserStrategy.IsRecordLog(fb_low_log) && UserStrategy.isLowLevelLogEnable() && curLevel >= fb_low_level_key)
		{
			PlatformUtils.RecordAppEvent("fb_mobile_tutorial_completion");
			UserStrategy.SetRecordLog(fb_low_log);
		}

		if (!UserStrategy.IsRecordLog(fb_mid_log) && UserStrategy.isMidLevelLogEnable() && curLevel >= fb_mid_level_key)
		{
			PlatformUtils.RecordAppEvent("fb_mobile_achievement_unlocked");
			UserStrategy.SetRecordLog(fb_mid_log);
		}

		if (!UserStrategy.IsRecordLog(fb_high_log) && UserStrategy.isHighLevelLogEnable() && curLevel >= fb_high_level_key)
		{
			PlatformUtils.RecordAppEvent("fb_mobile_content_view");
			UserStrategy.SetRecordLog(fb_high_log);
		}
		// Unlike the milestones, this event fires on every completion while enabled.
		if (UserStrategy.isLevelFinishLogEnable())
		{
			PlatformUtils.RecordAppEvent("fb_mobile_level_achieved");
		}

		// record abworks log.
		int adw_low_level_key = UserStrategy.getAdWordsLowLevelValue();
		int adw_mid_level_key = UserStrategy.getAdWordsMidLevelValue();
		int adw_high_level_key = UserStrategy.getAdWordsHighLevelValue();

		string abw_low_log = UserStrategy.GetRecordLog("adw_lf", adw_low_level_key.ToString());
		string abw_mid_log = UserStrategy.GetRecordLog("adw_lf", adw_mid_level_key.ToString());
		string abw_high_log = UserStrategy.GetRecordLog("adw_lf", adw_high_level_key.ToString());
		if (!UserStrategy.IsRecordLog(abw_low_log) && curLevel >= adw_low_level_key)
		{
			FirebaseAnalyticsUtil.SendEvent("level_finish_" + adw_low_level_key, parameters.ToString());
			UserStrategy.SetRecordLog(abw_low_log);
		}

		if (!UserStrategy.IsRecordLog(abw_mid_log) && curLevel >= adw_mid_level_key)
		{
			FirebaseAnalyticsUtil.SendEvent("level_finish_" + adw_mid_level_key, parameters.ToString());
			UserStrategy.SetRecordLog(abw_mid_log);
		}

		if (!UserStrategy.IsRecordLog(abw_high_log) && curLevel >= adw_high_level_key)
		{
			FirebaseAnalyticsUtil.SendEvent("level_finish_" + adw_high_level_key, parameters.ToString());
			UserStrategy.SetRecordLog(abw_high_log);
		}

		// go to the next level
		MonoSingleton<LevelController>.Instance.GotoNextLevel(miss);
	}

	/// <summary>
	/// The banner shown here stays up with the clear dialog and is hidden in OnClearDialogClosed.
	/// </summary>
	protected override void OnGameDidFinish(AppEvent evt)
	{
		base.OnGameDidFinish(evt);
		PlatformUtils.Recordwin();
		PlatformUtils.ShowBanner();
		ShowClearDialog();
	}

	/// <summary>
	/// Compliment diamonds are only granted on the furthest unlocked level, not on replays.
	/// </summary>
	protected override bool CanAddDiamondsWithCompliment()
	{
		return IsInLastUnlockedLevel;
	}

	/// <summary>
	/// Starts the transition first; then, if the float ad has content with appId &lt;= 0, clears
	/// it, rechecks and downloads again. No content or no ad does nothing further.
	/// </summary>
	protected override void OnClearDialogClosed(AppEvent evt)
	{
		base.OnClearDialogClosed(evt);

		PlatformUtils.HideBanner();

		DoTransition();

		if (floatVideoAd != null)
		{
			if (floatVideoAd.adContent == null)
			{
				return;
			}
			if (floatVideoAd.adContent.appId <= 0)
			{
				floatVideoAd.ClearAdContent();
				floatVideoAd.CheckAdContent();
				floatVideoAd.TryDownloadAd();
			}
		}
	}

	private void TryToShowNotificationGuide()
	{
	}

	/// <summary>
	/// Priority is skip dialog, then chapter clear, then level clear. Skip is offered only when the
	/// record controller has a skip target and the player is at or past the unlocked ordinal;
	/// ordinals 15 and 60 also report whether it was shown.
	/// </summary>
	private void ShowClearDialog()
	{
		int skipLevel = 0;
		int skipTimer = 0;

		bool isSkipAvailable = MonoSingleton<LevelRecordController>.Instance.TryGetSkipLevelOrdinal(currentLevelOrdinal, out skipLevel, out skipTimer);
		isSkipAvailable = isSkipAvailable && currentLevelOrdinal >= currentUnlockedLevelOrdinal;
		if (currentLevelOrdinal == 15 || currentLevelOrdinal == 60)
		{
			PlatformUtils.ReportEvent("skip_level", currentLevelOrdinal.ToString(), isSkipAvailable ? "show_skip" : "dont_show");
		}
		if (isSkipAvailable)
		{
			SkipLevelDialogParam param = new SkipLevelDialogParam(currentLevelOrdinal, skipLevel, skipTimer);
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.SkipLevelDialog, DialogShow.OVER_CURRRENT, param);
		}
		else if (isChapterClear)
		{
			int bonus = 0;

			bool isHangman = WordRegion.instance.isHangmanSuccessful;
			HangmanRecord record = WordRegion.instance.hangmanRecord;

			bool hasHangmanRecord = isHangman && null != record;

			// The hangman bonus is paid once per record and only on the last unlocked level; the
			// record is saved either way.
			if (hasHangmanRecord)
			{
				if (IsInLastUnlockedLevel && !record.hasReceivedBonus)
				{
					record.hasReceivedBonus = true;
					bonus = MonoSingleton<LevelController>.Instance.GetHangmanRewardAmount(currentLevelOrdinal);
				}

				MonoSingleton<LevelController>.Instance.AddHangmanRecord(record, true);
			}

			// The chapter clear dialog gets the items for every answer in the chapter, loaded in
			// Setup.
			var items = MonoSingleton<LevelController>.Instance.WordDataFormat.GetItemsByWords(allAnswersInChapter);

			ChapterClearDialogParam param = new ChapterClearDialogParam(hasHangmanRecord, bonus, currentChapter, currentLevel, currentLevelOrdinal, currrentLevelId, IsInLastUnlockedLevel, totalCostDiamonds, items);
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.ChapterClear, DialogShow.OVER_CURRRENT, param);
		}
		else
		{
			// Only the level clear dialog receives the float ad and its positions; floatVideoAd
			// may be null here.
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.LevelClear, DialogShow.OVER_CURRRENT, new LevelClearDialogParam(currentChapter, MonoSingleton<LevelController>.Instance.GetLevelNumInChapters(currentChapter), currentLevel, currentLevelOrdinal, totalCostDiamonds, floatVideoAd, FloatVideoAdPositions));
		}
	}

	/// <summary>
	/// Does nothing until some definition has been found since Initialize.
	/// </summary>
	public void OnDictionaryClicked()
	{
		if (wordDefinitions == null) { return; }

		DictionaryDialogParam param = new DictionaryDialogParam(wordDefinitions);
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.DictionaryDialog, DialogShow.REPLACE_CURRENT, param);
		FirebaseAnalyticsUtil.recordUserBehavior("Play_dictionary");
	}

	/// <summary>
	/// The click is reported only when a level id exists, but navigation always happens.
	/// </summary>
	public void OnDailyChallengeClicked()
	{
		SoundHelper.Button();
		string levelId = SceneHelper.GetCurrentActiveLevelId();
		if (!string.IsNullOrEmpty(levelId))
		{
			PlatformUtils.ReportEvent("n2dc_button", "click", levelId);
		}

		SceneHelper.GotoDailyChallengeScene(true);
	}

	public void OnTimeLimitedClicked()
	{
		SoundHelper.Button();
		string levelId = SceneHelper.GetCurrentActiveLevelId();
		if (!string.IsNullOrEmpty(levelId))
		{
			PlatformUtils.ReportEvent("n2tl_button", "click", levelId);
		}

		SceneHelper.GotoTimeLimitedScene(true);
	}

	/// <summary>
	/// On enter, the last level with a chapter clear goes home; otherwise the rating check runs and
	/// the level LevelController points to is loaded (GotoNextLevel in OnGameCompletionAfter moves
	/// that pointer). The transition then exits itself.
	/// </summary>
	void DoTransition()
	{
		var blind = MonoSingleton<TransController>.Instance.OnTransition(TransitionType.Blind);
		blind.OnEnterCallback = delegate (TransitionBase x)
		{
			if (MonoSingleton<LevelController>.Instance.IsLastLevel() && isChapterClear)
			{
				SceneHelper.GotoHomeScene(true);
			}
			else
			{
				ShowRatingOrWinnigAd();
				MonoSingleton<LevelController>.Instance.GotoCurrentLevel();
			}
			x.OnExit();
		};

		// The 1s timer has no owner, so it can fire after this controller is torn down; the
		// Instance check covers that. The interstitial is judged by the new current ordinal.
		blind.OnExitCallback = delegate (TransitionBase x)
		{
			Timer.Schedule(1.0f, delegate ()
			{
				if (Instance != null)
				{
					int curOrdinal = MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal();
					if (UserStrategy.ShouldShowWinAD(curOrdinal))
					{
						AppInterstialAd.LoadAd(2);
					}
				}
			}, null);
			x.DestroySelf();
		};
	}
	protected override void ShowRatingOrWinnigAd()
	{
		bool ret = PlatformUtils.ShowRatingIfNecessary();
		if (!ret)
		{
		}
	}

	/// <summary>
	/// If no ad object is created, floatVideoAd stays null, which OnClearDialogClosed and the level
	/// clear dialog have to tolerate.
	/// </summary>
	private void PreLoadFloatVideoAds()
	{
		GameObject floatVideo = FloatVideoAd.createObject(floatVideoContainer);
		if (floatVideo)
		{
			floatVideoAd = floatVideo.GetComponent<FloatVideoAd>();
		}
	}
}
