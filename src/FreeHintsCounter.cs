/*
 * Tracks a static count, clamped to 0–5, that sets a wait of 2^Count seconds, none when Count is
 * 0, measured from the last OnFreeHintLoaded call. LoadedTime starts at DateTime.MaxValue to mean
 * that nothing has loaded yet, and GetCountDownTime returns 0 in that state.
 */
using System;

public class FreeHintsCounter
{
    public static int Count { get; private set; }

    public static DateTime LoadedTime { get; private set; }

    static FreeHintsCounter()
    {
        LoadedTime = DateTime.MaxValue;
    }

    public static int GetNextValidSecondes()
    {
        if (Count <= 0)
        {
            return 0;
        }

        return (int)(Math.Pow(2, Count));
    }

    public static int GetCountDownTime()
    {
        if (LoadedTime == DateTime.MaxValue)
        {
            return 0;
        }

        TimeSpan spendSeconds = DateTime.Now - LoadedTime;
        if (spendSeconds.TotalSeconds > GetNextValidSecondes())
        {
            return 0;
        }

        return GetNextValidSecondes() - (int)spendSeconds.TotalSeconds;
    }

    public static void AdjustCounterOnWatching()
    {
        // Before any load, LoadedTime is MaxValue, so the span is negative and Count increments;
        // otherwise 95 seconds counts as 3 periods of 30 and lowers Count by 3.
        TimeSpan spendSeconds = DateTime.Now - LoadedTime;

        if (spendSeconds.TotalSeconds > 30)
        { //30s can watching ads
            int playedAdsCount = (int)Math.Min(spendSeconds.TotalSeconds / 30, int.MaxValue);

            Count -= playedAdsCount;
        }
        else
        {
            Count++;
        }

        if (Count < 0)
        {
            Count = 0;
        }
        else if (Count > 5)
        {
            Count = 5;
        }
    }

    public static void OnFreeHintLoaded()
    {
        LoadedTime = DateTime.Now;
    }
}
