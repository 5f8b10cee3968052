// Stand-in for DOTween's Tweener (no Unity on .NET): eases one value from the start it reads when it
// begins (after its delay) to its end value.
using System;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        readonly Action begin;
        readonly Action<float> apply;

        // begin reads the start value; apply sets the value at an eased fraction (1 = the end value).
        internal Tweener(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
        }

        internal override bool Begin()
        {
            if (TargetLost) return false;
            try
            {
                begin();
                return true;
            }
            catch (Exception e)
            {
                TweenManager.Report(e);
                return false;
            }
        }

        internal override bool Cycle(float position)
        {
            float t = duration > 0f ? position / duration : 1f;
            if (curve == null) return Apply(Easing.Evaluate(ease, t));
            float curveLength = curve.keys.Length > 0 ? curve.keys[curve.keys.Length - 1].time : 1f;
            return Apply(curve.Evaluate(t * curveLength));
        }

        internal override void Rewind()
        {
            Apply(0f);
        }

        bool Apply(float fraction)
        {
            if (TargetLost) return false;
            try
            {
                apply(fraction);
                return true;
            }
            catch (Exception e)
            {
                TweenManager.Report(e);
                return false;
            }
        }
    }
}
