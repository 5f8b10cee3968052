/*
 * Shows a countdown on the daily play mode button until the next reward, or disables the button
 * when daily is locked or rewards are off. Change runs once, one frame after Start, and seeds
 * remainingTime. LateUpdate then decrements it each frame and writes the formatted time to
 * targetItem.
 */
using System.Collections;
using UnityEngine;

public class DailyCountDown : PlayModeActivator
{
    private bool shouldShowCountDown;

    private float remainingTime = 0f;

    protected override void Start ()
    {
        base.Start ();
        StartCoroutine (Change ());
    }

    private IEnumerator Change ()
    {
        // Waits one frame before reading the controllers.
        yield return null;

        if (MonoSingleton<DailyController>.Instance.IsDailyUnlock () &&
            MonoSingleton<RewardsController>.Instance.IsEnabled)
        {
            remainingTime = MonoSingleton<RewardsController>.Instance.GetRemainingTime ();

            shouldShowCountDown = remainingTime > 0f;

            if (null != targetItem)
            {
                targetItem.SetButtonNormal ();
            }
        }
        else
        {
            shouldShowCountDown = false;

            if (null != targetItem)
            {
                targetItem.SetButtonDisabled ();
            }
        }
    }

    protected override void LateUpdate ()
    {
        if (shouldShowCountDown)
        {
            string timeStr = null;

            // The last tick can push the time slightly below zero and still format it; on the next
            // frame the else branch stops counting and the title is set to null once.
            if (remainingTime > 0f)
            {
                remainingTime -= Time.deltaTime;

                timeStr = DateTimeUtil.FormatTime (remainingTime);
            }
            else
            {
                shouldShowCountDown = false;
            }

            if (null != targetItem)
            {
                targetItem.SetTitleText (timeStr);
            }
        }
    }
}
