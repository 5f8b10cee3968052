/*
 * Shows a confirmation dialog that lets the player spend diamonds to jump to a target level or
 * continue without skipping. Listener setup and the intro animation run only on the first OnShow.
 * Either path ends in Continue, which closes the dialog and raises "clearDialogClosed"; on a
 * successful skip this happens after the jump animation calls back.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class SkipLevelDialogParam : IDialogParam
{
	public SkipLevelDialogParam(int levelOrdinal, int targetLevel, int diamonds)
	{
		CurrentLevelOrdinal = levelOrdinal;
		TargetLevel = targetLevel;
		CostDiamonds = diamonds;
	}

	public int CurrentLevelOrdinal { get; private set; }
	public int TargetLevel { get; private set; }
	public int CostDiamonds { get; private set; }
}

[RequireComponent(typeof(SpringAction))]
public class SkipLevelDialog : Dialog
{
	[SerializeField] CanvasGroup canvasGroup;
	[SerializeField] GameObject panel;
	[SerializeField] CoinGroup coinGroup;
	[SerializeField] Text tipText;
	[SerializeField] Text targetLevelText;
	[SerializeField] Text costText;


	SkipLevelDialogParam param;
	private bool isInited;

	private void Awake()
	{
		springAction = GetComponent<SpringAction>();
	}

	protected override void OnShow()
	{
		base.OnShow();
		// Guards against a repeated OnShow adding the currency listener twice; OnDestroy removes
		// it only when this block has run.
		if ( !isInited )
		{
			isInited = true;
			SoundHelper.Open();
			Reg.EventDispatcher.AddEventListener<AppEvent<float>>("animateCurrency", OnAnimateCurrency);

			param = dialogParam as SkipLevelDialogParam;
			canvasGroup.alpha = 0;
			canvasGroup.DOFade(1, duration);
			springAction.OnUpdate = OnTweenCallback;
			springAction.SetCurrentAndEndValue(0.8f, 1, true);
			UpdateViewInfo();
			FirebaseAnalyticsUtil.recordUserBehavior("Skip_level_show");
		}
	}

	protected override void OnDestroy()
	{
		if ( isInited )
		{
			isInited = false;
			Reg.EventDispatcher.RemoveEventListener<AppEvent<float>>("animateCurrency", OnAnimateCurrency);
		}

		base.OnDestroy();
	}


	void OnAnimateCurrency(AppEvent<float> evt)
	{
		coinGroup.SetAmountDur(CurrencyController.GetBalance(), evt.data);
	}

	private void OnTweenCallback(Spring spring)
	{
		var value = spring.GetCurrentValue();
		panel.transform.localScale = new Vector3(value, value, 1);
	}

	void UpdateViewInfo()
	{
		coinGroup.Init(CurrencyController.GetBalance());
		tipText.text = string.Format("Jump to Level {0} by using", param.TargetLevel);
		costText.text = string.Format("{0}", param.CostDiamonds);
		targetLevelText.text = "Level " + param.TargetLevel;
	}

	public void OnNextLevelClicked()
	{
		PlatformUtils.ReportEvent("skip_level", "cancel", string.Format("{0}-{1}",
			param.CostDiamonds, param.TargetLevel));
		Continue();
		FirebaseAnalyticsUtil.recordUserBehavior("Skip_level_continue");
	}

	public void OnSkipLevelClicked()
	{
		// If the player cannot afford the skip, the shop opens over this dialog with the HINT
		// source and this dialog stays open.
		if ( CurrencyController.GetBalance() < param.CostDiamonds )
		{
			PlatformUtils.ReportEvent("skip_level", "fail", string.Format("{0}-{1}",
				param.CostDiamonds, param.TargetLevel));
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.Shop, DialogShow.OVER_CURRRENT,
				ShopDialogParam.HINT);
		}
		else
		{
			// The diamonds are deducted and the level ordinal is set before the jump animation
			// opens. The animation receives Continue, so this dialog closes only after the
			// animation finishes.
			CurrencyController.ChangeBalanceBy(-param.CostDiamonds, true);
			ReportHelper.BalanceChange("skip_level", -param.CostDiamonds);
			PlatformUtils.ReportEvent("skip_level", "success", string.Format("{0}-{1}",
				param.CostDiamonds, param.TargetLevel));
			PlatformUtils.ReportDebugEvent("skip_level", "cost_diamonds", string.Format("{0}-{1}",
				param.CostDiamonds, param.TargetLevel));
			coinGroup.SetAmountDur(CurrencyController.GetBalance(), 0.3f);

			MonoSingleton<LevelController>.Instance.SetCurrentLevelOrdinal(param.TargetLevel);

			canvasGroup.DOFade(0, 0.1f);

			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.JumpLevelAnimDialog, DialogShow.OVER_CURRRENT,
				new JumpLevelAnimDialogParam(param.CurrentLevelOrdinal, param.TargetLevel, Continue));
		}

		// Reported on every click, whether the skip succeeded or sent the player to the shop.
		PlatformUtils.ReportEvent("skip_level", param.CurrentLevelOrdinal.ToString(), "click");
		FirebaseAnalyticsUtil.recordUserBehavior("Skip_level_jump");
	}

	void Continue()
	{
		Close();
		Reg.EventDispatcher.DispatchEvent("clearDialogClosed");
	}
}
