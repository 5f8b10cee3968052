/// <summary>
/// A lucky spin gem result that a rewarded video can multiply: Diamonds now, or Diamonds times
/// Multiplier after the video.
/// </summary>
public class AdRewardDialogParam : IDialogParam
{
    public AdRewardDialogParam(int diamonds, int multiplier, LuckySpinResult spinResult)
    {
        Diamonds = diamonds;
        Multiplier = multiplier;
    }

    public int Diamonds { get; private set; }

    public int Multiplier { get; private set; }

    public int AdDiamonds { get { return Diamonds * Multiplier; } }
}
