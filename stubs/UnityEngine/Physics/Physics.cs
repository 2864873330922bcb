// Stand-in for Unity's UnityEngine.Physics queries (Raycast, OverlapSphere) over the enabled colliders of active objects, honouring layer masks.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        static List<Collider> ActiveColliders(int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled)
                    continue;
                int layer = c.gameObject.layer;
                if (((1 << layer) & layerMask) == 0)
                    continue;
                result.Add(c);
            }
            return result;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>The nearest collider the ray enters within maxDistance, on a layer of layerMask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in ActiveColliders(layerMask))
            {
                float distance;
                Vector3 normal;
                if (c.RaycastShape(ray, best, out distance, out normal) && (!found || distance < best))
                {
                    found = true;
                    best = distance;
                    hitInfo = new RaycastHit(c, ray.GetPoint(distance), normal, distance);
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, AllLayers);
        }

        /// <summary>Every enabled collider of an active object on a layer of layerMask touching the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in ActiveColliders(layerMask))
            {
                if (c.OverlapsSphere(position, radius))
                    result.Add(c);
            }
            return result.ToArray();
        }
    }

    public struct RaycastHit
    {
        Collider m_Collider;
        Vector3 m_Point;
        Vector3 m_Normal;
        float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        /// <summary>
        /// This is always the collider's own transform here, while Unity gives the transform of the
        /// attached Rigidbody when there is one.
        /// </summary>
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }
}
