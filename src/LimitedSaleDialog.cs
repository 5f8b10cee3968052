/*
 * Shows a timed sale offer from a LimitedSaleDialogParam: OnShow fills the texts, starts the
 * countdown and runs a fade plus a spring scale from 0.8 to 1. A successful payment for a sale SKU
 * closes the dialog. The payment listener is added in Awake and removed by Cleanup, which runs at
 * most once per instance through isCleaned, whether reached from DoClose or OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Immutable bundle of the SKU, the countdown seconds and the optional texts. A null or empty title
/// keeps the prefab's title, and empty description or message fields display as blank.
/// </summary>
public class LimitedSaleDialogParam : IDialogParam
{
	public SkuInfo SkuInfo
	{
		get;
		private set;
	}

	public float Time
	{
		get;
		private set;
	}

	public string Description
	{
		get;
		private set;
	}

	public string Message
	{
		get;
		private set;
	}

	public string Title
	{
		get;
		private set;
	}

	public LimitedSaleDialogParam(SkuInfo info, float time, string description, string message, string title)
	{
		SkuInfo = info;
		Time = time;
		Description = description;
		Message = message;
		Title = title;
	}
}
public class LimitedSaleDialog : Dialog
{
	public GameObject mainPanel;

	public CanvasGroup canvasGroup;

	public Text titleText;

	public Text priceText;

	public Text originalDiamondText;

	public Text diamondText;

	public Text extraText;

	public Text timeText;

	public Text descriptionText;

	public Text contentText;

	public CountDown countDown;

	private LimitedSaleDialogParam currentParam;

	private bool isCleaned;

	/// <summary>
	/// The listener is registered here rather than in OnShow, so it exists for the whole life of
	/// the object until Cleanup.
	/// </summary>
	private void Awake()
	{
		springAction = GetComponent<SpringAction>();
		countDown.OnTick = OnCountDown;
		Reg.EventDispatcher.AddEventListener<AppEvent<string>>("paymentSuccessed", OnPaymentSuccessed);
	}

	protected override void OnDestroy()
	{
		Cleanup();
		base.OnDestroy();
	}

	protected override void OnShow()
	{
		base.OnShow();
		SoundHelper.Open();
		currentParam = (base.dialogParam as LimitedSaleDialogParam);
		PlatformUtils.ReportEvent("shop_sale", "show_sale", "limited");
		SetInfo(currentParam.SkuInfo, currentParam.Time);
		if (!string.IsNullOrEmpty(currentParam.Title))
		{
			titleText.text = currentParam.Title;
		}
		descriptionText.text = string.IsNullOrEmpty(currentParam.Description) ? string.Empty : currentParam.Description;
		contentText.text = string.IsNullOrEmpty(currentParam.Message) ? string.Empty : currentParam.Message;
		canvasGroup.alpha = 0f;
		canvasGroup.DOFade(1f, duration);
		// Each spring update writes its value into the panel's x and y scale, easing it from 0.8
		// to 1.
		springAction.OnUpdate = OnTweenCallback;
		springAction.SetCurrentAndEndValue(0.8f, 1f);
	}

	private void OnTweenCallback(Spring spring)
	{
		float currentValue = spring.GetCurrentValue();
		mainPanel.transform.localScale = new Vector3(currentValue, currentValue, 1f);
	}

	/// <summary>
	/// Uses the store's localized price when there is one, else formats Price with two decimals
	/// (4.99 becomes "$4.99"). An Extra of 50 shows as "50%" over "Extra".
	/// </summary>
	public void SetInfo(SkuInfo info, double time)
	{
		string skuPrice = PlatformUtils.GetSkuPrice(info.Pack);
		if (string.IsNullOrEmpty(skuPrice))
		{
			priceText.text = $"${info.Price:F2}";
		}
		else
		{
			priceText.text = skuPrice;
		}
		extraText.text = string.Format("{0}%\nExtra", info.Extra);
		originalDiamondText.text = $"{info.OriginalDiamond}";
		diamondText.text = $"{info.Diamond}";
		countDown.StartCountDown(time);
	}

	/// <summary>
	/// Clamps negative remaining time to zero so the label never shows a negative value.
	/// </summary>
	private void OnCountDown(double time)
	{
		if (time < 0.0)
		{
			time = 0.0;
		}
		timeText.text = DateTimeUtil.FormatTime(time);
	}

	private void OnPaymentSuccessed(AppEvent<string> evt)
	{
		if (MonoSingleton<PaymentController>.Instance.IsSaleSku(evt.data))
		{
			Close();
		}
	}

	public void OnBuyButtonClick()
	{
		SoundHelper.Button();
		PlatformUtils.ReportEvent("shop_sale", "click_sku", currentParam.SkuInfo.Pack);
		MonoSingleton<PaymentController>.Instance.GotoPayment(currentParam.SkuInfo.Pack, "shop_sale");
	}

	public void OnCloseButtonClick()
	{
		SoundHelper.Close();
		Close();
	}

	protected override void DoClose()
	{
		Cleanup();
		base.DoClose();
	}

	private void Cleanup()
	{
		if (!isCleaned)
		{
			isCleaned = true;
			countDown.StopCountDown();
			Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("paymentSuccessed", OnPaymentSuccessed);
		}
	}
}
