// Stand-in for Unity's UnityEngine.Collision and ContactPoint, the data of a collision message; the host or a test builds them as the engine would.
namespace UnityEngine
{
    public struct ContactPoint
    {
        Vector3 m_Point;
        Vector3 m_Normal;
        Collider m_ThisCollider;
        Collider m_OtherCollider;
        float m_Separation;

        /// <summary>Not in Unity's API (the engine fills it): lets the host describe a contact.</summary>
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation = 0f)
        {
            m_Point = point;
            m_Normal = normal;
            m_ThisCollider = thisCollider;
            m_OtherCollider = otherCollider;
            m_Separation = separation;
        }

        public Vector3 point { get { return m_Point; } }
        public Collider thisCollider { get { return m_ThisCollider; } }
    }

    public class Collision
    {
        readonly Collider m_Collider;
        readonly ContactPoint[] m_Contacts;
        readonly Vector3 m_RelativeVelocity;

        public Collision()
        {
            m_Contacts = new ContactPoint[0];
        }

        /// <summary>Not in Unity's API (the engine fills it): the other collider, the contacts and the relative velocity.</summary>
        public Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            m_Collider = other;
            m_Contacts = contacts ?? new ContactPoint[0];
            m_RelativeVelocity = relativeVelocity;
        }

        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }
}
