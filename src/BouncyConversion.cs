using UnityEngine;

/// <summary>
/// Maps the friendlier bounciness and speed (0 to about 34 each) to Origami tension and friction:
/// speed sets the tension, and bounciness lowers the friction from the value that just stops any
/// overshoot at that tension.
/// </summary>
public class BouncyConversion
{
    private float bouncyTension;
    private float bouncyFriction;

    public BouncyConversion(float speed, float bounciness)
    {
        float b = ProjectNormal(Normalize(bounciness / 1.7f, 0, 20f), 0f, 0.8f);
        float s = Normalize(speed / 1.7f, 0, 20f);
        bouncyTension = ProjectNormal(s, 0.5f, 200f);
        bouncyFriction = QuadraticOutInterpolation(b, NoBounceFriction(bouncyTension), 0.01f);
    }

    public float GetBouncyTension()
    {
        return bouncyTension;
    }

    public float GetBouncyFriction()
    {
        return bouncyFriction;
    }

    private static float Normalize(float value, float startValue, float endValue)
    {
        return (value - startValue) / (endValue - startValue);
    }

    private static float ProjectNormal(float n, float start, float end)
    {
        return start + (n * (end - start));
    }

    private static float QuadraticOutInterpolation(float t, float start, float end)
    {
        t = 2 * t - t * t;
        return t * end + (1f - t) * start;
    }

    /// <summary>
    /// The friction that stops a spring of this tension without bouncing, fitted by three cubics.
    /// </summary>
    private static float NoBounceFriction(float tension)
    {
        float x = tension;
        if (x <= 18)
        {
            return 0.0007f * x * x * x - 0.031f * x * x + 0.64f * x + 1.28f;
        }
        if (x <= 44)
        {
            return 0.000044f * x * x * x - 0.006f * x * x + 0.36f * x + 2f;
        }
        return 0.00000045f * x * x * x - 0.000332f * x * x + 0.1078f * x + 5.84f;
    }
}
