// Stand-in for Unity's 2D physics: Collider2D, CircleCollider2D, PolygonCollider2D, Rigidbody2D, Collision2D and Physics2D.
// No forces: bodies move where the scripts put them; a step finds the colliders that touch and sends
// OnCollisionEnter2D/OnCollisionExit2D to both objects, and point tests answer from the colliders' shapes.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Collider2D : Component
    {
        public Collider2D() { Physics2D.StepEachFrame(); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal bool IsLive => enabled && gameObject.activeInHierarchy;

        /// <summary>Whether a world point lies inside the collider.</summary>
        public bool OverlapPoint(Vector2 point) => IsLive && ContainsLocal(transform.InverseTransformPoint(point));

        internal virtual bool ContainsLocal(Vector2 local) => false;

        // The shape as a world centre and radius that holds it, for the contact test.
        internal virtual float WorldRadius => 0f;
        internal Vector2 WorldCenter => transform.TransformPoint(offset);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool ContainsLocal(Vector2 local) => (local - offset).sqrMagnitude <= radius * radius;

        internal override float WorldRadius
        {
            get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        // Even-odd rule over the path's edges.
        internal override bool ContainsLocal(Vector2 local)
        {
            var p = local - offset;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }

        /// <summary>Moves the body (and its transform) to a position.</summary>
        public void MovePosition(Vector2 position) { transform.position = new Vector3(position.x, position.y, transform.position.z); }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        public static bool autoSyncTransforms { get; set; } = true;

        static bool s_Stepping;

        // The player loop steps the 2D world at the start of each frame, so contacts made by the last frame's
        // moves reach the scripts before this frame's FixedUpdate and Update.
        internal static void StepEachFrame()
        {
            if (s_Stepping) return;
            s_Stepping = true;
            World.FrameStarted += () => Simulate(Time.fixedDeltaTime);
        }

        static readonly HashSet<(Collider2D, Collider2D)> Ignored = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => IgnoreCollision(collider1, collider2, true);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (ignore) Ignored.Add(Pair(collider1, collider2)); else Ignored.Remove(Pair(collider1, collider2));
        }

        /// <summary>One physics step (run each frame once a 2D collider exists): colliders of bodies that touch,
        /// at least one body not kinematic, get OnCollisionEnter2D when they start touching and OnCollisionExit2D when they part.</summary>
        public static void Simulate(float step)
        {
            var live = new List<(Collider2D c, Rigidbody2D rb, Vector2 center, float radius)>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.IsLive || c.isTrigger) continue;
                var rb = c.attachedRigidbody;
                if (rb != null) live.Add((c, rb, c.WorldCenter, c.WorldRadius));
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i];
                    var b = live[j];
                    if (a.rb == b.rb || (a.rb.isKinematic && b.rb.isKinematic) || Ignored.Contains(Pair(a.c, b.c))) continue;
                    float reach = a.radius + b.radius;
                    if ((a.center - b.center).sqrMagnitude <= reach * reach) now.Add(Pair(a.c, b.c));
                }
            var before = _touching;
            _touching = now;
            foreach (var p in now) if (!before.Contains(p)) Send("OnCollisionEnter2D", p.Item1, p.Item2);
            foreach (var p in before) if (!now.Contains(p) && p.Item1 != null && p.Item2 != null) Send("OnCollisionExit2D", p.Item1, p.Item2);
        }

        static void Send(string message, Collider2D a, Collider2D b)
        {
            SendTo(a, message, new Collision2D { collider = b, otherCollider = a });
            SendTo(b, message, new Collision2D { collider = a, otherCollider = b });
        }

        // Collision messages reach every script on the collider's object, enabled or not, as in Unity.
        static void SendTo(Collider2D target, string message, Collision2D collision)
        {
            if (target == null) return;
            foreach (var script in target.GetComponents<MonoBehaviour>())
                for (var t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collision2D) }, null);
                    if (m == null) continue;
                    try { m.Invoke(script, new object[] { collision }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
        }
    }
}
