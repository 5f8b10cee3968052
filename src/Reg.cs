/// <summary>
/// Process-wide static state: the shared event dispatcher that every component uses with string
/// event names, plus flags, counters and two mode-order arrays for try mode and rewards.
/// </summary>
public static class Reg
{
    public static readonly AppEventDispatcher EventDispatcher = new AppEventDispatcher();
    public static bool ShouldLaunchLuckySpin = false;
    public static int AdRewardedCount = 0;
    public static bool IsLevelStringUpdated = true;
    public static int RewardsForSnakeTry = 0;

    public static string vipSource = string.Empty;
    public static bool isInTryMode = false;
    public static int triedModeNum = 0;
    public static int curTriedModeNum = 0;
    public static int lastTriedModeNum = 0;
    public static int[] modeArr = new int[] { 6, 5, 1, 2, 3, 4 };
    public static int[] modeArr2 = new int[] {1, 2, 3, 4, 5, 6};
}
