/*
 * Coordinates limited-time sales through two trigger objects built in OnStart: one tests whether
 * sales are unlocked, the other tests show conditions and runs the show action. The public methods
 * build a context and hand it to the matching trigger. TryOpenSaleDialog reads the SaleContext
 * property and opens either the Christmas or the limited sale dialog. SaleRecord reads one
 * promotion from the "sale" trigger config. SaleContext counts down either to a fixed close date
 * or over a period from its start, and buying a sale sets its tag flag, which makes IsActive
 * false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SaleController : MonoSingleton<SaleController>
{
	public SaleContext SaleContext { get; set; }

	TriggerObject<SaleUnlockedTriggerContext> saleUnlockedTrigger;
	TriggerObject<ShowSaleTriggerContext> saleTrigger;

	/// <summary>
	/// The triggers exist only after this runs, so the check methods need OnStart to have happened
	/// first.
	/// </summary>
	protected override void OnStart ()
	{
		saleUnlockedTrigger = new TriggerObject<SaleUnlockedTriggerContext>();
		saleUnlockedTrigger.AddConditions(new SaleUnlockedTriggerCondition());

		saleTrigger = new TriggerObject<ShowSaleTriggerContext>();
		saleTrigger.AddConditions(new ShowSaleTriggerCondition());
		saleTrigger.AddActions(new ShowSaleTriggerAction());
	}

	public void CheckForSale()
	{
		var isNewLevelUnlocked = MonoSingleton<LevelController>.Instance.IsNewLevelUnlocked;
		// Forced triggering applies on every launch except the first.
		TryTriggerSale(isNewLevelUnlocked, !UserStrategy.IsFirstLaunch());
	}

	public void TryTriggerSale(bool isNewLevelUnlocked, bool forceTrigger = false)
	{
		var showSaleTriggerContext = new ShowSaleTriggerContext
		{
			forceTrigger = forceTrigger,
			isNewLevelUnlocked = isNewLevelUnlocked,
		};
		saleTrigger.CheckForTrigger(showSaleTriggerContext);
	}

	public bool CheckSaleConditions(bool ignoreUnlockedLevel)
	{
		var context = new SaleUnlockedTriggerContext
		{
			ignoreUnlockedLevel = ignoreUnlockedLevel,
		};
		return saleUnlockedTrigger.DetectAllConditions(context);
	}

	public void BuySale(SkuInfo skuInfo)
	{
		// IsActive reads this same tag key, so a bought sale stops being active. A null sku or
		// empty tag changes nothing.
		if(null != skuInfo && !string.IsNullOrEmpty(skuInfo.Tag))
		{
			CPlayerPrefs.SetBool(skuInfo.Tag, true);
			CPlayerPrefs.DeleteKey(skuInfo.Pack);
		}
	}

	public void TryOpenSaleDialog()
	{
		// Only the limited-sale dialog type is checked, to avoid opening it twice.
		if(MonoSingleton<DialogController>.Instance.IsDialogShowing(Dialog.DialogType.LimitedSaleDialog))
		{
			return;
		}

		SaleContext context = MonoSingleton<SaleController>.Instance.SaleContext;
		// With no sale context there is nothing to show.
		if (null == context)
		{
			return;
		}

		Reg.EventDispatcher.DispatchEvent("showSaleLabel");

		// The remaining time is computed once, when the dialog opens.
		LimitedSaleDialogParam param = new LimitedSaleDialogParam(context.skuInfo, context.GetTime(), context.description, context.message, context.title);
		if(IsChristmasSale(context.tag))
		{
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.ChristmasSaleDialog, DialogShow.OVER_CURRRENT, param);
		}
		else
		{
			MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.LimitedSaleDialog, DialogShow.OVER_CURRRENT, param);
		}
	}

	public List<SaleRecord> GetAllSaleRecords()
	{
		// Returns null when no "sale" trigger config exists, otherwise one record per element of
		// "promotions".
		var promotionJson = MonoSingleton<ConfigController>.Instance.GetTrigger("sale");
		if (promotionJson == null)
		{
			return null;
		}

		List<SaleRecord> result = new List<SaleRecord>();
		var node = promotionJson["promotions"];
		foreach(var child in node.AsArray)
		{
			var record = new SaleRecord();
			record.CopyFrom(child);
			result.Add(record);
		}

		return result;
	}

	public bool IsChristmasSale(string tag)
	{
		// The third argument makes the comparison ignore case, and 0 means equal.
		return 0 == string.Compare("is_chrismas_sale_ended", tag, true);
	}
}

/// <summary>
/// One promotion entry parsed from config. SkuInfo is null when no payment SKU's pack matches the
/// sku.
/// </summary>
public class SaleRecord
{
	public string Sku { get; protected set; }
	public string Title { get; protected set; }
	public SkuInfo SkuInfo { get; protected set; }
	public int RequiredLevel { get; protected set; }
	public int Step { get; protected set; }
	public DateTime OpenDateTime { get; protected set; }
	public DateTime CloseDateTime { get; protected set; }
	public TimeSpan Period { get; protected set; }
	public string Description { get; protected set; }
	public string Message { get; protected set; }
	public string Icon { get; protected set; }
	public bool IsEnabled { get; protected set; }
	public bool IgnorePeriod { get; protected set; }
	
	public void CopyFrom(SimpleJSON.JSONNode node)
	{
		Sku = node["sku"].Value;
		Title = node["title"].Value;
		this.SkuInfo = MonoSingleton<PaymentController>.Instance.SkuInfos.Find(x => x.IsPackEqualTo(Sku));
		RequiredLevel = node["level"].AsInt;
		Step = node["step"].AsInt;
		// DateTime.Parse throws on bad text, and that exception leaves GetAllSaleRecords.
		OpenDateTime = DateTime.Parse(node["start_time"].Value);
		CloseDateTime = DateTime.Parse(node["end_time"].Value);
		// The presence of "period" picks the countdown mode: without it, time runs to
		// CloseDateTime.
		if(node["period"] != null)
		{
			IgnorePeriod = false;
			Period = TimeSpan.Parse(node["period"].Value);
		}
		else
		{
			IgnorePeriod = true;
			Period = TimeSpan.Zero;
		}
		Description = node["description"].Value;
		Message = node["text"].Value;
		Icon = node["icon"].Value;
		IsEnabled = node["enable"].AsBool;
	}
}

public class SaleContext
{
	public int unlockedLevel;
	public string title;
	public SkuInfo skuInfo;
	public DateTime openDateTime;
	public DateTime closeDateTime;
	public TimeSpan period;
	public string description;
	public string message;
	public string tag;
	public DateTime startDateTime;
	public bool ignorePeriod;

	/// <summary>
	/// Seconds left, negative once expired. Example: a 2-hour period started 30 minutes ago gives
	/// 7200 − 1800 = 5400.
	/// </summary>
	public float GetTime()
	{
		float time = 0;
		if(ignorePeriod)
		{
			time = (float)(this.closeDateTime - DateTime.Now).TotalSeconds;
		}
		else
		{
			time = (float) (this.period.TotalSeconds - (DateTime.Now - startDateTime).TotalSeconds);
		}
		return time;
	}

	public bool IsActive()
	{
		// A sale is active when it has a SKU, time remains, and its tag is empty or not yet
		// flagged as bought.
		return null != skuInfo && this.GetTime() > 0 && (string.IsNullOrEmpty(tag) || !CPlayerPrefs.GetBool(tag, false));
	}
}
