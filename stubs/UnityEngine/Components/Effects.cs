// Stand-in for UnityEngine's Animator and ParticleSystem (no Unity on .NET): they hold the
// parameters and settings given to them and animate or emit nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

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
