// Stand-in for Unity's 2D physics (UnityEngine): box colliders with world bounds, rigid bodies
// moved by their velocity each frame, and the overlap queries over enabled colliders.
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal bool Live => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                // Rotation is ignored, so a rotated box keeps its unrotated extents, whereas
                // Unity's bounds enclose the rotated box.
                Vector3 scale = Lossy(transform);
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }

        private static Vector3 Lossy(Transform t)
        {
            Vector3 s = t.localScale;
            for (Transform p = t.parent; p != null; p = p.parent)
                s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
            return s;
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic
    }

    /// <summary>A body that moves by its velocity under gravity each frame (the host's physics step).</summary>
    public sealed class Rigidbody2D : Component
    {
        internal const float Gravity = 20f;
        private Vector2 velocityValue;

        public RigidbodyType2D bodyType { get; set; }
        public float angularVelocity { get; set; }
        public Vector2 velocity { get => velocityValue; set => velocityValue = value; }
        public Vector2 position => transform.position;

        /// <summary>One physics step: gravity, flight, and resting on any collider below.</summary>
        internal void Simulate(float dt)
        {
            if (bodyType != RigidbodyType2D.Dynamic || !gameObject.activeInHierarchy) return;
            // Gravity here is a fixed 20 units per second squared with no gravity scale, where
            // Unity uses Physics2D.gravity times gravityScale. Bodies stop only when they land on
            // top of a collider; sides and undersides do not block them, unlike Unity.
            velocityValue += Vector2.down * (Gravity * dt);
            Vector3 next = transform.position + (Vector3)(velocityValue * dt);
            Collider2D own = GetComponent<Collider2D>();
            float half = own != null ? own.bounds.extents.y : 0f;
            foreach (Collider2D c in Physics2D.Colliders())
            {
                if (c == own || c.isTrigger || c.attachedRigidbody == this) continue;
                Bounds b = c.bounds;
                bool over = next.x >= b.min.x && next.x <= b.max.x;
                if (over && velocityValue.y <= 0f && transform.position.y - half >= b.max.y - 0.05f && next.y - half < b.max.y)
                {
                    next.y = b.max.y + half;
                    velocityValue = new Vector2(velocityValue.x * 0.9f, 0f);
                }
            }
            transform.position = next;
            transform.Rotate(0f, 0f, angularVelocity * dt);
        }
    }

    public class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point) => Colliders()
            .Where(c => Contains(c.bounds, point))
            .ToArray();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => Colliders()
            .Where(c => Vector2.Distance(c.bounds.ClosestPoint(point), point) <= radius)
            .ToArray();

        internal static Collider2D[] Colliders() => Engine.All<Collider2D>().Where(c => c.Live).ToArray();

        private static bool Contains(Bounds b, Vector2 p) => p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
    }
}
