/// <summary>
/// Closed first, so a wheel not shown yet stays still.
/// </summary>
public enum LuckySpinState
{
    Closed,
    Ready,
    Stopping,
    Claim
}
