/*
 * Holds the daily challenge's unlock level and maximum count settings.
 */
using UnityEngine;

public class DailyChallengeContext
{
    public int unlockedRequireLevel;//解锁前所需达到的level数
    public int maxMiss;//显示dialog需要提交最大number
}
