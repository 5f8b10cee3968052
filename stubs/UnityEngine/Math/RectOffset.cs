// Stand-in for UnityEngine's RectOffset (no Unity on .NET): the four edge offsets of a layout's padding.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }
}
