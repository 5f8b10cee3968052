/*
 * Runs the home screen. Initialize registers the static Instance, builds a daily-reward trigger,
 * subscribes to "cardBuyed" and, only on the first home visit of the process, picks at most one
 * launch popup; Deinitialize undoes these steps before calling the base teardown. Start reads the
 * active card record to set the weekly card button and the VIP entry. DidLoad, which follows
 * WillLoad's play-mode config refresh, sets up the daily button. The click handlers open dialogs
 * or scenes and log analytics, and the play and daily handlers share isDoingTransition to block
 * repeat taps for 0.8 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HomeController : BaseController
{
	public static HomeController Instance;

	/// <summary>
	/// Static so it outlives each controller instance. It starts true and is cleared at the end of
	/// the first Initialize, so the launch-only checks run once per process.
	/// </summary>
	private static bool isLaunchingApp = true;

	/// <summary>
	/// Set by the play and daily clicks and cleared by a 0.8 second timer; while it is set, neither
	/// click starts another transition.
	/// </summary>
	private bool isDoingTransition;

	[SerializeField]
	private GameObject weeklyCardButton;

	[SerializeField]
	private GameObject playButton;

	[SerializeField]
	private PlayModeItem dailyButton;

	[SerializeField]
	private GameObject moreModesRedPoint;

	[SerializeField]
	private HomeVipEntry homeVipEntry;

	/// <summary>
	/// Null means there is no active card. Start fills it and the cardBuyed event replaces it.
	/// </summary>
	private CardRecord currentCardRecord;

	private TriggerObject<TriggerBaseContext> dailyRewardTrigger;

	protected override void Initialize()
	{
		base.Initialize();
		Instance = this;
		dailyRewardTrigger = new TriggerObject<TriggerBaseContext>();
		dailyRewardTrigger.AddConditions(new ShowDailyRewardTriggerCondition());
		dailyRewardTrigger.AddActions(new ShowDailyRewardTriggerAction());
		Reg.EventDispatcher.AddEventListener<AppEvent<CardRecord>>("cardBuyed", OnCardBuyed);
		if (isLaunchingApp)
		{
			MonoSingleton<SaleController>.Instance.CheckForSale();
		}
		// These branches exclude each other: subscription diamonds first, else the VIP guide, else
		// the login reward. A first launch gets none of them. The first two record a show time
		// through UserStrategy after the dialog opens.
		if (isLaunchingApp && !UserStrategy.IsFirstLaunch())
		{
			if (!PlatformUtils.IsWeeklyCardAvailable() && UserStrategy.IsSubscriptionRewardDiamondsEnabel())
			{
				DailyDiamondsRewardDialogParam dailyDiamondsRewardDialogParam = new DailyDiamondsRewardDialogParam(300);
				MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.DailyDiamondsRewardDialog, DialogShow.OVER_CURRRENT, dailyDiamondsRewardDialogParam);
				UserStrategy.RecordRewardDiamondsGotTime();
			}
			else if (UserStrategy.ShouldShowVIPGuideInMainPage())
			{
				VIPDialogParam parameter = new VIPDialogParam("home_guide");
				MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.VIPDialog, DialogShow.OVER_CURRRENT, parameter);
				UserStrategy.RecordLastMainPageVIPGuideShowTime();
			}
			else
			{
				int loginRewardDiamond = PlatformUtils.getLoginRewardDiamond();
				// A reward of zero or less shows nothing.
				if (loginRewardDiamond > 0)
				{
					StartCoroutine(DelayToInvoke(loginRewardDiamond));
				}
			}
		}
		isLaunchingApp = false;
	}

	/// <summary>
	/// Waits one second, then shows the home loading dialog with the diamond amount, a random delay
	/// between 1 and 2 seconds and the source "login". DialogController supplies the show option.
	/// </summary>
	private IEnumerator DelayToInvoke(int diamond)
	{
		yield return new WaitForSeconds(1f);
		HomeLoadingDialogParam homeLoadingDialogParam = new HomeLoadingDialogParam();
		homeLoadingDialogParam.normalDiamond = diamond;
		homeLoadingDialogParam.delayTime = UnityEngine.Random.Range(1f, 2f);
		homeLoadingDialogParam.from = "login";
		HomeLoadingDialogParam dialogParam = homeLoadingDialogParam;
		DialogShow option = MonoSingleton<DialogController>.Instance.getLoginRewardShowType();
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.HomeLoadingDialog, option, dialogParam);
	}

	protected override void Deinitialize()
	{
		dailyRewardTrigger.Dispose();
		dailyRewardTrigger = null;
		Reg.EventDispatcher.RemoveEventListener<AppEvent<CardRecord>>("cardBuyed", OnCardBuyed);
		currentCardRecord = null;
		Instance = null;
		base.Deinitialize();
	}

	protected override void Start()
	{
		base.Start();
		// Read once here; UpdateWeeklyCardButton shows the button only when a record exists.
		currentCardRecord = MonoSingleton<CardController>.Instance.GetActiveCardRecord();
		UpdateWeeklyCardButton();
		UpdateVIPButton();
	}

	protected override void WillLoad()
	{
		MonoSingleton<PlayModeController>.Instance.RefreshConfig();
	}

	protected override void DidLoad()
	{
		List<PlayModeEntryInfo> availableInfos = MonoSingleton<PlayModeController>.Instance.GetAvailableInfos();
		// Find returns null when no Daily mode is available. SetInfo still receives that null, and
		// everything after the early return needs a Daily entry.
		PlayModeEntryInfo playModeEntryInfo = availableInfos.Find((PlayModeEntryInfo x) => x.Type == PlayMode.Daily);
		dailyButton.SetInfo(playModeEntryInfo);
		if (playModeEntryInfo == null)
		{
			return;
		}
		int unlockedLevelOrdinal = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal();
		// Below ordinal 5 the daily button is hidden and the play button moves to the midpoint of
		// both world positions. For example, play at (0,0,0) and daily at (4,0,0) put play at
		// (2,0,0).
		if (unlockedLevelOrdinal < 5)
		{
			dailyButton.gameObject.SetActive(value: false);
			Vector3 vector = playButton.transform.position;
			vector += dailyButton.gameObject.transform.position;
			playButton.transform.position = vector / 2f;
		}
		else if (dailyButton.EntryInfo.IsEnabled(unlockedLevelOrdinal))
		{
			dailyButton.SetButtonNormal();
		}
		else
		{
			dailyButton.SetButtonDisabled();
		}
		Timer.Schedule(0.5f, delegate
		{
			SoundHelper.PlayBackgroundOnLaunch();
		});
		if (GameMaster.Instance != null)
		{
			GameMaster.Instance.TryCheck();
		}
	}

	private void OnCardBuyed(AppEvent<CardRecord> evt)
	{
		currentCardRecord = evt.data;
		UpdateVIPButton();
	}

	private void UpdateWeeklyCardButton()
	{
		if (currentCardRecord != null)
		{
			weeklyCardButton.SetActive(value: true);
		}
		else
		{
			weeklyCardButton.SetActive(value: false);
		}
	}

	private void UpdateVIPButton()
	{
		homeVipEntry.SetActive(UserStrategy.IsShowVIPEntry());
	}

	public void OnPlayButtonClick()
	{
		if (!isDoingTransition)
		{
			isDoingTransition = true;
			SoundHelper.Button();
			MonoSingleton<LevelController>.Instance.TryUpdateLevels();
			MonoSingleton<LevelController>.Instance.GotoCurrentLevel();
			// Chapter 1 players are reported through the real-time event call; later chapters use
			// the plain report.
			if (GameState.unlockedChapter > 1)
			{
				PlatformUtils.ReportEvent("home_page", "play");
			}
			else
			{
				PlatformUtils.ReportRealTimeEvent("home_page", "play");
			}
			UserBehaviorUtil.TrackUserBehavior("home", "play");
			FirebaseAnalyticsUtil.recordUserBehavior("Home_start");
			if (UserStrategy.isHomeStartLogEnable())
			{
				PlatformUtils.RecordAppEvent("fb_mobile_rate");
			}
			Timer.Schedule(0.8f, delegate
			{
				isDoingTransition = false;
			});
		}
	}

	public void OnVIPEntryClicked()
	{
		VIPDialogParam parameter = new VIPDialogParam("home_entry");
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.VIPDialog, DialogShow.OVER_CURRRENT, parameter);
		FirebaseAnalyticsUtil.recordUserBehavior("Home_vip");
	}

	public void OnDailyButtonClick()
	{
		int unlockedLevelOrdinal = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal();
		// A locked entry only shows its LockText tip. A disabled RewardsController returns before
		// the flag or the logging is touched.
		if (dailyButton.EntryInfo.IsEnabled(unlockedLevelOrdinal))
		{
			if (!MonoSingleton<RewardsController>.Instance.IsEnabled)
			{
				return;
			}
			if (!isDoingTransition)
			{
				isDoingTransition = true;
				SoundHelper.Button();
				// While rewards are active, the daily challenge scene opens with a forced reload;
				// otherwise the trigger checks whether to show the daily reward.
				if (MonoSingleton<RewardsController>.Instance.IsActive())
				{
					SceneHelper.GotoDailyChallengeScene(forceReloadIfInside: true);
				}
				else
				{
					dailyRewardTrigger.CheckForTrigger(new TriggerBaseContext());
				}
			}
			// The logging and the reset timer run even when a transition was already in progress.
			UserBehaviorUtil.TrackUserBehavior("home", "daily_challenge");
			FirebaseAnalyticsUtil.recordUserBehavior("Home_daily_puzzle");
			Timer.Schedule(0.8f, delegate
			{
				isDoingTransition = false;
			});
		}
		else
		{
			TipController.instance.ShowTip(dailyButton.EntryInfo.LockText);
		}
	}

	public void OnMoreButtonClick()
	{
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.MoreGameModesDialog);
		UserBehaviorUtil.TrackUserBehavior("home", "more_challenge");
		FirebaseAnalyticsUtil.recordUserBehavior("Home_challenge");
	}

	public void OnSettingsClick()
	{
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Setting);
		UserBehaviorUtil.TrackUserBehavior("home", "setting");
		FirebaseAnalyticsUtil.recordUserBehavior("Home_setting");
	}

	public void OnWordCollectClick()
	{
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.WordCollectionDialog, DialogShow.OVER_CURRRENT, WordCollectionDialogParam.HOME);
		UserBehaviorUtil.TrackUserBehavior("home", "words_collection");
		FirebaseAnalyticsUtil.recordUserBehavior("Home_collection");
	}

	public void OnShopClick()
	{
		// Unlike the other dialogs here, the shop is skipped if another dialog is showing.
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Shop, DialogShow.DONT_SHOW_IF_OTHERS_SHOWING, ShopDialogParam.HOME);
	}

	public void OnWeeklyCardClick()
	{
		// Passes the current record, which may be null.
		MonoSingleton<CardController>.Instance.ShowWeeklyCardDialog(currentCardRecord);
		UserBehaviorUtil.TrackUserBehavior("home", "weekly_card");
	}
}
