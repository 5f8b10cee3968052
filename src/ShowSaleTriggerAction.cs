/// <summary>
/// Asks SaleController to try opening the sale dialog; ctx is ignored.
/// </summary>
public class ShowSaleTriggerAction : TriggerBaseAction
{
    public ShowSaleTriggerAction()
    {

    }

    public override void Done(TriggerBaseContext ctx)
    {
        MonoSingleton<SaleController>.Instance.TryOpenSaleDialog();
    }
}
