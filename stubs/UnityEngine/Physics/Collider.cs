// Stand-in for Unity's UnityEngine.Collider, BoxCollider and SphereCollider; bounds come from the transform, and physics queries test against them.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger;

        /// <summary>World-space axis-aligned bounds of the collider.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        /// <summary>Size of the shape in the object's own axes, scaled (used for a body's inertia).</summary>
        internal virtual Vector3 LocalSize()
        {
            return Vector3.zero;
        }

        /// <summary>Nearest entry of the ray into the shape within maxDistance; a ray starting inside does not hit.</summary>
        internal virtual bool RaycastShape(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            // A shape without its own test, BoxCollider included, is hit as its world axis-aligned
            // bounds. Unity tests the actual shape, so here a rotated box also catches rays
            // passing near its corners.
            return RaycastBox(bounds, ray, maxDistance, out distance, out normal);
        }

        internal virtual bool OverlapsSphere(Vector3 center, float radius)
        {
            // Here the sphere is tested against the axis-aligned bounds, not against the true
            // shape as Unity does, so a rotated box overlaps more than it would in Unity.
            Bounds b = bounds;
            Vector3 min = b.min, max = b.max;
            Vector3 closest = new Vector3(Mathf.Clamp(center.x, min.x, max.x),
                                          Mathf.Clamp(center.y, min.y, max.y),
                                          Mathf.Clamp(center.z, min.z, max.z));
            return (closest - center).sqrMagnitude <= radius * radius;
        }

        internal static bool RaycastBox(Bounds b, Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int nearAxis = -1;
            float nearSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = o[axis], da = d[axis], lo = min[axis], hi = max[axis];
                if (Mathf.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi)
                        return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1; t1 = t2; t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    nearAxis = axis;
                    nearSign = sign;
                }
                if (t2 < tFar)
                    tFar = t2;
                if (tNear > tFar)
                    return false;
            }
            if (nearAxis < 0 || tNear < 0f || tNear > maxDistance)
                return false;
            distance = tNear;
            Vector3 n = Vector3.zero;
            n[nearAxis] = nearSign;
            normal = n;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>Axis-aligned bounds around the eight corners of the box placed by the transform.</summary>
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 h = size * 0.5f;
                Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                    b.Encapsulate(t.TransformPoint(center + corner));
                }
                return b;
            }
        }

        internal override Vector3 LocalSize()
        {
            return Vector3.Scale(size, transform.lossyScale);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }
        }

        internal override Vector3 LocalSize()
        {
            return Vector3.one * (2f * WorldRadius);
        }

        internal override bool RaycastShape(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float q = oc.sqrMagnitude - r * r;
            if (q < 0f)
                return false;   // starts inside
            float disc = b * b - q;
            if (disc < 0f)
                return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t > maxDistance)
                return false;
            distance = t;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }

        internal override bool OverlapsSphere(Vector3 point, float r)
        {
            float sum = r + WorldRadius;
            return (WorldCenter - point).sqrMagnitude <= sum * sum;
        }
    }
}
