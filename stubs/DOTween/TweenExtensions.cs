// Stand-in for DOTween's TweenExtensions (no Unity on .NET): control of a running tween; like DOTween's,
// they do nothing on a null or killed tween, nor on a tween nested in a sequence.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        static bool Controllable(Tween t) { return t != null && t.active && t.parent == null; }

        // complete: jump to the end first, firing OnComplete (not for infinite loops).
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Controllable(t)) return;
            if (complete && t.loops >= 0 && !t.complete)
            {
                t.elapsedDelay = t.delay;
                t.elapsed = t.duration * t.loops;
                t.Goto(t.elapsed);
            }
            t.Stop();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (Controllable(t) && !t.complete) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (Controllable(t)) t.playing = false;
            return t;
        }

        // Back to the start values, and plays from there.
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!Controllable(t)) return;
            t.elapsed = 0f;
            t.elapsedDelay = includeDelay ? 0f : t.delay;
            t.ResetLoops();
            t.playing = true;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing;
        }
    }
}
