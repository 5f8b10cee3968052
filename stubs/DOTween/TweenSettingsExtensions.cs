// Stand-in for DOTween's TweenSettingsExtensions (no Unity on .NET): the chained settings and the
// sequence builders; like DOTween's, they do nothing on a null or killed tween.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        static bool Live(Tween t) { return t != null && t.active; }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // On a Sequence the ease is stored but never read, because Sequence.Cycle moves its
            // timeline at an even speed. DOTween applies a sequence's ease to its whole timeline.
            if (Live(t))
            {
                t.ease = ease;
                t.curve = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (Live(t)) t.curve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (Live(t)) t.delay = delay;
            return t;
        }

        // -1 loops forever; each loop restarts from the start values.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (Live(t)) t.loops = loops;
            return t;
        }

        // True runs the tween on unscaled time, independent of Time.timeScale.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (Live(t)) t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Live(t)) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Live(t)) t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (Live(s)) s.Place(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (Live(s)) s.PlaceJoined(t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (Live(s)) s.Place(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (Live(s)) s.PlaceInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (Live(s)) s.PlaceCallback(s.duration, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (Live(s)) s.PlaceCallback(atPosition, callback);
            return s;
        }
    }
}
