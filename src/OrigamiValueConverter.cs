/*
 * Converts linearly between Origami spring values and physical tension and friction, and each pair
 * of methods is the inverse of the other.
 */
using UnityEngine;

public class OrigamiValueConverter
{
    public static float GetTensionFromOrigamiValue(float oValue)
    {
        // Zero is special-cased to zero; otherwise, for example, Origami 40 gives (40 - 30) × 3.62
        // + 194 = 230.2.
        return (oValue == 0) ? 0 : (((oValue - 30f) * 3.62f) + 194f);
    }


    public static float GetOrigamiValueFromTension(float tension)
    {
        return (tension == 0) ? 0 : (((tension - 194f) / 3.62f) + 30f);
    }


    public static float GetFrictionFromOrigamiValue(float oValue)
    {
        return (oValue == 0) ? 0 : (((oValue - 8f) * 3f) + 25f);
    }


    public static float GetOrigamiValueFromFriction(float friction)
    {
        return (friction == 0) ? 0 : (((friction - 25f) / 3f) + 8f);
    }
}
