// Stand-in for UnityEngine's Random (no Unity on .NET): one shared generator; the int Range leaves out its max, the float Range takes both ends.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // From 0 to 1, both included.
        private static float value => (float)(generator.Next() / (double)(int.MaxValue - 1));

        // The ends may come in either order.
        public static float Range(float min, float max) => min + (max - min) * value;

        // With max below min Unity answers from (max, min].
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? generator.Next(min, max) : generator.Next(max + 1, min + 1);
        }

        [Obsolete("Use Random.Range instead")]
        public static int RandomRange(int min, int max) => Range(min, max);
    }
}
