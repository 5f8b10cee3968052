/*
 * Decides whether the daily challenge guide trigger should fire: its config must exist and the
 * Daily play mode entry must exist and be activatable. The player's unlocked level must be past
 * the mode's unlock level. As a side effect it stores a DailyChallengeContext on DailyController,
 * even when the result is false.
 */
using UnityEngine;
public class DailyChallengeUnlockedTriggerContidion : TriggerBaseCondition
{
    public override bool Detect(TriggerBaseContext ctx)
    {
        SimpleJSON.JSONNode config = MonoSingleton<ConfigController>.Instance.GetTrigger("daily_challenge_guide");
        if(config == null)
        {
            return false;
        }
        //需要1.获取解锁关卡
        PlayModeEntryInfo entryInfo = MonoSingleton<PlayModeController>.Instance.GetEntryInfo(PlayMode.Daily);
        if(entryInfo == null)
        {
            return false;
        }
        if(!entryInfo.CanActive())
        {
            return false;
        }
        int unlockedRequireLevel = entryInfo.UnlockLevel;
        // max_miss is only carried into the shared context here, not used in the decision.
        int maxMiss = config["max_miss"].AsInt;

        DailyChallengeContext context = new DailyChallengeContext
        {
            unlockedRequireLevel = unlockedRequireLevel,
            maxMiss = maxMiss,
        };

        MonoSingleton<DailyController>.Instance.dailyChallengeContext = context;

        //需要2.已经解锁
        bool unlocked = MonoSingleton<LevelController>.Instance.GetUnlockedLevelOrdinal() > context.unlockedRequireLevel;

        return unlocked;
    }
}
