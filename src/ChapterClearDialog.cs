using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog shown after the last level of a chapter: lists the chapter's words, pays the hangman
/// bonus the param carries, and offers a gem bonus via a rewarded video or a plain continue button.
/// Closing it sends "clearDialogClosed", which moves the game on, as LevelClearDialog does.
/// </summary>
public class ChapterClearDialog : Dialog
{
	[SerializeField]
	private Text titleText;

	[SerializeField]
	private ScrollGridView scrollView;

	[SerializeField]
	private GameObject hangmanBonusObject;

	[SerializeField]
	private Text hangmanBonusText;

	[SerializeField]
	private Text diamondBonusText;

	[SerializeField]
	private Button watchADButton;

	[SerializeField]
	private Button continueButton;

	[SerializeField]
	private CoinGroup coinGroup;

	/// <summary>
	/// Guards OnShow and Cleanup so the listeners are added once per show and removed once.
	/// </summary>
	private bool isInited;

	private ChapterClearDialogParam currentParam;

	private int diamondsBonus;

	/// <summary>
	/// Set by a reward event for this dialog's scenes; the bonus is paid when the video closes.
	/// </summary>
	private bool isGetReward;

	private bool isShowRewardAnim;

	private void Awake()
	{
		// The word grid must be set up before SetDataSource, as in WordCollectionDialog.
		scrollView.Init();
	}

	protected override void OnDestroy()
	{
		Cleanup();
		base.OnDestroy();
	}

	private void Cleanup()
	{
		if (isInited)
		{
			isInited = false;
			Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("bonusVideoRewarded", OnVideoReward);
			Reg.EventDispatcher.RemoveEventListener<AppEvent>("bonusVideoClosed", OnVideoClosed);
			Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("supplyVideoRewarded", OnVideoReward);
			Reg.EventDispatcher.RemoveEventListener<AppEvent>("supplyVideoClosed", OnVideoClosed);
			watchADButton.onClick.RemoveAllListeners();
			continueButton.onClick.RemoveAllListeners();
			scrollView.Dispose();
		}
	}

	protected override void OnShow()
	{
		base.OnShow();
		if (!isInited)
		{
			isInited = true;
			currentParam = (base.dialogParam as ChapterClearDialogParam);
			Reg.EventDispatcher.AddEventListener<AppEvent<string>>("bonusVideoRewarded", OnVideoReward);
			Reg.EventDispatcher.AddEventListener<AppEvent>("bonusVideoClosed", OnVideoClosed);
			Reg.EventDispatcher.AddEventListener<AppEvent<string>>("supplyVideoRewarded", OnVideoReward);
			Reg.EventDispatcher.AddEventListener<AppEvent>("supplyVideoClosed", OnVideoClosed);
			watchADButton.onClick.AddListener(OnWatchClick);
			continueButton.onClick.AddListener(OnContinueClick);

			titleText.text = string.Format("Chapter {0} Clear", currentParam.CurrentChapter);
			if (currentParam.WordItems != null)
			{
				scrollView.SetDataSource(currentParam.WordItems, currentParam.WordItems.Count, 0);
			}
			coinGroup.Init(CurrencyController.GetBalance());
			PayHangmanBonus();

			// The "chapter" trigger follows the level-clear rule: 25 gems without a trigger.
			JSONNode serverTrigger = MonoSingleton<ConfigController>.Instance.GetServerTrigger("chapter");
			diamondsBonus = ((serverTrigger == null) ? 25 : serverTrigger["watch_ad_bonus"].AsInt);
			diamondBonusText.text = diamondsBonus + string.Empty;
			ShowButtons();
			ReportHelper.CharpterClear("show", currentParam.CurrentLevelId);
		}
	}

	/// <summary>
	/// The bonus is 0 unless this is the hangman's first success on the frontier level; it shows
	/// only when paid.
	/// </summary>
	private void PayHangmanBonus()
	{
		bool isPaid = currentParam.HasHangmanRecord && currentParam.HangmanBonus > 0;
		hangmanBonusObject.SetActive(isPaid);
		if (isPaid)
		{
			hangmanBonusText.text = "+" + currentParam.HangmanBonus;
			CurrencyController.ChangeBalanceBy(currentParam.HangmanBonus, true);
			ReportHelper.BalanceChange("hangman", currentParam.HangmanBonus);
			ReportHelper.Hangman("chapter_clear", currentParam.HangmanBonus);
			coinGroup.SetAmountDur(CurrencyController.GetBalance(), 0.3f);
		}
	}

	/// <summary>
	/// Progress only moves forward, as in LevelClearDialog. The ad is offered when the bonus or the
	/// supply ad is ready, beside continue; otherwise the supply ad is requested.
	/// </summary>
	private void ShowButtons()
	{
		if (CPlayerPrefs.GetInt("levelProgress", 0) < currentParam.CurrentLevelOrdinal)
		{
			CPlayerPrefs.SetInt("levelProgress", currentParam.CurrentLevelOrdinal);
		}
		bool canWatch = AppHintRewardAd.BonusAd.IsLoadedWhenShow() || AppHintRewardAd.SupplyAd.IsLoaded();
		if (!canWatch)
		{
			AppHintRewardAd.SupplyAd.LoadAd();
		}
		watchADButton.gameObject.SetActive(canWatch);
		continueButton.gameObject.SetActive(true);
	}

	private void OnContinueClick()
	{
		ContinueAndClose();
		ReportHelper.CharpterClear("continue", currentParam.CurrentLevelId);
	}

	/// <summary>
	/// Ignored while the reward is paid out, because that closes the dialog itself.
	/// </summary>
	private void ContinueAndClose()
	{
		if (!isShowRewardAnim)
		{
			Close();
			Reg.EventDispatcher.DispatchEvent("clearDialogClosed");
		}
	}

	private void OnWatchClick()
	{
		watchADButton.interactable = false;
		// Same order as ShowButtons, so the scene name matches the ad that is shown.
		string scene = (AppHintRewardAd.BonusAd.IsLoadedWhenShow() ? "chapter_clear" : "supply");
		MonoSingleton<VideoController>.Instance.TryLookVideo(scene);
		ReportHelper.CharpterClear("watch_ad", currentParam.CurrentLevelId);
	}

	private void OnVideoReward(AppEvent<string> evt)
	{
		// Other scenes share these events, so only rewards tagged for this dialog count.
		if (evt.data == "chapter_clear" || evt.data == "supply")
		{
			watchADButton.gameObject.SetActive(false);
			continueButton.gameObject.SetActive(false);
			isGetReward = true;
			UserStrategy.RecordVideoAdWatchTimes();
		}
	}

	private void OnVideoClosed(AppEvent evt)
	{
		if (isGetReward && !isShowRewardAnim)
		{
			isShowRewardAnim = true;
			CurrencyController.ChangeBalanceBy(diamondsBonus, true);
			ReportHelper.BalanceChange("chapter_clear_ad", diamondsBonus);
			coinGroup.SetAmountDur(CurrencyController.GetBalance(), 0.3f);
			SoundHelper.PlaySound("DiamandCollect");
			// Closes once the counter has counted up.
			Timer.Schedule(0.35f, delegate
			{
				Close();
				Reg.EventDispatcher.DispatchEvent("clearDialogClosed");
			}, this);
		}
	}

	protected override void DoClose()
	{
		Cleanup();
		base.DoClose();
	}
}
