/*
 * Tracks a daily-challenge streak stored through CacheUtil. UpdateDailyChallengeRewardInfo loads
 * the record lazily, once. On every call it recomputes from the clock whether a 12-hour cooldown
 * since the last win is running and whether the streak has lapsed after 36 hours. A win in
 * GameOver bumps the counters, stamps the win time, shows the reward dialog and saves.
 * DailyGameStart records a start time once per challenge count. Each count change is pushed to
 * DailyController.
 */
using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Persisted streak record: DateTime.MinValue marks a time that was never set, and currentGame -1
/// means no game has been started.
/// </summary>
[Serializable]
public class DailyChallengeRewardInfo
{
	public int continuousReward;         // the reward count has got continuous.
	public int challengeCount;                  // the total challenge count.
	public DateTime lastWinTime = DateTime.MinValue;
	public DateTime startTime = DateTime.MinValue;
	public int currentGame = -1;
};

public class RewardsController : MonoSingleton<RewardsController> 
{
	DateTime currentTime;
	bool shouldCountDown;
	float remainingTime;
	DailyChallengeRewardInfo dailyChallengeRewardInfo;
	const string dailyRewardFileName = "/dailyreward.dat";
    /// <summary>
    /// This is false only when the stored last win lies later than the current clock.
    /// </summary>
    public bool IsEnabled { get; protected set; }

	protected override void OnStart ()
	{
		UpdateDailyChallengeRewardInfo();
		MonoSingleton<DailyController>.Instance.SetDailyChallengeCount(dailyChallengeRewardInfo.challengeCount);
	}

	public void UpdateDailyChallengeRewardInfo()
	{
		currentTime = DateTime.Now;
		// The value is in hours and serves both as the cooldown length and as the expiry of a
		// started challenge.
		float second = 12.0f/*12小时*/;

		// The record is loaded once per instance; a load failure or missing data gives a fresh
		// record.
		if (dailyChallengeRewardInfo == null) {
			try
			{
               dailyChallengeRewardInfo = CacheUtil<DailyChallengeRewardInfo>.Load (dailyRewardFileName) ?? new DailyChallengeRewardInfo ();
			}
			catch (Exception)
			{
				dailyChallengeRewardInfo = new DailyChallengeRewardInfo ();
			}
            // A challenge started over 12 hours ago counts as finished: the count rises and the
            // start is cleared so it is not counted twice. This runs only on the first load.
            if (dailyChallengeRewardInfo.startTime != DateTime.MinValue)
            {
                if ((currentTime - dailyChallengeRewardInfo.startTime).TotalHours > second)
                {
                    dailyChallengeRewardInfo.challengeCount += 1;
                    dailyChallengeRewardInfo.startTime = DateTime.MinValue;
                    MonoSingleton<DailyController>.Instance.SetDailyChallengeCount(dailyChallengeRewardInfo.challengeCount);
                    Save();
                }
            }
		}
			
			
			
		// Example: a win at 10:00 seen at 15:00 is 5 hours, so the countdown runs for 7 hours
		// (25200 s). At 12:00 the next day it is 26 hours: no countdown, streak kept. After 36
		// hours the streak resets. A never-set win time is always past 36 hours, so it resets and
		// saves on every call.
		TimeSpan timeToLastWin = currentTime - dailyChallengeRewardInfo.lastWinTime;
		if(currentTime >= dailyChallengeRewardInfo.lastWinTime)
		{
			IsEnabled = true;
			if(timeToLastWin.TotalHours > 36)
			{
				dailyChallengeRewardInfo.continuousReward = 0;
				shouldCountDown = false;
				Save();
			}
			else if(timeToLastWin.TotalHours < 12)
			{
				shouldCountDown = true;
				TimeSpan ts =  dailyChallengeRewardInfo.lastWinTime.AddHours(second) - currentTime;
				remainingTime = (float)ts.TotalSeconds;
			}
			else
				shouldCountDown = false;
		}
		else
			IsEnabled = false;
	}

	public void GameOver(DailyRewardType type)
	{
		switch(type)
		{
		case DailyRewardType.Win:
			dailyChallengeRewardInfo.challengeCount += 1;
			// The streak cycles 1 to 7: values below 7 go up by one and 7 wraps to 1. Example: 6
			// becomes 7, and 7 becomes 1.
			dailyChallengeRewardInfo.continuousReward = dailyChallengeRewardInfo.continuousReward < 7 ? ++dailyChallengeRewardInfo.continuousReward : 1;
			dailyChallengeRewardInfo.lastWinTime = System.DateTime.Now;
			// Clearing the start stops the 12-hour auto-count on a later load from adding this
			// challenge again.
			dailyChallengeRewardInfo.startTime = DateTime.MinValue;

            MonoSingleton<DialogController>.Instance.ShowDialog(Dialog.DialogType.DailyRewardDialog, DialogShow.REPLACE_CURRENT, new DailyRewardDialogParam(true));

			Save();

			// This count is read before the new challengeCount is pushed to DailyController below.
			int challengCount = MonoSingleton<DailyController>.Instance.GetChallengeCount();
			PlatformUtils.ReportEvent("daily", "win_"+dailyChallengeRewardInfo.continuousReward, challengCount.ToString());
			MonoSingleton<DailyController>.Instance.SetDailyChallengeCount(dailyChallengeRewardInfo.challengeCount);

			
			LoginPlatformUtils.SaveData();
			break;
		}
	}

	public int GetContinuousReward()
	{
		return dailyChallengeRewardInfo.continuousReward;
	}

	public bool IsActive()
	{	
		UpdateDailyChallengeRewardInfo();
		// The state is refreshed first, so the answer follows the current clock.
		return !shouldCountDown && MonoSingleton<DailyController>.Instance.IsDailyUnlock();
	}

	public float GetRemainingTime()
	{
		UpdateDailyChallengeRewardInfo();
		if (shouldCountDown)	
		{
			return remainingTime;
		}

		return 0;
	}

	public void DailyGameStart()
	{
		// Only the first start for a given challengeCount records a time; restarting keeps the
		// original start. Because currentGame begins at -1, a count of 0 still registers.
		if (dailyChallengeRewardInfo.challengeCount > dailyChallengeRewardInfo.currentGame)
		{
			dailyChallengeRewardInfo.currentGame = dailyChallengeRewardInfo.challengeCount;
			dailyChallengeRewardInfo.startTime = DateTime.Now;
			Save();
		}
	}
    
	public void Save()
	{		
		CacheUtil<DailyChallengeRewardInfo>.Save (dailyChallengeRewardInfo, dailyRewardFileName);
	}

	public void SetChallengeCount(int count)
	{
		dailyChallengeRewardInfo.challengeCount = count;
		Save();
		MonoSingleton<DailyController>.Instance.SetDailyChallengeCount(dailyChallengeRewardInfo.challengeCount);
	}
}
