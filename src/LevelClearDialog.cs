/*
 * Runs the level-clear screen: OnShow subscribes to video-ad events, reads the diamond bonus and
 * hides every button, OnShowCompleted animates a row of chapter progress dots, and the dots'
 * completion calls ShowButtons to reveal one of three button sets (watch ad, VIP, or continue).
 * Watching an ad goes through OnWatchClick, then OnVideoReward marks the reward and OnVideoClosed
 * starts PlayCollectDiamondAnim, which credits diamonds and closes the dialog. Cleanup, reached
 * from both DoClose and OnDestroy, kills tweens, clears particles and unsubscribes. The
 * isShowRewardAnim flag keeps the plain close paths from closing again while the reward animation
 * is running.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelClearDialog : Dialog
{
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private Text diamondBonusText;

	[SerializeField]
	private Button tapButton;

	[SerializeField]
	private Button continueButton;

	[SerializeField]
	private Text noThanksText;

	[SerializeField]
	private Button watchADButton;

	[SerializeField]
	private Button vipButton;

	[SerializeField]
	private GameObject diamondImage;

	[SerializeField]
	private CoinGroup coinGroup;

	[SerializeField]
	private ParticleSystem systemYellow;

	[SerializeField]
	private ParticleSystem systemBule;

	[SerializeField]
	private ParticleSystem systemGreen;

	[SerializeField]
	private ParticleSystem systemDiamond;

	[SerializeField]
	private RectTransform dotsContainerTransform;

	[SerializeField]
	private LevelDot levelDotPrefab;

	[SerializeField]
	private PlayModeDot playModeDotPrefab;

	/// <summary>
	/// Guards the one-time setup in OnShow and the teardown in Cleanup. Cleanup resets it to false,
	/// so a later OnShow would register the listeners again.
	/// </summary>
	private bool isInited;

	private LevelClearDialogParam currentParam;

	/// <summary>
	/// Diamonds granted for a rewarded video: the server "watch_ad_bonus" value, or 25 when no
	/// "level" trigger exists.
	/// </summary>
	private int diamondsBonus;

	/// <summary>
	/// Entry pop-in tween of the buttons. KillTween kills it together with watchSeq.
	/// </summary>
	private Sequence tweener;

	/// <summary>
	/// Endless attention pulse started after tweener completes. SetLoops(-1) means it runs until
	/// KillTween kills it.
	/// </summary>
	private Sequence watchSeq;

	/// <summary>
	/// Set once the reward animation starts. It makes PlayCollectDiamondAnim run only once and
	/// stops ContinueAndClose from closing the dialog during the animation.
	/// </summary>
	private bool isShowRewardAnim;

	/// <summary>
	/// Set by OnVideoReward. OnVideoClosed checks it so that closing a video without a reward
	/// grants nothing.
	/// </summary>
	private bool isGetReward;

	private bool isShowVIPButton;

	protected override void OnDestroy()
	{
		Cleanup();
		base.OnDestroy();
	}

	/// <summary>
	/// Runs the teardown at most once per setup because of the isInited check, so the calls from
	/// DoClose and later from OnDestroy don't double-unsubscribe.
	/// </summary>
	private void Cleanup()
	{
		if (isInited)
		{
			isInited = false;
			KillTween();
			Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("levelVideoRewarded", OnVideoReward);
			Reg.EventDispatcher.RemoveEventListener<AppEvent>("levelVideoClosed", OnVideoClosed);
			Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("supplyVideoRewarded", OnVideoReward);
			Reg.EventDispatcher.RemoveEventListener<AppEvent>("supplyVideoClosed", OnVideoClosed);
			watchADButton.onClick.RemoveAllListeners();
		}
	}

	/// <summary>
	/// Both the level and supply video scenes route to the same two handlers, because OnWatchClick
	/// may start either one.
	/// </summary>
	protected override void OnShow()
	{
		base.OnShow();
		if (!isInited)
		{
			isInited = true;
			currentParam = (base.dialogParam as LevelClearDialogParam);
			Reg.EventDispatcher.AddEventListener<AppEvent<string>>("levelVideoRewarded", OnVideoReward);
			Reg.EventDispatcher.AddEventListener<AppEvent>("levelVideoClosed", OnVideoClosed);
			Reg.EventDispatcher.AddEventListener<AppEvent<string>>("supplyVideoRewarded", OnVideoReward);
			Reg.EventDispatcher.AddEventListener<AppEvent>("supplyVideoClosed", OnVideoClosed);
			JSONNode serverTrigger = MonoSingleton<ConfigController>.Instance.GetServerTrigger("level");
			diamondsBonus = ((serverTrigger == null) ? 25 : serverTrigger["watch_ad_bonus"].AsInt);
			diamondBonusText.text = diamondsBonus + string.Empty;
			continueButton.gameObject.SetActive(false);
			watchADButton.gameObject.SetActive(false);
			noThanksText.gameObject.SetActive(false);
			isShowVIPButton = UserStrategy.IsShowLevelClearVIPEntry();
			// The tap button stays disabled unless ShowButtons picks the plain continue branch.
			tapButton.interactable = false;
			showFloatVideoAd();
			ReportHelper.LevelClear("show", string.Empty);
			FirebaseAnalyticsUtil.recordUserBehavior("Finish_show");
			AppInterstialAd.ShowInterstialAd(currentParam.CurrentLevelOrdinal);
		}
	}

	/// <summary>
	/// Worked example: 5 levels with ordinal 23 (23 % 20 = 3, within 1..5) gives modeDotSpace 143
	/// and firstOffset (-(6*60) - 143) * 0.5 = -251.5. The dots then sit at x = -191.5 through
	/// 48.5, and the mode dot at 300 - 251.5 + 71.5 + 30 = 150. Without the mode dot, firstOffset
	/// is -180 and the dots land at -120..120, centred.
	/// </summary>
	public void OnShowCompleted()
	{
		float dotSpacing = 60f;
		float modeDotSpace = 0f;
		if (currentParam.CurrentLevelOrdinal % 20 > 0 && currentParam.CurrentLevelOrdinal % 20 < 6)
		{
			modeDotSpace = 143f;
		}
		float firstOffset = -(currentParam.NumberOfLevelsInChapter + 1) * dotSpacing - modeDotSpace;
		firstOffset *= 0.5f;
		Sequence sequence = DOTween.Sequence();
		for (int i = 1; i <= currentParam.NumberOfLevelsInChapter; i++)
		{
			LevelDot levelDot = UnityEngine.Object.Instantiate(levelDotPrefab);
			levelDot.myRectTransform.SetParent(dotsContainerTransform, false);
			levelDot.myRectTransform.anchoredPosition = new Vector2(i * dotSpacing + firstOffset, 0f);
			// Levels before the current one are lit, the current one is lit with its second flag
			// set, and later ones stay unlit.
			if (i < currentParam.CurrentLevel)
			{
				levelDot.Lighten(true, false);
			}
			else if (i == currentParam.CurrentLevel)
			{
				levelDot.Lighten(true, true);
			}
			else
			{
				levelDot.Lighten(false, false);
			}
			// A scale of (0,0,1) makes the dot invisible in x and y so the tween can grow it. The
			// first dot Appends and the rest Join, so all dots scale up together.
			levelDot.myRectTransform.localScale = Vector3.forward;
			if (i == 1)
			{
				sequence.Append(levelDot.myRectTransform.DOScale(Vector3.one, 0.25f));
			}
			else
			{
				sequence.Join(levelDot.myRectTransform.DOScale(Vector3.one, 0.25f));
			}
		}
		if (modeDotSpace > 0f)
		{
			PlayModeDot playModeDot = UnityEngine.Object.Instantiate(playModeDotPrefab);
			playModeDot.setPlayMode(Reg.curTriedModeNum);
			playModeDot.myRectTransform.SetParent(dotsContainerTransform, false);
			playModeDot.myRectTransform.anchoredPosition = new Vector2(currentParam.NumberOfLevelsInChapter * dotSpacing + firstOffset + modeDotSpace / 2f + 30f, 0f);
			playModeDot.myRectTransform.localScale = Vector3.forward;
			sequence.Join(playModeDot.myRectTransform.DOScale(Vector3.one, 0.25f));
		}
		// The buttons only appear after the dot animation finishes.
		sequence.OnComplete(ShowButtons);
	}

	private void ShowButtons()
	{
		continueButton.transform.localScale = Vector3.forward;
		watchADButton.transform.localScale = Vector3.forward;
		noThanksText.transform.localScale = Vector3.forward;
		vipButton.transform.localScale = Vector3.forward;
		tweener = DOTween.Sequence();
		// Raises the stored levelProgress only when this ordinal is new. A level at or below the
		// stored progress is reported as a replay instead.
		int currentLevelOrdinal = currentParam.CurrentLevelOrdinal;
		bool canWatchAd = false;
		if (CPlayerPrefs.GetInt("levelProgress", 0) < currentLevelOrdinal)
		{
			CPlayerPrefs.SetInt("levelProgress", currentLevelOrdinal);
		}
		else
		{
			ReportHelper.LevelClear("replay", string.Empty);
		}
		// An ad is offered only if the strategy allows it and either the level ad or the supply ad
		// is ready. Otherwise a supply ad load is requested and this screen falls back to the VIP
		// or continue branch.
		if (UserStrategy.ShouldShowLevelRewardAD(currentLevelOrdinal))
		{
			if (AppHintRewardAd.LevelAd.IsLoadedWhenShow() || AppHintRewardAd.SupplyAd.IsLoaded())
			{
				canWatchAd = true;
				coinGroup.gameObject.SetActive(true);
				coinGroup.Init(CurrencyController.GetBalance());
				ReportHelper.LevelClear("show_ad", string.Empty);
			}
			else
			{
				AppHintRewardAd.SupplyAd.LoadAd();
			}
		}
		if (canWatchAd)
		{
			continueButton.gameObject.SetActive(false);
			vipButton.gameObject.SetActive(false);
			watchADButton.gameObject.SetActive(true);
			noThanksText.gameObject.SetActive(true);
			tweener.Append(watchADButton.transform.DOScale(Vector3.one, 0.3f));
			tweener.Join(noThanksText.transform.DOScale(Vector3.one, 0.3f));
			tweener.OnComplete(delegate
			{
				watchSeq = DOTween.Sequence();
				watchSeq.AppendInterval(0.8f);
				watchSeq.Append(watchADButton.transform.DOScale(Vector3.one * 1.2f, 0.2f));
				watchSeq.Append(watchADButton.transform.DOScale(Vector3.one * 0.9f, 0.2f));
				watchSeq.Append(watchADButton.transform.DOScale(Vector3.one, 0.1f));
				watchSeq.SetLoops(-1);
			});
		}
		else if (isShowVIPButton)
		{
			vipButton.gameObject.SetActive(true);
			continueButton.gameObject.SetActive(false);
			watchADButton.gameObject.SetActive(false);
			noThanksText.gameObject.SetActive(true);
			tweener.Append(vipButton.transform.DOScale(Vector3.one, 0.3f));
			tweener.Join(noThanksText.transform.DOScale(Vector3.one, 0.3f));
			tweener.OnComplete(delegate
			{
				watchSeq = DOTween.Sequence();
				watchSeq.AppendInterval(0.8f);
				watchSeq.Append(vipButton.transform.DOScale(Vector3.one * 1.2f, 0.2f));
				watchSeq.Append(vipButton.transform.DOScale(Vector3.one * 1f, 0.2f));
				watchSeq.AppendInterval(0.1f);
				watchSeq.Append(vipButton.gameObject.transform.DOScale(1.1f, 0.2f));
				watchSeq.Append(vipButton.gameObject.transform.DOScale(1f, 0.2f));
				watchSeq.AppendInterval(0.1f);
				watchSeq.SetLoops(-1);
			});
		}
		else
		{
			// Only this branch enables tapButton. The continue button is centred horizontally,
			// widened to 490 and given the watch button's sprite and sprite states.
			continueButton.gameObject.SetActive(true);
			watchADButton.gameObject.SetActive(false);
			noThanksText.gameObject.SetActive(false);
			tapButton.interactable = true;
			tweener.Append(continueButton.transform.DOScale(Vector3.one, 0.3f));
			RectTransform component = continueButton.GetComponent<RectTransform>();
			Vector2 anchoredPosition = component.anchoredPosition;
			component.anchoredPosition = new Vector2(0f, anchoredPosition.y);
			component.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 490f);
			continueButton.image.sprite = watchADButton.image.sprite;
			continueButton.spriteState = watchADButton.spriteState;
		}
		ShowParticles();
	}

	private void ShowParticles()
	{
		if (null != systemBule)
		{
			systemBule.Play();
		}
		if (null != systemGreen)
		{
			systemGreen.Play();
		}
		if (null != systemYellow)
		{
			systemYellow.Play();
		}
		if (null != systemDiamond)
		{
			systemDiamond.Play();
		}
	}

	public void OnNoThxsClick()
	{
		ContinueAndClose();
		UserBehaviorUtil.TrackUserBehavior("level_clear", "no_thxs", UserBehaviorUtil.GetLevelName(currentParam.CurrentChapter.ToString(), currentParam.CurrentLevelOrdinal.ToString()));
		FirebaseAnalyticsUtil.recordUserBehavior("Finish_no_thxs");
	}

	public void OnContinueClick()
	{
		ContinueAndClose();
		UserBehaviorUtil.TrackUserBehavior("level_clear", "continue", UserBehaviorUtil.GetLevelName(currentParam.CurrentChapter.ToString(), currentParam.CurrentLevelOrdinal.ToString()));
		FirebaseAnalyticsUtil.recordUserBehavior("Finish_continue");
	}

	public void OnVIPButtonClick()
	{
		VIPDialogParam param = new VIPDialogParam("level_clear");
		MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.VIPDialog, DialogShow.OVER_CURRRENT, param);
		FirebaseAnalyticsUtil.recordUserBehavior("Finish_vip_btn_click");
	}

	/// <summary>
	/// Does nothing while the reward animation runs, since PlayCollectDiamondAnim closes the dialog
	/// itself.
	/// </summary>
	private void ContinueAndClose()
	{
		if (!isShowRewardAnim)
		{
			Close();
			Reg.EventDispatcher.DispatchEvent("clearDialogClosed");
		}
	}

	/// <summary>
	/// Disables the button so the video can't be requested twice. The "level_clear" scene is used
	/// when the level ad is ready, otherwise "supply"; OnVideoReward accepts both.
	/// </summary>
	public void OnWatchClick()
	{
		watchADButton.interactable = false;
		string scene = (AppHintRewardAd.LevelAd.IsLoadedWhenShow() ? "level_clear" : "supply");
		MonoSingleton<VideoController>.Instance.TryLookVideo(scene);
		ReportHelper.LevelClear("watch_ad", string.Empty);
		UserBehaviorUtil.TrackUserBehavior("level_clear", "watch_video", UserBehaviorUtil.GetLevelName(currentParam.CurrentChapter.ToString(), currentParam.CurrentLevelOrdinal.ToString()));
		FirebaseAnalyticsUtil.recordUserBehavior("Finish_double_click");
		if (UserStrategy.isDoubleAdLogEnable())
		{
			PlatformUtils.RecordAppEvent("fb_mobile_search");
		}
		FirebaseAnalyticsUtil.recordUserBehavior("finish_video");
	}

	/// <summary>
	/// Ignores rewards for other scenes, because the supply events may also be raised for videos
	/// shown elsewhere.
	/// </summary>
	private void OnVideoReward(AppEvent<string> evt)
	{
		if (evt.data == "level_clear" || evt.data == "supply")
		{
			continueButton.gameObject.SetActive(false);
			watchADButton.gameObject.SetActive(false);
			noThanksText.gameObject.SetActive(false);
			isGetReward = true;
			UserStrategy.RecordVideoAdWatchTimes();
		}
	}

	private void OnVideoClosed(AppEvent evt)
	{
		if (isGetReward)
		{
			// Waits 0.05 seconds after the video closes before starting the animation.
			Timer.Schedule(0.05f, delegate
			{
				PlayCollectDiamondAnim();
			});
		}
	}

	/// <summary>
	/// Credits the balance before the animation, then moves a copy of the diamond image to the
	/// original's position over three times the dialog duration. On arrival it updates the coin
	/// counter, destroys the copy after a 0.3-second no-op tween delay, closes the dialog and
	/// dispatches clearDialogClosed.
	/// </summary>
	private void PlayCollectDiamondAnim()
	{
		if (!isShowRewardAnim)
		{
			isShowRewardAnim = true;
			CurrencyController.ChangeBalanceBy(diamondsBonus, true);
			ReportHelper.BalanceChange("level_clear_ad", diamondsBonus);
			PlatformUtils.ReportDebugEvent("level", "watch_ad_bonus", $"{diamondsBonus}");
			GameObject animObj = UnityEngine.Object.Instantiate(diamondImage, base.transform);
			animObj.transform.localPosition = Vector3.zero;
			animObj.transform.SetParent(diamondImage.transform);
			animObj.transform.DOLocalMove(Vector3.zero, duration * 3f).OnComplete(delegate
			{
				coinGroup.SetAmountDur(CurrencyController.GetBalance(), 0.3f);
				animObj.transform.DOScaleZ(1f, 0f).SetDelay(0.3f).OnComplete(delegate
				{
					UnityEngine.Object.Destroy(animObj);
				});
				Close();
				Reg.EventDispatcher.DispatchEvent("clearDialogClosed");
			});
			SoundHelper.PlaySound("DiamandCollect");
		}
	}

	/// <summary>
	/// Besides tweens, this clears all four particle systems, skipping any left unassigned.
	/// </summary>
	private void KillTween()
	{
		if (null != systemBule)
		{
			systemBule.Clear();
		}
		if (null != systemGreen)
		{
			systemGreen.Clear();
		}
		if (null != systemYellow)
		{
			systemYellow.Clear();
		}
		if (null != systemDiamond)
		{
			systemDiamond.Clear();
		}
		watchSeq?.Kill();
		watchSeq = null;
		tweener?.Kill();
		tweener = null;
	}

	/// <summary>
	/// Cleanup runs before the base close, so listeners and looping tweens are gone before the
	/// dialog hides.
	/// </summary>
	protected override void DoClose()
	{
		Cleanup();
		hideFloatVideoAd();
		base.DoClose();
	}

	/// <summary>
	/// The float video ad is shown only when the strategy allows it and the param supplies one.
	/// hideFloatVideoAd hides it on close whenever one is set.
	/// </summary>
	private void showFloatVideoAd()
	{
		if (UserStrategy.IsShowFloatAd() && currentParam.FloatVideoAd != null)
		{
			currentParam.FloatVideoAd.ShowAtRandomPosition(currentParam.FloatVideoAdPositions);
		}
	}

	private void hideFloatVideoAd()
	{
		if (currentParam.FloatVideoAd != null)
		{
			currentParam.FloatVideoAd.Hide();
		}
	}
}
