/// <summary>
/// LuckySpinDialog.resultObjs is indexed by these values, so its objects come in this order.
/// </summary>
public enum LuckySpinResult
{
    DiamondPackSmall,
    DiamondPackMedium,
    DiamondPackLarge,
    UsetHint,
    WatchAdToHint,
    Purchase
}
