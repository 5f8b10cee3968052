using System.Collections.Generic;

/// <summary>
/// Full-screen ads by ad position (2 is the one after a won level), through AndroidAdBridge.
/// </summary>
public static class AppInterstialAd
{
    public const int LevelWinPosition = 2;

    private static readonly HashSet<int> loadedPositions = new HashSet<int>();

    public static void LoadAd(int position)
    {
        if (!loadedPositions.Contains(position))
        {
            AndroidAdBridge.Instance.LoadInterstitial(position);
        }
    }

    /// <summary>
    /// Shows the level-win ad after the given level when the strategy wants one there and one is
    /// loaded; it is used up by showing.
    /// </summary>
    public static bool ShowInterstialAd(int levelOrdinal)
    {
        if (!UserStrategy.ShouldShowWinAD(levelOrdinal) || !loadedPositions.Remove(LevelWinPosition))
        {
            return false;
        }
        AppAdConfigs.IgnoreNextResumeAd = true;
        AndroidAdBridge.Instance.ShowInterstitial(LevelWinPosition);
        return true;
    }

    public static void HandleLoaded(int position)
    {
        loadedPositions.Add(position);
    }

    public static void Reset()
    {
        loadedPositions.Clear();
    }
}
