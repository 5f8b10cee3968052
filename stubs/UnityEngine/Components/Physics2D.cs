// Stand-in for UnityEngine's 2D colliders (no Unity on .NET): they hold their shape and enabled flag;
// nothing simulates, so the caller raises OnTriggerEnter2D itself.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class CircleCollider2D : Collider2D { }
}
