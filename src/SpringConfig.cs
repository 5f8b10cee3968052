/*
 * Holds physical tension and friction for a spring. It is built directly, from Origami values
 * through OrigamiValueConverter, or from bounciness and speed through BouncyConversion and then
 * the Origami route.
 */
using UnityEngine;

[System.Serializable]
public class SpringConfig
{
    /// <summary>
    /// Origami 40 and 7 map to tension 230.2 and friction (7 - 8) × 3 + 25 = 22.
    /// </summary>
    public static readonly SpringConfig DEFAULT = FromOrigamiTensionAndFriction(40, 7);

    // Tension and friction for the underlying spring.
    public float tension;
    public float friction;

    public SpringConfig(float tension, float friction)
    {
        this.tension = tension;
        this.friction = friction;
    }

    public static SpringConfig FromOrigamiTensionAndFriction(float qcTension, float qcFriction)
    {
        return new SpringConfig(OrigamiValueConverter.GetTensionFromOrigamiValue(qcTension),
                OrigamiValueConverter.GetFrictionFromOrigamiValue(qcFriction));
    }

    public static SpringConfig FromBouncinessAndSpeed(float bounciness, float speed)
    {
        BouncyConversion bouncyConversion = new BouncyConversion(speed, bounciness);
        return FromOrigamiTensionAndFriction(bouncyConversion.GetBouncyTension(), bouncyConversion.GetBouncyFriction());
    }

}
