/*
 * Small math helpers: linear remapping between ranges and clamping.
 */
using UnityEngine;

public class SpringUtil 
{
    public static float MapValueFromRangeToRange(float value, float fromLow, float fromHigh, float toLow, float toHigh)
    {
        float fromRangeSize = fromHigh - fromLow;
        float toRangeSize = toHigh - toLow;
        // For example, 5 mapped from 0..10 onto 100..200 gives 0.5 × 100 + 100 = 150.
        float valueScale = (value - fromLow) / fromRangeSize;
        return toLow + (valueScale * toRangeSize);
    }

    public static float Clamp(float value,float low,float high)
    {
        // When low exceeds high, high wins.
        return Mathf.Min(Mathf.Max(value,low),high);
    }
}
