// Stand-in for DOTween's Tween (no Unity on .NET): what tweens and sequences share — delay, loops,
// ease, update mode, callbacks, pause and kill — and the clock that moves one through its loops.
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        // Speeds this tween up or slows it down, on top of the game's time.
        public float timeScale = 1f;

        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool independentUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal Sequence parent;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool complete;
        internal int completedLoops;
        internal float elapsedDelay;
        internal float elapsed;

        protected Tween()
        {
            TweenManager.Add(this);
        }

        // DOTween's safe mode: a tween whose target was destroyed stops without an error.
        internal bool TargetLost
        {
            get { return target is Object o && o == null; }
        }

        // Reads the start values; false when the target is gone.
        internal abstract bool Begin();

        // Moves to a position within the current loop; false when the target is gone.
        internal abstract bool Cycle(float position);

        // Goes back to the start of a loop.
        internal abstract void Rewind();

        // A top-level tween's frame: the delay first, then the tween itself.
        internal void Advance(float deltaTime)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
            }
            elapsed += deltaTime;
            if (!Goto(elapsed) || complete) Stop();
        }

        // Moves to a time counted from the end of the delay, across the loops.
        internal bool Goto(float time)
        {
            if (!started)
            {
                started = true;
                if (!Begin()) return false;
            }
            while (!complete)
            {
                float loopStart = completedLoops * duration;
                if (duration > 0f && time < loopStart + duration) return Cycle(time - loopStart);
                if (!Cycle(duration)) return false;
                completedLoops++;
                if (duration <= 0f || loops >= 0 && completedLoops >= loops)
                {
                    complete = true;
                    playing = false;
                    TweenManager.Call(onComplete);
                    return true;
                }
                Rewind();
            }
            return true;
        }

        internal void ResetLoops()
        {
            completedLoops = 0;
            complete = false;
            if (started) Rewind();
        }

        internal virtual void Stop()
        {
            if (!active) return;
            active = false;
            playing = false;
            TweenManager.Remove(this);
            TweenManager.Call(onKill);
        }
    }
}
