// Stand-in for UnityEngine's AnimationCurve (no Unity on .NET): keys joined by cubic Hermite segments, as Unity evaluates them, with the wrap modes past either end.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        // In time order.
        public Keyframe[] keys;
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            Keyframe first = keys[0], last = keys[keys.Length - 1];
            float length = last.time - first.time;
            if (length <= 0f)
            {
                return first.value;
            }
            WrapMode mode = time < first.time ? preWrapMode : time > last.time ? postWrapMode : WrapMode.ClampForever;
            float t = time - first.time;
            if (mode == WrapMode.Loop)
            {
                t -= (float)Math.Floor(t / length) * length;
            }
            else if (mode == WrapMode.PingPong)
            {
                t -= (float)Math.Floor(t / (2f * length)) * 2f * length;
                if (t > length) t = 2f * length - t;
            }
            time = first.time + Math.Clamp(t, 0f, length);

            int i = 0;
            while (i < keys.Length - 2 && time > keys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = keys[i], k1 = keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                // An infinite slope holds the left key's value up to the next key.
                return time >= k1.time ? k1.value : k0.value;
            }
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value
                + (s3 - 2f * s2 + s) * dt * k0.outTangent
                + (-2f * s3 + 3f * s2) * k1.value
                + (s3 - s2) * dt * k1.inTangent;
        }
    }
}
