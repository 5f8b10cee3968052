// Stand-in for DOTween's static DOTween class (no Unity on .NET): new sequences and generic tweens of
// a float, an int (rounded) or a Vector3 through a getter and a setter.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Make(null, getter, setter, endValue, duration, TweenManager.Lerp);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenManager.Make(null, getter, setter, endValue, duration, (a, b, f) => (int)Math.Round(a + (b - a) * (double)f));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Make(null, getter, setter, endValue, duration, Vector3.LerpUnclamped);
        }
    }
}
