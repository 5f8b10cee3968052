/*
 * Builds and runs the shop dialog, which has a column of one-time offers, an optional sale or VIP
 * card, diamond packs and a watch-ad button. Awake subscribes to payment, currency and video
 * events, and Cleanup removes those subscriptions. OnShow runs Setup, which rebuilds every section
 * from the payment and sale controllers and positions each section by hand. Button clicks send a
 * SKU to the payment controller and report it under the source taken from the dialog parameter. A
 * successful payment can trigger another Setup, and a rewarded video credits diamonds, which the
 * player collects through a fly-to-counter animation.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SpringAction))]
public class ShopDialog : Dialog
{
	[SerializeField] GameObject mainPanel;
	[SerializeField] CanvasGroup canvasGroup;
	[SerializeField] RectTransform specialOfferContainerParent;
	[SerializeField] RectTransform specialOfferContainer;
	[SerializeField] RectTransform eventContainerParent;
	[SerializeField] RectTransform eventContainer;
	[SerializeField] RectTransform lineRectTransform;
	[SerializeField] RectTransform itemsContainer;
	[SerializeField] CoinGroup coinGroup;
	[SerializeField] GameObject diamondImage;
	[SerializeField] GameObject rewardImage;
	[SerializeField] Text eventTitleText;
	[SerializeField] SpecialOfferItem specialOfferItemPrefab;
	[SerializeField] ShopPrefabTuple itemPrefabTuple;
	[SerializeField] CardItem cardItem;
	[SerializeField] Transform contentTransform;
	[SerializeField] LayoutElement scrollLayoutElement;
	[SerializeField] LayoutElement viewPortLayoutElement;
	[SerializeField] LayoutElement contentLayoutElement;

	List<ShopItem> goodsItems = new List<ShopItem>();
	List<SpecialOfferItem> specialOfferItems = new List<SpecialOfferItem>();
	GameObject watchAd = null;
	/// <summary>
	/// Set from the dialog parameter in OnShow; every click and payment report reads its Source, so
	/// the parameter must be a ShopDialogParam.
	/// </summary>
	ShopDialogParam currentSource;
	private bool isCleaned = false;
	/// <summary>
	/// Read once in Awake, so a Setup run later still uses this value until OnVideoLoaded shows the
	/// button.
	/// </summary>
	private bool canWatchAd;

	void Awake()
	{
		springAction = GetComponent<SpringAction>();
		// Ad availability is sampled once here for the watch-ad button; the video listeners are
		// added either way, so an ad that loads later still shows it.
		canWatchAd = AppHintRewardAd.Instance.IsLoadedWhenShow();

		Reg.EventDispatcher.AddEventListener<AppEvent<string>>("paymentSuccessed", OnPaymentSuccessed);
		Reg.EventDispatcher.AddEventListener<AppEvent<float>>("animateCurrency", OnAnimateCurrency);
		Reg.EventDispatcher.AddEventListener<AppEvent>("videoLoaded", OnVideoLoaded);
		Reg.EventDispatcher.AddEventListener<AppEvent<string>>("videoRewarded", OnVideoRewarded);
		Reg.EventDispatcher.AddEventListener<AppEvent>("videoClosed", OnVideoClose);
	}


	/// <summary>
	/// Passing false skips the sale/VIP section, which then stays hidden. OnPaymentSuccessed uses
	/// this after a special SKU is bought.
	/// </summary>
	void Setup(bool shouldCheckEvent = true)
    {
		// Setup can run more than once per dialog, so listeners from the previous build are
		// dropped before the containers are repopulated.
		specialOfferItems.ForEach(x => x.toggleButton.onClick.RemoveAllListeners());
		specialOfferItems.Clear();

		goodsItems.ForEach(x => x.toggleButton.onClick.RemoveAllListeners());
		goodsItems.Clear();

		specialOfferContainer.DetachChildren();
		eventContainer.DetachChildren();
		itemsContainer.DetachChildren();

		//special offer
		var oneTimeOffers = MonoSingleton<PaymentController>.Instance.GetAvailableOneTimeOfferSkuInfos();
		bool hasOffers;
		if ( oneTimeOffers == null || oneTimeOffers.Count == 0 )
		{
			hasOffers = false;
		}
		else
		{
			hasOffers = true;
			foreach ( var info in oneTimeOffers )
			{
				var item = Instantiate(specialOfferItemPrefab);
				item.SetInfo(info);
				item.transform.SetParent(specialOfferContainer, false);
				// item is declared inside the loop body, so each listener captures its own offer's
				// pack.
				item.toggleButton.onClick.AddListener(() => OnSpecialOfferButtonClick(item.skuInfo.Pack));
				specialOfferItems.Add(item);
			}
		}

		specialOfferContainerParent.gameObject.SetActive(hasOffers);

	    //event
	    bool isEvent;
	    // The sale takes priority over the VIP entry, and only one of them fills the event
	    // container.
	    if ( shouldCheckEvent )
	    {
		    var hasSaleEvent = MonoSingleton<SaleController>.Instance.CheckSaleConditions(true) &&
		                       MonoSingleton<SaleController>.Instance.SaleContext != null &&
		                       MonoSingleton<SaleController>.Instance.SaleContext.IsActive();
		    if ( hasSaleEvent )
		    {
			    isEvent = true;
			    eventTitleText.text = "Limited Sale";
			    var context = MonoSingleton<SaleController>.Instance.SaleContext;

			    EventItem item_pref = null;
			    // The sale tag picks between the Christmas prefab and the regular event prefab;
			    // both are bound and wired the same way.
			    if ( MonoSingleton<SaleController>.Instance.IsChristmasSale(context.tag) )
			    {
				    item_pref = itemPrefabTuple.christmasEventItem;
			    }
			    else
			    {
				    item_pref = itemPrefabTuple.eventItem;
			    }
			    var item = Instantiate(item_pref);
			    item.SetInfo(context.skuInfo, context.GetTime());
			    item.transform.SetParent(eventContainer, false);
			    item.toggleButton.onClick.AddListener(() => OnDimondButtonClick(item.skuInfo.Pack));
		    }
		    else if ( UserStrategy.IsShowVIPEntry() )
		    {
			    isEvent = true;
			    eventTitleText.text = "VIP Membership";
			    eventTitleText.fontSize = 48;
			    var item = Instantiate(cardItem);
			    item.SetInfo();
			    item.transform.SetParent(eventContainer, false);
			    // Both the toggle and the card container open the VIP subscription, so a tap
			    // anywhere on the card buys it.
			    item.toggleButton.onClick.AddListener(() => OnCardButtonClick(PaymentController.GetVIPCardSku()));
			    item.container.onClick.AddListener(() => OnCardButtonClick(PaymentController.GetVIPCardSku()));
		    }
		    else
		    {
			    isEvent = false;
		    }
	    }
	    else
	    {
		    isEvent = false;
	    }
	    eventContainerParent.gameObject.SetActive(isEvent);

	    //diamond packages
	    var goodsPref = itemPrefabTuple.shopItem;
		// The diamond-pack list holds every SKU not flagged special, and its count drives the
		// content height below.
		var items = MonoSingleton<PaymentController>.Instance.SkuInfos.FindAll(x => !x.IsSpecial);
	    for ( int i = 0, count = items.Count; i < count; i++ )
	    {
		    var info = items[i];
		    var item = Instantiate(goodsPref);
		    item.SetInfo(info);
		    item.transform.SetParent(itemsContainer, false);
		    item.toggleButton.onClick.AddListener(() => OnDimondButtonClick(item.skuInfo.Pack));
	    }

	    //set layout
	    const float heightUnit = 210;
	    const float heightPadding = 30;
	    const float upPadding = 30;
	    float specialOfferHeightOffset = 0;
	    if ( hasOffers )
		{
			// Each offer takes 240 units (210 plus 30 padding), minus one trailing padding, plus
			// 130 for the header and 30 top padding. With 2 offers: 480 - 30 + 130 + 30 = 610.
			var heightOffset = oneTimeOffers.Count * (heightUnit + heightPadding) - heightPadding + 130 + upPadding;
			// Sections stack downward from the special-offer parent, so the event block sits 610
			// units below it in the two-offer example, or at the same spot when there are no
			// offers.
			eventContainerParent.anchoredPosition = specialOfferContainerParent.anchoredPosition + new Vector2(0,
				                                        -heightOffset);
			specialOfferHeightOffset += heightOffset;
		}
		else
		{
			eventContainerParent.anchoredPosition = specialOfferContainerParent.anchoredPosition;
		}

		if ( isEvent )
		{
			lineRectTransform.gameObject.SetActive(true);
			// The event block adds a fixed 460 units (410 + 30 + 20) before the divider line.
			var heightOffset = 410 + upPadding + 20;
			lineRectTransform.anchoredPosition = eventContainerParent.anchoredPosition + new Vector2(0, -heightOffset);
			specialOfferHeightOffset += heightOffset;
		}
		else if ( hasOffers )
		{
			lineRectTransform.gameObject.SetActive(true);
			lineRectTransform.anchoredPosition = eventContainerParent.anchoredPosition;
		}
		else
		{
			lineRectTransform.gameObject.SetActive(false);
			lineRectTransform.anchoredPosition = eventContainerParent.anchoredPosition;
		}

	    // The divider's visibility decides whether the pack grid stacks 90 units below it or
	    // resets to the origin.
	    if ( lineRectTransform.gameObject.activeSelf )
	    {
		    var heightOffset = 60 + upPadding;
		    itemsContainer.anchoredPosition = lineRectTransform.anchoredPosition + new Vector2(0, -heightOffset);
		    specialOfferHeightOffset += heightOffset;
	    }
	    else
	    {
		    itemsContainer.anchoredPosition = Vector2.zero;
	    }

		//content height
		specialOfferHeightOffset += items.Count * (heightUnit + heightPadding) + heightUnit + 20;
	    contentLayoutElement.preferredHeight = specialOfferHeightOffset;

		//scroll height
		float min, max;
		if ( isEvent )
		{
			// Candidate heights are 1510 (with event) or 1990 (without). Both exceed either cap,
			// so the scroll height always ends up as the cap.
			min = 5 * (heightUnit + heightPadding) - heightPadding + 340;
		}
		else
		{
			min = 7 * (heightUnit + heightPadding) - heightPadding + 340;
		}
		var maxHeight = 1100;
		// Wider screens, with an aspect of 0.75 or more such as 1536x2048, get the 900 cap;
		// narrower ones get 1100.
		if ((float)Screen.width / Screen.height >= 0.75 )
		{
			maxHeight = 900;
		}

		min = Mathf.Min(min, maxHeight);
	    scrollLayoutElement.preferredHeight = min;
	    viewPortLayoutElement.preferredHeight = min;

	    //影响最后宝石按钮位置
		watchAd = Instantiate(itemPrefabTuple.watchAdPref);
		watchAd.SetActive(true);
		watchAd.transform.SetParent(itemsContainer, false);

		if ( canWatchAd )
		{
			watchAd.SendMessage("ShowButton");
		}
		else
		{
			watchAd.SendMessage("HideButton");
		}

		coinGroup.Init(CurrencyController.GetBalance());
		// Resets the content's vertical world position so the list opens at its starting scroll
		// position.
		contentTransform.position = new Vector3(contentTransform.position.x, 0);

		FirebaseAnalyticsUtil.recordUserBehavior("Store_show");
	}

	protected override void OnDestroy()
	{
		Cleanup();
		base.OnDestroy();
	}

	/// <summary>
	/// Guarded by isCleaned because both DoClose and OnDestroy call it, and listeners should be
	/// removed only once.
	/// </summary>
	void Cleanup()
    {
		if ( isCleaned )
			return;
		isCleaned = true;

		specialOfferItems.ForEach(x => x.toggleButton.onClick.RemoveAllListeners());
		specialOfferItems.Clear();

		goodsItems.ForEach(x => x.toggleButton.onClick.RemoveAllListeners());
		goodsItems.Clear();

		Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("paymentSuccessed", OnPaymentSuccessed);
		Reg.EventDispatcher.RemoveEventListener<AppEvent<float>>("animateCurrency", OnAnimateCurrency);
		Reg.EventDispatcher.RemoveEventListener<AppEvent>("videoLoaded", OnVideoLoaded);
		Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("videoRewarded", OnVideoRewarded);
		Reg.EventDispatcher.RemoveEventListener<AppEvent>("videoClosed", OnVideoClose);
	}


	protected override void OnShow()
    {
        base.OnShow();

        SoundHelper.Open();

	    currentSource = dialogParam as ShopDialogParam;
	    PlatformUtils.ReportEvent("shop_" + currentSource.Source, "show_shop", string.Empty);
		Setup();

		canvasGroup.alpha = 0;
		canvasGroup.DOFade(1, duration);
		// The spring runs from 0.8 to 1 and drives mainPanel's scale through OnTweenCallback while
		// the canvas fades in.
		springAction.OnUpdate = OnTweenCallback;
		springAction.SetCurrentAndEndValue(0.8f, 1, true);
	}

	private void OnTweenCallback(Spring spring)
	{
		var value = spring.GetCurrentValue();
		mainPanel.transform.localScale = new Vector3(value, value, 1);
	}

	void OnSpecialOfferButtonClick(string sku)
	{
		SoundHelper.Button();
		MonoSingleton<PaymentController>.Instance.GotoPayment(sku);
		PlatformUtils.ReportEvent("shop_" + currentSource.Source, "click_sku", sku);
	}

	void OnDimondButtonClick(string sku)
	{
		SoundHelper.Button();
		MonoSingleton<PaymentController>.Instance.GotoPayment(sku);
		var eventName = string.Empty;
		// Maps the pack suffix to an analytics name. SKUs that match no tier record no store
		// event, but they are still sent to payment and reported.
		if (sku.EndsWith("diamond_tier_1"))
			eventName = "Store_99";
		else if (sku.EndsWith("diamond_tier_2"))
			eventName = "Store_299";
		else if (sku.EndsWith("diamond_tier_3"))
			eventName = "Store_499";
		else if (sku.EndsWith("diamond_tier_4"))
			eventName = "Store_999";
		else if (sku.EndsWith("diamond_tier_5"))
			eventName = "Store_1999";
		else if (sku.EndsWith("diamond_tier_6"))
			eventName = "Store_4999";
		if (!string.IsNullOrEmpty(eventName))
			FirebaseAnalyticsUtil.recordUserBehavior(eventName);
		PlatformUtils.ReportEvent("shop_" + currentSource.Source, "click_sku", sku);
	}

	void OnCardButtonClick(string sku)
	{
		SoundHelper.Button();
		MonoSingleton<PaymentController>.Instance.BuySubscription(sku);
		RecordFireBaseLog("vip_pay");
		PlatformUtils.ReportEvent("shop_" + currentSource.Source, "click_sku", sku);
		FirebaseAnalyticsUtil.recordUserBehavior("Store_vip");
	}

	/// <summary>
	/// Also sets Reg.vipSource to "shop_entry" as a side effect, so later VIP handling sees this
	/// entry point.
	/// </summary>
	public static void RecordFireBaseLog(string eventName)
	{
		var jsonObj = new SimpleJSON.JSONObject();
		var currentChapter = MonoSingleton<LevelController>.Instance.GetCurrentChapter().ToString();
		var currentLevel = MonoSingleton<LevelController>.Instance.GetCurrentLevelOrdinal().ToString();
		var videoAdCount = UserStrategy.GetTotalVideoAdWatchTimes();
		jsonObj.Add("use_hint_count", ReportHelper.PlayHintCount);
		jsonObj.Add("spin_show_count", ReportHelper.SpinShowCount);
		jsonObj.Add("spin_claimed_count", ReportHelper.SpinClaimedCount);
		jsonObj.Add("level_name", currentChapter + "_" + currentLevel);
		jsonObj.Add("video_ad_count", videoAdCount);
		
		jsonObj.Add("vip_source", "shop_entry");
		Reg.vipSource = "shop_entry";
		FirebaseAnalyticsUtil.SendEvent(eventName, jsonObj.ToString());
	}

	void OnPaymentSuccessed(AppEvent<string> evt)
    {
		// A special SKU rebuilds without the sale/VIP section. A one-time offer SKU rebuilds
		// everything, so bought offers drop out of the list. Any other purchase leaves the layout
		// as it is.
		if(MonoSingleton<PaymentController>.Instance.IsSpecialSku(evt.data))
        {
			Setup(false);
		}
        else if (MonoSingleton<PaymentController>.Instance.IsSpecialOfferSku(evt.data))
        {
			Setup();
		}
		PlatformUtils.ReportEvent("shop_" + currentSource.Source, "pay_sku", evt.data);
	}

	void OnAnimateCurrency(AppEvent<float> evt)
	{
		coinGroup.SetAmountDur(CurrencyController.GetBalance(), evt.data);
	}

	public void OnCloseButtonClick()
	{
		SoundHelper.Close();
		Close();
		FirebaseAnalyticsUtil.recordUserBehavior("Store_close");
	}

	private void OnVideoLoaded(AppEvent evt)
	{
		if (watchAd != null)
		{
			watchAd.SendMessage("ShowButton");
		}
	}

	private void OnVideoRewarded(AppEvent<string> evt)
	{
		// Only rewards tagged "shop_panel" are handled here; rewards from other placements are
		// ignored.
		if(evt.data == "shop_panel")
		{
			int addCoin = MonoSingleton<VideoRewardUtil>.Instance.GetRewardNum();
			// The balance is credited at once, while the counter updates only after the reward
			// image is tapped and its animation ends.
			CurrencyController.ChangeBalanceBy(addCoin, true);
			ReportHelper.BalanceChange("free_hint_ad", addCoin);
			PlatformUtils.ReportDebugEvent("free_hint", "shop", string.Format("{0}", addCoin));
			rewardImage.SetActive(true);
			rewardImage.GetComponent<CreateNumImageUtils>().NumImageInit(60, addCoin);
			MonoSingleton<VideoRewardUtil>.Instance.OnVideoRewarded();
			UserStrategy.RecordVideoAdWatchTimes();
		}
	}

	private void OnVideoClose(AppEvent evt)
	{
	}

	public void OnRewardImageClick()
	{
		rewardImage.SetActive(false);
		// The clone is created at the dialog's centre and then reparented under diamondImage,
		// which keeps its world position. Tweening its local position to zero then flies it onto
		// the diamond icon.
		GameObject animObj = GameObject.Instantiate(diamondImage, transform);
		animObj.transform.localPosition = Vector3.zero;
		animObj.transform.SetParent(diamondImage.transform);

		animObj.transform.DOLocalMove(Vector3.zero, duration * 3).OnComplete(() =>
		{
			coinGroup.SetAmountDur(CurrencyController.GetBalance(), 0.3f);
			Destroy(animObj);
		});
		SoundHelper.PlaySound("DiamandCollect");
	}

	protected override void DoClose()
	{
		Cleanup();
		base.DoClose();
	}
}

[System.Serializable]
public class ShopPrefabTuple
{
	public EventItem eventItem;
	public EventItem christmasEventItem;
	public GameObject watchAdPref;
	public ShopItem shopItem;
}
