// Stand-in for UnityEngine's Animator and ParticleSystem (no Unity on .NET): they hold the
// parameters and settings given to them and animate or emit nothing; an animator's events still fire.
using System.Collections.Generic;

namespace UnityEngine
{
    // Unity's animation events: the clip an animator plays calls a method by name on its object once
    // it has played that long. A view lists the events; the clip plays while the object is active.
    [System.Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public AnimationEvent[] events = new AnimationEvent[0];
        float played;

        static Animator()
        {
            EngineLoop.TweenUpdate += (deltaTime, unscaled) => { foreach (Animator a in all.ToArray()) a.Play(deltaTime); };
            EngineLoop.Resetting += all.Clear;
        }

        public Animator() { all.Add(this); }

        void Play(float deltaTime)
        {
            if (isDestroyed) all.Remove(this);
            if (isDestroyed || events.Length == 0 || owner == null || owner.isAsset || !isActiveAndEnabled) return;
            float from = played;
            played += deltaTime;
            foreach (AnimationEvent e in events)
                if (e.time >= from && e.time < played) EngineLoop.Later(() => owner.SendMessage(e.functionName));
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public void SetTrigger(string name) { parameters[name] = true; }
    }

    public class ParticleSystem : Component
    {
        float emissionRate = 10f;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { }

        public void Pause() { }

        public void Clear() { }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime
            {
                get { return system.emissionRate; }
                set { system.emissionRate = value.constant; }
            }
        }
    }
}
