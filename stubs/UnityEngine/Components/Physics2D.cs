// Stand-in for UnityEngine's 2D colliders and the part of its 2D physics the scripts rely on (no Unity
// on .NET): each frame, after FixedUpdate, every two active, enabled colliders that overlap (a box by
// its size, a circle by its radius, at their transforms' world position and scale) get
// OnTriggerEnter2D(other) on the first frame they overlap and OnTriggerStay2D(other) on the frames
// after, sent as messages. Nothing is moved or pushed apart, and no other physics message is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Collider2D() { Physics2D.colliders.Add(this); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    internal static class Physics2D
    {
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        static HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        static Physics2D()
        {
            EngineLoop.Resetting += () =>
            {
                colliders.Clear();
                touching.Clear();
            };
        }

        // Called once a frame by the engine loop; guard runs each message so that one that throws is
        // reported and the others still go.
        internal static void Step(Action<Action> guard)
        {
            colliders.RemoveAll(c => c.isDestroyed);
            List<Collider2D> live = colliders.Where(c => c.owner != null && !c.owner.isAsset && c.isActiveAndEnabled).ToList();
            var pairs = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if (Overlap(live[i], live[j])) pairs.Add(new KeyValuePair<Collider2D, Collider2D>(live[i], live[j]));
            HashSet<KeyValuePair<Collider2D, Collider2D>> before = touching;
            touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>(pairs);
            foreach (KeyValuePair<Collider2D, Collider2D> pair in pairs)
            {
                string message = before.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                guard(() => pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver));
                guard(() => pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver));
            }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D && b is BoxCollider2D) return Overlap(b, a);
            Vector2 d = (Vector2)b.transform.position - (Vector2)a.transform.position;
            if (!(a is BoxCollider2D box)) return d.magnitude < Radius((CircleCollider2D)a) + Radius((CircleCollider2D)b);
            Vector2 half = HalfSize(box);
            if (b is BoxCollider2D other)
            {
                Vector2 otherHalf = HalfSize(other);
                return Mathf.Abs(d.x) < half.x + otherHalf.x && Mathf.Abs(d.y) < half.y + otherHalf.y;
            }
            // The circle's centre to the nearest point of the box.
            var outside = new Vector2(Mathf.Max(Mathf.Abs(d.x) - half.x, 0f), Mathf.Max(Mathf.Abs(d.y) - half.y, 0f));
            return outside.magnitude < Radius((CircleCollider2D)b);
        }

        static Vector2 HalfSize(BoxCollider2D box)
        {
            Vector3 scale = box.transform.lossyScale;
            return new Vector2(Mathf.Abs(box.size.x * scale.x), Mathf.Abs(box.size.y * scale.y)) * 0.5f;
        }

        static float Radius(CircleCollider2D circle)
        {
            Vector3 scale = circle.transform.lossyScale;
            return circle.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
        }
    }
}
