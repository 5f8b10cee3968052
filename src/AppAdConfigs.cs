using UnityEngine;

public static class AppAdConfigs
{
    /// <summary>
    /// Set when a full-screen ad is shown: the app pauses behind the ad, and the resume that follows
    /// is not the player coming back.
    /// </summary>
    public static bool IgnoreNextResumeAd = false;

    /// <summary>
    /// The app's config for an ad position, or null when it has none or sends something unreadable.
    /// </summary>
    public static DraviVik.AdPositionConfig GetAdConfig(int position)
    {
        string json = AndroidAdBridge.Instance.GetAdConfig(position);
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        try
        {
            return JsonUtility.FromJson<DraviVik.AdPositionConfig>(json);
        }
        catch
        {
            return null;
        }
    }
}
