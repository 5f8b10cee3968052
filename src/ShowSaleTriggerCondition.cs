/// <summary>
/// Holds the flags for a sale check and decides whether to show one. On first launch it needs a
/// newly unlocked level and CheckSaleConditions(false) to pass. After that check it reads
/// SaleController.SaleContext, which must be active and tied to the current unlocked level. On
/// later launches it fires only when forceTrigger is set, returning CheckSaleConditions(true).
/// </summary>
public class ShowSaleTriggerContext : TriggerBaseContext
{
    public bool forceTrigger;
    public bool isNewLevelUnlocked;

    public ShowSaleTriggerContext() {}
}

public class ShowSaleTriggerCondition : TriggerBaseCondition
{
    public ShowSaleTriggerCondition()
    {

    }

    public override bool Detect(TriggerBaseContext ctx)
    {
        ShowSaleTriggerContext context = ctx as ShowSaleTriggerContext;

        bool firstLaunch = UserStrategy.IsFirstLaunch();
        int unlockedLevel = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal();
        if(firstLaunch)
        {
            if(context.isNewLevelUnlocked)
            {
                if(MonoSingleton<SaleController>.Instance.CheckSaleConditions(false))
                {
                    SaleContext saleContext = MonoSingleton<SaleController>.Instance.SaleContext;
                    if(saleContext != null)
                    {
                        if(saleContext.IsActive() && unlockedLevel == saleContext.unlockedLevel) 
                        {
                            return true;
                        }
                    }
                }
            }
        }
        else
        {
            if(context.forceTrigger) 
            {
                return MonoSingleton<SaleController>.Instance.CheckSaleConditions(true);
            }
        }

        return false;
    }
}
