namespace Activities.DailyChallenge
{
	/// <summary>
	/// Daily challenge screen: plays DailyController's level of the day with its saved progress.
	/// Showing the level starts the challenge's 12-hour window; a win shows the clear dialog and,
	/// once it is closed, records the win, which brings up the streak reward.
	/// </summary>
	public class DailyChallengeController : GameController<CrossLevelInfo, CrossAnswerInfo>
	{
		public static DailyChallengeController Instance;

		private bool isSwipeToFormAWord;

		protected override void Initialize()
		{
			Instance = this;
			base.Initialize();
			Reg.EventDispatcher.AddEventListener<AppEvent<string, int[]>>("operationEnded", OnOperationEnded);
			GuideController.instance.Initialize();
			DailyChallengePan.instance.Initialize();
			DailyChallengeWordRegion.instance.Initialize();
			if (null != MainHud.instance)
			{
				MainHud.instance.Initialize();
			}
		}

		protected override void Deinitialize()
		{
			Reg.EventDispatcher.RemoveEventListener<AppEvent<string, int[]>>("operationEnded", OnOperationEnded);
			GuideController.instance.Deinitialize();
			DailyChallengePan.instance.Deinitialize();
			DailyChallengeWordRegion.instance.Deinitialize();
			if (null != MainHud.instance)
			{
				MainHud.instance.Deinitialize();
			}
			base.Deinitialize();
			// Cleared last, so DailyController reloads the scene instead of a torn-down screen.
			Instance = null;
		}

		protected override void OnStart()
		{
			base.OnStart();
			PlatformUtils.ReportEvent("daily", "open", MonoSingleton<DailyController>.Instance.GetAvailableLevelOrdinal().ToString());
			if (!AppHintRewardAd.Instance.IsLoaded())
			{
				AppHintRewardAd.Instance.LoadAd();
			}
		}

		protected override CrossLevelInfo GetLevelInfo()
		{
			return MonoSingleton<DailyController>.Instance.GetAvailableLevelInfo();
		}

		protected override void ShowPreferDialog()
		{
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PreferDialog, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, PreferDialogParam.DAILY);
		}

		public override void OnCoinsClicked()
		{
			base.OnCoinsClicked();
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Shop, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, ShopDialogParam.DAILY);
		}

		/// <summary>
		/// The level id is stored first, so progress saved for an older level is dropped before the
		/// word region reads it back.
		/// </summary>
		protected override void Setup()
		{
			base.Setup();
			// Without levels there is nothing to set up; base.Setup keeps retrying for the hud.
			if (null == gameLevelInfo)
			{
				return;
			}
			gameLevelInfo.isHideChar = false;
			MonoSingleton<DailyController>.Instance.SetLevelId(gameLevelInfo.id);
			MonoSingleton<RewardsController>.Instance.DailyGameStart();

			DailyChallengePan.instance.SetInfo(gameLevelInfo);
			DailyChallengeWordRegion.instance.SetLayout(new CrossDisplayZoneLayout(gameLevelInfo));

			// The swipe guide is offered once per install, on the first daily level shown.
			isSwipeToFormAWord = CPlayerPrefs.GetBool("dc_swipe_word", true);
			if (isSwipeToFormAWord)
			{
				CPlayerPrefs.SetBool("dc_swipe_word", false);
				isSwipeToFormAWord = MonoSingleton<DailyController>.Instance.CheckSwipeToFormAWordGuideConditions();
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

		protected override void OnAllReady(AppEvent evt)
		{
			base.OnAllReady(evt);
			ShowSwipeToFormAWord();
		}

		private void OnOperationEnded(AppEvent<string, int[]> evt)
		{
			ShowSwipeToFormAWord();
		}

		/// <summary>
		/// Keeps pointing at the next hidden answer after each swipe until all are shown; a swipe
		/// hides it while it lasts.
		/// </summary>
		private void ShowSwipeToFormAWord()
		{
			if (!isSwipeToFormAWord || DailyChallengeWordRegion.instance.IsAllShown())
			{
				return;
			}
			var context = new SwipeToFormAWordContext()
			{
				word = DailyChallengeWordRegion.instance.GetGuideWord(),
				GetLetterBoxesWithWord = DailyChallengePan.instance.GetLetterBoxesWithWord
			};
			GuideController.instance.Show(Guide.GuideType.SwipeToFormAWord, context);
		}

		protected override void OnGameCompletionBefore()
		{
			base.OnGameCompletionBefore();
			isSwipeToFormAWord = false;
			GuideController.instance.Done(Guide.GuideType.SwipeToFormAWord);
		}

		protected override void OnGameCompletionAfter()
		{
			base.OnGameCompletionAfter();
			PlatformUtils.ReportEvent("daily", "finish", string.Format("{0}@{1}", gameLevelInfo.id, miss));
		}

		protected override void OnGameDidFinish(AppEvent evt)
		{
			base.OnGameDidFinish(evt);
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.DailyClearDialog, DialogShow.OVER_CURRRENT);
		}

		/// <summary>
		/// Records the win: the challenge count moves on to the next daily level, the streak grows
		/// and the daily reward dialog pays it.
		/// </summary>
		protected override void OnClearDialogClosed(AppEvent evt)
		{
			base.OnClearDialogClosed(evt);
			if (gameCompleted)
			{
				gameCompleted = false;
				MonoSingleton<RewardsController>.Instance.GameOver(DailyRewardType.Win);
			}
		}

		protected override void ShowRatingOrWinnigAd()
		{
		}
	}
}
