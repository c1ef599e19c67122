// Stand-in for Unity's 3D physics queries: Ray, RaycastHit, Physics.Raycast, Collider, BoxCollider and Rigidbody.
// A raycast answers from the enabled colliders of active objects, their positions and sizes; nothing is simulated.
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        /// <summary>The nearest collider on the ray within the distance whose object's layer is in the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                float distance;
                if (collider.IntersectRay(ray, out distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance) };
                }
            }
            return found;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>Where the ray first meets the collider, as a distance along it.</summary>
        internal virtual bool IntersectRay(Ray ray, out float distance) { distance = 0f; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // The slab test in the box's own space; the ray's parameter is the same in both spaces.
        internal override bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis], t2 = (max[axis] - o[axis]) / d[axis];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tMin = Mathf.Max(tMin, t1);
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
    }
}
