/*
 * Loads the purchasable SKU lists from the "shop" and "special_offer" config triggers, starts
 * purchases and handles their results. GotoPayment and BuySubscription store the sku and source in
 * fields, show the loading panel and hand the sku to PlatformUtils. PaymentSuccess looks the
 * returned pack up in the shop list and then the special-offer list, grants diamonds, notifies the
 * sale or card controllers and reports the purchase. One-time offers that have been bought are
 * kept in a SpecialOfferRecord, which OnInit restores from CPlayerPrefs and SaveOneTimeOfferRecord
 * writes back.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class PaymentController : MonoSingleton<PaymentController> {

	// Public Interface

	List<SkuInfo> skuInfos;
	/// <summary>
	/// Built on first read and then cached. If parsing throws, the items added so far stay in the
	/// list and parsing is never retried, because the field is no longer null.
	/// </summary>
	public List<SkuInfo> SkuInfos {
		get {
			if (skuInfos == null) {
				skuInfos = new List<SkuInfo>();
				try {
					SimpleJSON.JSONNode shopTrigger = MonoSingleton<ConfigController>.Instance.GetTrigger("shop");
					foreach (JSONNode node in shopTrigger["config"].AsArray) {
						skuInfos.Add(SkuInfo.CreateWithJSON(node));
					}
				} catch (Exception) {
					PlatformUtils.ReportEvent("shop_config", "parse_failed", "normal");
				}
			}
			return skuInfos;
		}
	}

	List<SkuInfo> specialOfferSkuInfos;
	/// <summary>
	/// Unlike SkuInfos, a missing "special_offer" trigger gives an empty list without reporting an
	/// event.
	/// </summary>
	public List<SkuInfo> SpecialOfferSkuInfos {
		get {
			if (specialOfferSkuInfos == null) {
				specialOfferSkuInfos = new List<SkuInfo>();
				try {
					SimpleJSON.JSONNode shopTrigger = MonoSingleton<ConfigController>.Instance.GetTrigger("special_offer");
					if (shopTrigger != null) {
						foreach(JSONNode node in shopTrigger["config"].AsArray) {
							specialOfferSkuInfos.Add(SkuInfo.CreateWithJSON(node));
						}
					}
				} catch (Exception) {
					PlatformUtils.ReportEvent("shop_config", "parse_failed", "special_offer");
				}
			}
			return specialOfferSkuInfos;
		}
	}

	// Special Offer
	SpecialOfferRecord specialOfferRecord;

	/// <summary>
	/// Both fields are set by GotoPayment and BuySubscription. PaymentFailure uses sku to find the
	/// product, because its msg is only passed on to listeners.
	/// </summary>
	string source;
	string sku;
	// Initialize

	protected void OnInit() {
		// A missing value or any deserialisation error falls back to an empty record, so the
		// record is non-null after this runs.
		try {
			string json = CPlayerPrefs.GetString("special_offer_records", null);
			if (string.IsNullOrEmpty(json)) {
				specialOfferRecord = new SpecialOfferRecord();
			}
			else {
				specialOfferRecord = JsonUtility.FromJson<SpecialOfferRecord>(json);
			}
		} catch (Exception) {
			specialOfferRecord = new SpecialOfferRecord();
		}
	}

	//Payment
	public void GotoPayment(string sku, string source = null) {
		this.source = source;
		this.sku = sku;
		MonoSingleton<ScenesController>.Instance.ShowLoadingPanel ();
		PlatformUtils.BuyDiamond(sku);;
	}

	public void BuySubscription(string sku, string source = null)
	{
		this.source = source;
		this.sku = sku;
		MonoSingleton<ScenesController>.Instance.ShowLoadingPanel ();
		PlatformUtils.BuySubscription(sku);
	}

	public void RestorePurchases(){
	}

	// Delegates

	private void PaymentSuccess(string msg) {
		MonoSingleton<ScenesController>.Instance.HideLoadingPanel ();
        sku = null;
		// Success matches on msg, the returned pack, not on the stored sku. The shop list is
		// searched first.
		var skuInfo = SkuInfos.Find(x => x.IsPackEqualTo(msg));
		if (skuInfo == null) {
			skuInfo = SpecialOfferSkuInfos.Find(x => x.IsPackEqualTo(msg));
			// A bought special offer is appended and saved at once, so
			// GetAvailableOneTimeOfferSkuInfos filters it out from then on.
			if (skuInfo != null && specialOfferRecord != null) {
				// 标记为购买过
				specialOfferRecord.items.Add(new SpecialOfferRecord.Item {
					sku = skuInfo.Pack,
					tag = skuInfo.Tag,
				});
				SaveOneTimeOfferRecord(specialOfferRecord);
			}
			else
			{
				// The VIP card is in neither list. It is handled here and skuInfo stays null, so
				// the method returns before the reporting below.
				if (msg == GetVIPCardSku())
				{
					Reg.EventDispatcher.DispatchEventWith ("paymentSuccessed", GetVIPCardSku ());
					MonoSingleton<CardController>.Instance.OnWeeklyCardBought();
				}
			}
		}
		if (skuInfo == null) {
			return;
		}
		ReportHelper.Strategy.purchase_count += 1;
		// The price is rounded to a whole number, so a price of 4.99 adds 5.
		ReportHelper.Strategy.purchase_amount += (int)Math.Round(Convert.ToSingle(skuInfo.Price));
		ReportHelper.PaymentSuccess("ok", skuInfo, AppHintRewardAd.Instance.IsLoadedWhenShow());
		ReportHelper.Strategy.last_purchase_level = SceneHelper.GetCurrentActiveLevelOrdinal();
		ReportHelper.Save();

		if (skuInfo.Diamond > 0) {
            Reg.EventDispatcher.DispatchEventWith ("paymentSuccessed", skuInfo.Pack);
			// Cards that carry diamonds still dispatch paymentSuccessed, but they neither credit
			// diamonds nor show the success dialog.
			if (!skuInfo.IsCard) {
				ChangeDiamond(skuInfo.Diamond);
				MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.PaymentSuccessDialog, DialogShow.OVER_CURRRENT, 
					new PaymentSuccessDialogParam(skuInfo.Diamond , GetAnimDiamandNum(skuInfo)));
			}
		}

		if (skuInfo.IsSpecial) {
			if (skuInfo.IsSale) {
				MonoSingleton<SaleController>.Instance.BuySale(skuInfo);
				MonoSingleton<SaleController>.Instance.SaleContext = null;
				Reg.EventDispatcher.DispatchEvent("hideSaleLabel"); // 购买特惠礼包之后关闭特惠按钮
			}
			else if (skuInfo.IsCard) {
				MonoSingleton<CardController>.Instance.OnWeeklyCardBought();
			}
			// The source is reported only for special SKUs. It is not cleared here, so it stays
			// until the next purchase call.
			if (source != null) {
				PlatformUtils.ReportEvent(source, "pay_sku", msg);
			}
		}
	}

	private void PaymentFailure(string msg) {
		MonoSingleton<ScenesController>.Instance.HideLoadingPanel ();
		var skuInfo = SkuInfos.Find(x => x.IsPackEqualTo(sku));
		if (skuInfo == null) {
			skuInfo = SpecialOfferSkuInfos.Find(x => x.IsPackEqualTo(sku));
		}
		sku = null;
		if (skuInfo != null) {
			ReportHelper.PaymentFailed("no", skuInfo, AppHintRewardAd.Instance.IsLoadedWhenShow());
		}
        Reg.EventDispatcher.DispatchEventWith ("paymentFailed", msg);
	}

	private void ChangeDiamond(int value) {
		ReportHelper.BalanceChange("purchase", value);
		CurrencyController.ChangeBalanceBy(value);
	}

	/// <summary>
	/// An Extra of 0, or any value not listed, uses integer division: 1200 diamonds gives 5 and 200
	/// gives 0. Extra values 10, 20, 30 and 50 map to the fixed counts 5, 7, 9 and 11.
	/// </summary>
	private int GetAnimDiamandNum(SkuInfo skuInfo)
	{
		switch (skuInfo.Extra) {

        case 0:
			return skuInfo.Diamond / 240;
        case 10:
			return 5;
        case 20:
			return 7;
        case 30:
			return 9;
        case 50:
			return 11;
		}
		return skuInfo.Diamond / 240;
	}

	#region SpecialOffer

	public bool IsSpecialOfferSku(string sku)
	{
		return SpecialOfferSkuInfos.Exists (x => x.IsPackEqualTo (sku) && x.IsSpecialOffer);
	}

	public bool IsSpecialSku(string sku)
	{
		return SkuInfos.Exists (x => x.IsPackEqualTo (sku) && x.IsSpecial);
	}

	public bool IsSaleSku(string sku)
	{
		return SkuInfos.Exists (x => x.IsPackEqualTo (sku) && x.IsSale);
	}

	public SkuInfo GetSkipLevelSku()
	{
		return SkuInfos.Find (x => x.Tag == "skip_level_A");
	}

	/// <summary>
	/// Returns null only when no record exists. Otherwise it returns the enabled special offers
	/// whose pack is not yet in the record.
	/// </summary>
	public List<SkuInfo> GetAvailableOneTimeOfferSkuInfos()
	{
		if (specialOfferRecord == null) 
		{
			return null;
		}
		List<SkuInfo> availableSKUs = new List<SkuInfo> ();
		foreach (SkuInfo skuInfo in SpecialOfferSkuInfos) 
		{
			if (specialOfferRecord.items.Exists (x => skuInfo.IsPackEqualTo (x.sku))) 
			{
				continue;
			}
			if (!skuInfo.IsEnabled) 
			{
				continue;
			}
			availableSKUs.Add (skuInfo);
		}
		return availableSKUs;
	}

	/// <summary>
	/// A null record stores a null string. With autoSave false the write is not flushed by this
	/// method.
	/// </summary>
	private void SaveOneTimeOfferRecord(SpecialOfferRecord record, bool autoSave = true)
	{
		try 
		{
			if (record != null) 
			{
				string json = JsonUtility.ToJson (record);
				CPlayerPrefs.SetString ("special_offer_records", json);
			}
			else 
			{
				CPlayerPrefs.SetString ("special_offer_records", null);	
			}
		} 
		catch (Exception e) 
		{
		}
		if (autoSave) 
		{
			CPlayerPrefs.Save ();
		}
	}

	#endregion

	/// <summary>
	/// vip卡
	/// </summary>
	/// <returns>The vipc card skuid.</returns>
	public static string GetVIPCardSku()
	{
		return "week_card";
	}

}
