// Stand-in for DOTween's Ease (no Unity on .NET): the ease types the game uses, with DOTween's formulas
// (overshoot and amplitude 1.70158); the Flash eases are approximated by Linear and InQuad.
using System;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutCubic, OutQuart, OutBack, InOutBack, OutElastic, InOutElastic, InOutBounce, Flash, InFlash }

    static class Easing
    {
        const float Overshoot = 1.70158f;
        const float TwoPi = (float)(Math.PI * 2);

        // t runs from 0 to 1 over the tween; the result is the fraction of the way from start to end.
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.InQuad:
                case Ease.InFlash:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(2f - 2f * t, 3) / 2f;
                case Ease.OutQuart:
                    return 1f - (float)Math.Pow(1f - t, 4);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                case Ease.InOutBack:
                    const float s = Overshoot * 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                case Ease.OutElastic:
                    return Overshoot * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - Phase(0.3f)) * TwoPi / 0.3f) + 1f;
                case Ease.InOutElastic:
                    t = t * 2f - 1f;
                    float wave = (float)Math.Sin((t - Phase(0.45f)) * TwoPi / 0.45f);
                    if (t < 0f) return -0.5f * Overshoot * (float)Math.Pow(2, 10 * t) * wave;
                    return 0.5f * Overshoot * (float)Math.Pow(2, -10 * t) * wave + 1f;
                case Ease.InOutBounce:
                    return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) * 0.5f : OutBounce(2f * t - 1f) * 0.5f + 0.5f;
                default:
                    return t;
            }
        }

        static float Phase(float period)
        {
            return period / TwoPi * (float)Math.Asin(1f / Overshoot);
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }
}
