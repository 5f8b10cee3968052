using System;
using UnityEngine;

/// <summary>
/// Diamonds for the free-hint video. Count follows the player's watching rhythm by the rule
/// FreeHintsCounter keeps for its countdown: a video watched soon after it loaded adds one, every
/// 30 s waited since the load takes one off. The higher the count, the smaller the reward.
/// </summary>
public class VideoRewardUtil : MonoSingleton<VideoRewardUtil>
{
    // Diamonds by Count; a count past the end gets the last value.
    private static readonly int[] rewards = { 25, 20, 15, 12, 10, 8 };

    public int Count { get; private set; }

    private DateTime loadedTime = DateTime.MaxValue;

    public int GetRewardNum()
    {
        return rewards[Mathf.Clamp(Count, 0, rewards.Length - 1)];
    }

    public int GetFreeHintMinRewardNum()
    {
        return rewards[rewards.Length - 1];
    }

    public void OnFreeHintLoaded()
    {
        loadedTime = DateTime.Now;
    }

    public void AdjustCounterOnWatching()
    {
        TimeSpan spend = DateTime.Now - loadedTime;
        if (spend.TotalSeconds > 30)
        {
            Count -= (int)Math.Min(spend.TotalSeconds / 30, rewards.Length);
        }
        else
        {
            Count++;
        }
        Count = Mathf.Clamp(Count, 0, rewards.Length);
        Reg.EventDispatcher.DispatchEventWith<int>(EventName.ADJUST_COUNTER_ON_WATCHING, Count);
    }

    /// <summary>
    /// The loaded video is used up; the next watch counts from the next load.
    /// </summary>
    public void OnVideoRewarded()
    {
        loadedTime = DateTime.MaxValue;
    }
}
