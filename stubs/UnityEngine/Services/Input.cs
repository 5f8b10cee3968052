// Stand-in for UnityEngine.Input (no Unity on .NET): state that the host or a test sets between
// frames. A key press or a mouse button change counts as "this frame" during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, A = 97, B = 98 }

    public static class Input
    {
        static readonly HashSet<int> held = new HashSet<int>();
        static readonly Dictionary<int, int> releasedIn = new Dictionary<int, int>();
        static readonly Dictionary<KeyCode, int> pressedIn = new Dictionary<KeyCode, int>();

        static Input()
        {
            EngineLoop.Resetting += () =>
            {
                held.Clear();
                releasedIn.Clear();
                pressedIn.Clear();
                mousePosition = acceleration = Vector3.zero;
            };
        }

        public static Vector3 mousePosition { get; set; }

        public static Vector3 acceleration { get; set; }

        public static void SetMouseButton(int button, bool down)
        {
            if (down) held.Add(button);
            else if (held.Remove(button)) releasedIn[button] = Time.frameCount + 1;
        }

        public static void PressKey(KeyCode key) { pressedIn[key] = Time.frameCount + 1; }

        public static bool GetMouseButton(int button) { return held.Contains(button); }

        public static bool GetMouseButtonUp(int button)
        {
            return releasedIn.TryGetValue(button, out int frame) && frame == Time.frameCount;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressedIn.TryGetValue(key, out int frame) && frame == Time.frameCount;
        }
    }
}
