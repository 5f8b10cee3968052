// Stand-in for DOTween's tween manager (no Unity on .NET): keeps the running tweens, moves them on
// each frame of the engine loop (unscaled time for SetUpdate(true)) and drops them all when the
// engine resets.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.TweenUpdate += Update;
            EngineLoop.Resetting += () =>
            {
                foreach (Tween t in tweens) t.active = false;
                tweens.Clear();
            };
        }

        internal static void Add(Tween t) { tweens.Add(t); }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.active && t.playing) t.Advance((t.independentUpdate ? unscaledDeltaTime : deltaTime) * t.timeScale);
            }
        }

        // The running top-level tweens of a target, for the shortcuts on Component.
        internal static List<Tween> OfTarget(object target)
        {
            return tweens.Where(t => ReferenceEquals(t.target, target)).ToList();
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return new Tweener(target, duration, () => start = getter(), f => setter(f == 1f ? endValue : lerp(start, endValue, f)));
        }

        internal static float Lerp(float a, float b, float f) { return a + (b - a) * f; }

        // A callback's exception is reported as the game's error of this frame and the tweens go on.
        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            EngineLoop.Errors.Add(e);
            Debug.LogException(e);
        }
    }
}
