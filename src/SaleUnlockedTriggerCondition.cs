/*
 * Searches the sale records for the first one the player may see now, stores it as
 * SaleController.SaleContext and returns true. If none qualifies, including a null list, it clears
 * SaleContext and returns false. A record is skipped when it is disabled, has no SkuInfo, already
 * has its Tag preference set, or needs a level above the unlocked one (unless the context ignores
 * level). Two preferences per SKU carry state: the Pack key holds the sale's start time as a
 * DateTime string, and a true Tag bool marks the sale as finished for good.
 */
using System;
using System.Collections.Generic;

public class SaleUnlockedTriggerCondition : TriggerBaseCondition 
{
    public SaleUnlockedTriggerCondition() 
    {
        
    }
    
    
    public override bool Detect(TriggerBaseContext ctx)
    {
        // ctx must be a SaleUnlockedTriggerContext. Otherwise `as` yields null and reading
        // ignoreUnlockedLevel throws.
        SaleUnlockedTriggerContext context = ctx as SaleUnlockedTriggerContext;

        List<SaleRecord> saleRecords = MonoSingleton<SaleController>.Instance.GetAllSaleRecords();
        if(saleRecords == null)
        {
            MonoSingleton<SaleController>.Instance.SaleContext = null;
            return false;
        }
        bool firstLaunch = UserStrategy.IsFirstLaunch();
        int unlockedLevel = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal();
        foreach(SaleRecord record in saleRecords)
        {
            if(!record.IsEnabled)
            {
                continue;
            }
            SkuInfo skuInfo = record.SkuInfo;
            if(skuInfo == null)
            {
                continue;
            }

            if(CPlayerPrefs.GetBool(skuInfo.Tag, false))
            {
                continue;
            }

            if(!context.ignoreUnlockedLevel)
            {
                if(unlockedLevel < record.RequiredLevel)
                {
                    continue;
                }
            }

            // On first launch the window is only [OpenDateTime, CloseDateTime). A stored start
            // time is reused only if it falls in that window; otherwise the start is reset to now
            // and saved.
            if(firstLaunch)
            {
                if(DateTime.Now >= record.OpenDateTime && DateTime.Now < record.CloseDateTime)
                {
                    SaleContext saleContext = new SaleContext();
                    saleContext.title = record.Title;
                    saleContext.skuInfo = skuInfo;
                    saleContext.openDateTime = record.OpenDateTime;
                    saleContext.closeDateTime = record.CloseDateTime;
                    saleContext.ignorePeriod = record.IgnorePeriod;
                    saleContext.period = record.Period;
                    saleContext.description = record.Description;
                    saleContext.message = record.Message;
                    saleContext.tag = skuInfo.Tag;
                    saleContext.unlockedLevel = record.RequiredLevel;

                    if(CPlayerPrefs.HasKey(skuInfo.Pack))
                    {
                        DateTime startDateTime = DateTime.Parse(CPlayerPrefs.GetString(skuInfo.Pack));
                        if(startDateTime >= record.OpenDateTime && startDateTime < record.CloseDateTime)
                        {
                            saleContext.startDateTime = startDateTime;
                        }
                        else
                        {
                            saleContext.startDateTime = DateTime.Now;
                            CPlayerPrefs.SetString(skuInfo.Pack, saleContext.startDateTime.ToString());
                        }
                    }
                    else
                    {
                        saleContext.startDateTime = DateTime.Now;
                        CPlayerPrefs.SetString(skuInfo.Pack, saleContext.startDateTime.ToString());
                    }
                    MonoSingleton<SaleController>.Instance.SaleContext = saleContext;

                    return true;
                }
            }
            else
            {
                // On later launches the window stretches by Period past CloseDateTime, so a sale
                // started just before closing can run its full period.
                if(DateTime.Now >= record.OpenDateTime && DateTime.Now < (record.CloseDateTime + record.Period))
                {
                    if(CPlayerPrefs.HasKey(skuInfo.Pack))
                    {
                        DateTime startDateTime = DateTime.Parse(CPlayerPrefs.GetString(skuInfo.Pack));

                        if(!record.IgnorePeriod)
                        {
                            // Example: Period 3 days, start on day 9. On day 11, 2 days have
                            // elapsed and the sale still shows. On day 12.5, 3.5 days have
                            // elapsed, so the Tag flag is set and the record is skipped from then
                            // on; the loop moves to the next record.
                            if((DateTime.Now - startDateTime > record.Period))
                            {
                                CPlayerPrefs.SetBool(skuInfo.Tag, true);
                            }
                        }

                        if(!CPlayerPrefs.GetBool(skuInfo.Tag, false))
                        {
                            SaleContext saleContext = new SaleContext();
                            saleContext.title = record.Title;
                            saleContext.skuInfo = skuInfo;
                            saleContext.openDateTime = record.OpenDateTime;
                            saleContext.closeDateTime = record.CloseDateTime;
                            saleContext.ignorePeriod = record.IgnorePeriod;
                            saleContext.period = record.Period;
                            saleContext.description = record.Description;
                            saleContext.message = record.Message;
                            saleContext.tag = skuInfo.Tag;
                            saleContext.unlockedLevel = record.RequiredLevel;
                            saleContext.startDateTime = startDateTime;
                            MonoSingleton<SaleController>.Instance.SaleContext = saleContext;

                            return true;
                        }
                    }
                    else
                    {
                        // Without a stored start, a new sale begins only before CloseDateTime. The
                        // extended tail of the window serves only sales already started.
                        if(DateTime.Now < record.CloseDateTime)
                        {
                            CPlayerPrefs.SetString(skuInfo.Pack, DateTime.Now.ToString());
                            SaleContext saleContext = new SaleContext();
                            saleContext.title = record.Title;
                            saleContext.skuInfo = skuInfo;
                            saleContext.openDateTime = record.OpenDateTime;
                            saleContext.closeDateTime = record.CloseDateTime;
                            saleContext.ignorePeriod = record.IgnorePeriod;
                            saleContext.period = record.Period;
                            saleContext.description = record.Description;
                            saleContext.message = record.Message;
                            saleContext.tag = skuInfo.Tag;
                            saleContext.unlockedLevel = record.RequiredLevel;
                            saleContext.startDateTime = DateTime.Now;
                            MonoSingleton<SaleController>.Instance.SaleContext = saleContext;
                            return true;
                        }
                    }
                }
            }
        }
        
        MonoSingleton<SaleController>.Instance.SaleContext = null;
        return false;
    }
}
