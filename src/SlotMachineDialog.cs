/*
 * Runs a slot-machine reward: each reel is told one decimal digit of the bonus, a spin scrolls all
 * reels while a light chase plays, and claiming credits the bonus. OnShow sets up reels, lights
 * and buttons once, then connects the button listeners only after the fade-in. When the last reel
 * reports completion, the timer stops and the spin button is replaced by the claim button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlotMachineDialogParam : IDialogParam
{
	public SlotMachineDialogParam(string title, string message, int bonusDiamonds, string eventName = null)
	{
		Title = title;
		Message = message;
		BonusDiamonds = bonusDiamonds;
		EventName = eventName;
	}

	public string Title { get; private set; }
	public string Message { get; private set; }
	public int BonusDiamonds { get; private set; }
	public string EventName { get; private set; }
}

public class SlotMachineDialog : Dialog
{
	[SerializeField] CanvasGroup canvasGroup;
	[SerializeField] Text titleText;
	[SerializeField] Text messageText;
	[SerializeField] Button spinButton;
	[SerializeField] Button claimButton;
	[SerializeField] Image[] bigLights;
	[SerializeField] SmallLight[] outerSmallLights;
	[SerializeField] SmallLight[] innerSmallLights;
	[SerializeField] Reel[] reels;
	[SerializeField] FrameTimer frameTimer;

	bool isInited = false;
	int currLightIndex = 0;
	int reelAnimCompletedCount = 0;

	SlotMachineDialogParam currentParam;

	protected override void OnShow()
	{
		base.OnShow();

		currentParam = dialogParam as SlotMachineDialogParam;

		if ( !isInited )
		{
			isInited = true;
			spinButton.onClick.RemoveAllListeners();
			claimButton.onClick.RemoveAllListeners();

			titleText.text = currentParam.Title;
			messageText.text = currentParam.Message;
			// Digits go least-significant first, so reels[0] shows the ones digit. With 250 and 3
			// reels, the reels get 0, 5 and 2; any digits beyond the reel count are not shown.
			int targetValueRemaining = currentParam.BonusDiamonds;
			for ( var i = 0; i < reels.Length; i++ )
			{
				reels[i].OnReelAnimCompleted = OnReelAnimCompleted;
				reels[i].SetTargetValue(targetValueRemaining % 10);
				targetValueRemaining /= 10;
			}

			spinButton.gameObject.SetActive(true);
			claimButton.gameObject.SetActive(false);

			foreach ( var l in bigLights )
				l.gameObject.SetActive(false);

			// The outer and inner rings start out of phase: even outer lights and odd inner lights
			// are on.
			for ( var i = 0; i < outerSmallLights.Length; ++i )
			{
				if ( i % 2 == 0 )
					outerSmallLights[ i ].Show(false);
				else
					outerSmallLights[ i ].Hide(false);
			}

			for ( var i = 0; i < innerSmallLights.Length; ++i )
			{
				if ( i % 2 == 0 )
					innerSmallLights[ i ].Hide(false);
				else
					innerSmallLights[ i ].Show(false);
			}

			frameTimer.onFrameUpdated = OnBigLightAnim;

			canvasGroup.alpha = 0;
			// Buttons get their listeners only after the 0.25 s fade, so taps during the fade do
			// nothing.
			canvasGroup.DOFade(1, 0.25f).OnComplete(OnTweenCallback);
		}
	}

	private void OnTweenCallback()
	{
		spinButton.onClick.AddListener(OnSpinButtonClick);
		claimButton.onClick.AddListener(OnClaimButtonClick);
	}

	void OnReelAnimCompleted(Reel reel)
	{
		++reelAnimCompletedCount;
		if ( reelAnimCompletedCount >= reels.Length )
		{
			frameTimer.Stop();
			spinButton.gameObject.SetActive(false);
			claimButton.gameObject.SetActive(true);
		}

		// Maps the reel's index onto sounds 0 to 5 counted back from the last slot. With 3 reels,
		// an index of 2 gives 2 - 3 + 6 = 5; any result outside 0 to 5 plays no sound.
		var s = reel.index - reels.Length + 6;
		if ( s >= 0 && s <= 5 )
			SoundHelper.PlaySoundEffect($"score_collect_{s}");
	}

	void OnBigLightAnim(float time)
	{
		// Lights a three-lamp window at alphas 0.2, 0.6 and 1 and turns the rest off. With 8 lamps
		// and index 7, lamps 7, 0 and 1 are lit, so the window wraps around.
		for ( var i = 0; i < bigLights.Length; ++i )
		{
			if ( i == currLightIndex )
			{
				bigLights[ i ].gameObject.SetActive(true);
				bigLights[ i ].SetAlpha(0.2f);
			}
			else if ( i == ( currLightIndex + 1 ) % bigLights.Length )
			{
				bigLights[ i ].gameObject.SetActive(true);
				bigLights[ i ].SetAlpha(0.6f);
			}
			else if ( i == ( currLightIndex + 2 ) % bigLights.Length )
			{
				bigLights[ i ].gameObject.SetActive(true);
				bigLights[ i ].SetAlpha(1);
			}
			else
				bigLights[ i ].gameObject.SetActive(false);
		}

		++currLightIndex;
		currLightIndex %= bigLights.Length;
	}

	public void OnSpinButtonClick()
	{
		spinButton.interactable = false;
		foreach ( var reel in reels )
			reel.Scroll();
		frameTimer.Play();
	}

	public void OnClaimButtonClick()
	{
		// The bonus is credited after Close is called. If an event name was given, the same amount
		// is also sent with that event.
		claimButton.interactable = false;
		Close();
		CurrencyController.ChangeBalanceBy(currentParam.BonusDiamonds, false);
		if ( !string.IsNullOrEmpty(currentParam.EventName) )
			Reg.EventDispatcher.DispatchEventWith(currentParam.EventName, currentParam.BonusDiamonds);
	}
}
