/*
 * Tracks a seven-day card: the card offer comes from the "weekly_card" config entry, and the
 * purchase record is stored in CPlayerPrefs under "card_records". OnStart loads both.
 * CheckForWeeklyCard, GetAvailableCardInfo, GetActiveCardRecord and BuyCard each test the record
 * against the current clock through IsNotExpired. TryCollect marks one day as collected and saves.
 * CardRecord writes itself as a '#'-separated string with its collected days joined by '-', and
 * Parse reads that same layout back. A day index is the number of whole days elapsed since
 * StartTime, kept within 0..6.
 */
using System;

public class CardController:MonoSingleton<CardController>
{
    /// <summary>
    /// 共休假7天
    /// </summary>
    public const int TotalDays = 7;
    //今日有效的周卡信息
    public CardInfo CurrentCardInfo;
    //当前周卡领取记录
    public CardRecord CurrentCardRecord;

    /// <summary>
    /// With no stored record, a new record starting now is built only if an offer exists and
    /// PlatformUtils.IsWeeklyCardAvailable() is true. A stored string that fails to parse is
    /// replaced by a new record whenever an offer exists, without that platform check. Nothing is
    /// saved here; a record built here is written only by a later Save.
    /// </summary>
    protected void OnStart()
    {
        //从配置获取当前周卡信息
        var jsonNode = ConfigController.Instance.GetTrigger("weekly_card");
        if (null != jsonNode)
        {
            CurrentCardInfo = CardInfo.CreateWithJSON(jsonNode);
        }
        else
        {
            CurrentCardInfo = null;
        }

        //尝试加载周卡领取信息
        var recordString = CPlayerPrefs.GetString("card_records", null);
        if (string.IsNullOrEmpty(recordString))
        {
            if (CurrentCardInfo != null && PlatformUtils.IsWeeklyCardAvailable())
            {
                CurrentCardRecord = CardRecord.Create(CurrentCardInfo.Sku, CurrentCardInfo.Tag, CurrentCardInfo.Diamond, DateTime.Now);
            }
            else
            {
                CurrentCardRecord = null;
            }
        }
        else
        {
            try
            {
                CurrentCardRecord = CardRecord.CreateWithContents(recordString);
            }
            catch
            {
                if (CurrentCardInfo != null)
                {
                    CurrentCardRecord = CardRecord.Create(CurrentCardInfo.Sku, CurrentCardInfo.Tag, CurrentCardInfo.Diamond, DateTime.Now);                    
                }
                else
                {
                    CurrentCardRecord = null;
                }
            }
        }
    }

    /// <summary>
    /// IsNotExpired runs with checkRenew here, so a record older than seven days still passes while
    /// the platform reports the card available. In that case day is 7 or more, the range test fails
    /// and no dialog opens.
    /// </summary>
    public void CheckForWeeklyCard()
    {
        if (CurrentCardRecord != null && IsNotExpired(CurrentCardRecord, DateTime.Now))
        {
            var dayDiff = DateTime.Now - CurrentCardRecord.StartTime;
            // The cast truncates toward zero: StartTime 2.9 days ago gives day 2, and 0.5 days
            // before StartTime also gives 0.
            int day = (int)dayDiff.TotalDays;
            if (day >= 0 && day < TotalDays && CurrentCardRecord.CanReceive(day))
            {
                ShowWeeklyCardDialog(CurrentCardRecord);
            }
        }
    }

    /// <summary>
    /// Returns the offer only when no record is live. A record counts as live inside its seven
    /// days, or after them while the platform reports the card available.
    /// </summary>
    public CardInfo GetAvailableCardInfo()
    {
        if(CurrentCardRecord!=null&&IsNotExpired(CurrentCardRecord,DateTime.Now))
        {
            return null;
        }

        return CurrentCardInfo;
    }

    /// <summary>
    /// 返回有效的周卡记录
    /// </summary>
    /// <returns></returns>
    public CardRecord GetActiveCardRecord()
    {
        if (CurrentCardRecord != null)
        {
            // checkRenew is false, so only the seven-day window counts here.
            if (IsNotExpired(CurrentCardRecord, DateTime.Now, false))
            {
                return CurrentCardRecord;
            }
            else
            {
                if (PlatformUtils.IsWeeklyCardAvailable())
                {
                    // Past the window with the card still available, the same record restarts from
                    // now with its collected days cleared. No Save follows, so this change is only
                    // in memory.
                    CurrentCardRecord.Reset(DateTime.Now);
                    return CurrentCardRecord;
                }
            }
        }

        return null;
    }

    public void OnWeeklyCardBought()
    {
        // The 300-diamond dialog and the purchase reports run only when this strategy flag is on.
        // "cardBuyed" is dispatched either way, carrying CurrentCardRecord, which may be null.
        if(UserStrategy.IsSubscriptionRewardDiamondsEnabel())
        {
            DailyDiamondsRewardDialogParam dialogparam = new DailyDiamondsRewardDialogParam(300);
            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.DailyDiamondsRewardDialog, DialogShow.OVER_CURRRENT, dialogparam);
            UserStrategy.RecordRewardDiamondsGotTime();
			PlatformUtils.ReportRealTimeEvent("vip", "pay_success", Reg.vipSource);
            VIPDialog.RecordFireBaseLog("vip_pay_success");
        }
        Reg.EventDispatcher.DispatchEventWith<CardRecord>("cardBuyed", CurrentCardRecord);
    }

    /// <summary>
    /// 记录周卡购买，一个购买周期只能购买一次
    /// </summary>
    /// <param name="skuInfo"></param>
    public void BuyCard(SkuInfo skuInfo)
    {
        // A null sku, or one with an empty Tag, is ignored.
        if (null != skuInfo && !string.IsNullOrEmpty(skuInfo.Tag))
        {
            // A record still inside its seven-day window blocks a second purchase. Platform
            // availability does not count here.
            if (CurrentCardRecord != null && IsNotExpired(CurrentCardRecord, DateTime.Now, false))
            {
                return;
            }

            if (null != CurrentCardInfo)
            {
                CurrentCardRecord = CardRecord.Create(CurrentCardInfo.Sku, CurrentCardInfo.Tag, CurrentCardInfo.Diamond, DateTime.Now);
            }
            else
            {
                // Without a configured offer, the record takes the purchased pack and tag and a
                // fixed 300 diamonds.
                CurrentCardRecord = CardRecord.Create(skuInfo.Pack, skuInfo.Tag, 300, DateTime.Now);
            }
            
            // The new record is persisted before the event is dispatched and before the dialog
            // opens.
            Save();

            Reg.EventDispatcher.DispatchEventWith<CardRecord>("cardBuyed", CurrentCardRecord);

            ShowWeeklyCardDialog(CurrentCardRecord);
        }
    }

    public void ShowWeeklyCardDialog(CardRecord cardRecord)
    {
        // A weekly card dialog that is already current blocks a second copy.
        if (MonoSingleton<DialogController>.Instance.IsDialogShowing(Dialog.DialogType.WeeklyCardDialog))
        {
            return;
        }

        var dayDiff = DateTime.Now - cardRecord.StartTime;
        int day = (int)dayDiff.TotalDays;
        // The day passed to the dialog is clamped into 0..6: 9 elapsed days shows day 6, and a
        // StartTime more than a day in the future shows day 0.
        if (day >= TotalDays)
        {
            day = TotalDays - 1;
        }
        else if (day < 0)
        {
            day = 0;
        }

        WeeklyCardDialogParam dialogParam = new WeeklyCardDialogParam(cardRecord, day);
        MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.WeeklyCardDialog, DialogShow.OVER_CURRRENT, dialogParam);
    }

	/// <summary>
	/// A record is live when 0 &lt;= elapsed &lt; 7 days. For example, 6.99 days is live, exactly
	/// 7.0 is not, and a StartTime later than dateTime is not. With checkRenew true, a record
	/// outside that window still counts as live when PlatformUtils.IsWeeklyCardAvailable() returns
	/// true.
	/// </summary>
	protected bool IsNotExpired(CardRecord record, DateTime dateTime, bool checkRenew = true)
    {
        var dayDiff = dateTime - record.StartTime;
        var notExpired = dayDiff >= TimeSpan.Zero && dayDiff.TotalDays < TotalDays;
        if (checkRenew&&!(notExpired))
        {
            notExpired = PlatformUtils.IsWeeklyCardAvailable();
        }
        return notExpired;
    }

    /// <summary>
    /// CanReceive passes only for a day later than every collected day, so days are claimed in
    /// rising order and each at most once. Save writes CurrentCardRecord, not the record argument.
    /// </summary>
    public bool TryCollect(CardRecord record, int day)
    {
        if (record.CanReceive(day))
        {
            record.ReceivedDays.Add(day);

            Save();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Nothing is written while CurrentCardRecord is null, and any exception from formatting or
    /// storing is swallowed.
    /// </summary>
    protected void Save()
    {
        try
        {
            if (null != CurrentCardRecord)
            {
                var contents = CurrentCardRecord.Format();
                CPlayerPrefs.SetString("card_records", contents);
            }
        }
        catch
        {
        }
    }
}

public class CardRecord
{
    public CardRecord()
    {
        // ReceivedDays starts empty, so CanReceive and Format also work on a record built by
        // Create.
        ReceivedDays = new System.Collections.Generic.List<int>();
    }

    /// <summary>
    /// 从记录数据中创建record
    /// </summary>
    /// <param name="contents"></param>
    /// <returns></returns>
    public static CardRecord CreateWithContents(string contents)
    {
        CardRecord record = new CardRecord();
        record.Parse(contents);
        return record;
    }

    public static CardRecord Create(string sku, string tag, int diamond, DateTime startTime)
    {
        CardRecord record = new CardRecord();
        record.Tag = tag;
        record.Sku = sku;
        record.Diamond = diamond;
        record.StartTime = startTime;
        return record;
    }

    /// <summary>
    /// trigger类型
    /// </summary>
    /// <value></value>
    public string Tag { get; private set; }

    /// <summary>
    /// 购买的sku
    /// </summary>
    /// <value></value>
    public string Sku { get; private set; }

    /// <summary>
    /// 周卡赠送的总钻石数量
    /// </summary>
    /// <value></value>
    public int Diamond { get; private set; }

    /// <summary>
    /// 周卡生效的开始时间
    /// </summary>
    /// <value></value>
    public DateTime StartTime { get; private set; }

    /// <summary>
    /// 已领取了哪些天
    /// </summary>
    /// <value></value>
    public System.Collections.Generic.List<int> ReceivedDays { get; private set; }

    public void Reset(DateTime startTime)
    {
        StartTime = startTime;
        //前天领取信息的过时了，需要清理掉          
        ReceivedDays.Clear();
    }

    /// <summary>
    /// Rejects days outside 0..6. On an empty list TrueForAll is true. With ReceivedDays {0, 2}:
    /// day 3 passes, while day 1 and day 2 fail because 2 is not below them.
    /// </summary>
    public bool CanReceive(int day)
    {
        if (day < 0 || day >= CardController.TotalDays)
        {
            return false;
        }
        return ReceivedDays.TrueForAll(x => x < day);
    }

    /// <summary>
    /// 格式化为字符串
    /// </summary>
    /// <returns></returns>
    public string Format()
    {
        // Example: tag "t", sku "s", 300 diamonds and days 0 and 1 give "t#s#300#<StartTime>#0-1".
        // With no days, the trailing '#' and day field are left off. StartTime uses
        // DateTime.ToString() in the current culture.
        var sb = new System.Text.StringBuilder();
        sb.Append(Tag + "#");
        sb.Append(Sku + "#");
        sb.Append(Diamond + "#");
        sb.Append(StartTime.ToString() + (ReceivedDays.Count > 0 ? "#" : string.Empty));
        for (int i = 0; i < ReceivedDays.Count; i++)
        {
            sb.Append(ReceivedDays[i]);
            if (i + 1 < ReceivedDays.Count)
                sb.Append('-');
        }
        return sb.ToString();
    }

    /// <summary>
    /// 把格式化字符串转为正常数据
    /// </summary>
    /// <param name="template"></param>
    private void Parse(string template)
    {
        // The fields are split on '#', so the layout depends on Tag and Sku holding no '#'. Fewer
        // than four fields throws IndexOutOfRangeException, and a bad number or date throws
        // FormatException; OnStart catches both. DateTime.Parse reads StartTime in the current
        // culture.
        var strs = template.Split(new char[] { '#' });
        Tag = strs[0];
        Sku = strs[1];
        Diamond = System.Convert.ToInt32(strs[2]);
        StartTime = System.DateTime.Parse(strs[3]);
        // A fifth field exists only when Format wrote collected days.
        if(strs.Length > 4)
        {
            string[] daySecStrs = strs[4].Split(new char[] { '-' });
            foreach (var daySerStr in daySecStrs)
            {
                ReceivedDays.Add(System.Convert.ToInt32(daySerStr));
            }
        }
    }
}
