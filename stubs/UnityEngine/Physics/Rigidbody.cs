// Stand-in for Unity's UnityEngine.Rigidbody: keeps velocity, mass and constraints, forces change the velocities, and each physics step moves a non-kinematic body's transform (no gravity, no contacts).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        static Rigidbody() { EngineHooks.Ensure(); }

        Vector3 m_Velocity;
        Vector3 m_AngularVelocity;
        float m_Mass = 1f;
        bool m_HasInertiaTensor;
        Vector3 m_InertiaTensor;

        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Mathf.Max(value, 1e-7f); }
        }

        /// <summary>The body's world position (its transform's).</summary>
        public Vector3 position
        {
            get { return transform.position; }
            // Writes the transform at once in this stub, while in Unity a Rigidbody.position write
            // reaches the transform only after the next physics step.
            set { transform.position = value; }
        }

        /// <summary>The body's world rotation (its transform's).</summary>
        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// Diagonal inertia in the body's frame. Unless set, it is that of a solid box of the body's mass
        /// spanning its own colliders (a unit cube when it has none).
        /// </summary>
        public Vector3 inertiaTensor
        {
            get { return m_HasInertiaTensor ? m_InertiaTensor : ComputeInertiaTensor(); }
            set { m_InertiaTensor = value; m_HasInertiaTensor = true; }
        }

        public Quaternion inertiaTensorRotation
        {
            // Always identity in this stub, so AddTorque's principal frame is just the transform's
            // rotation; Unity derives this rotation from the body's colliders.
            get { return Quaternion.identity; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            m_Velocity += VelocityChange(force, m_Mass, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Work in the principal frame of the inertia tensor: dw = R * (R^-1 * torque / I).
            Quaternion frame = transform.rotation * inertiaTensorRotation;
            Vector3 local = Quaternion.Inverse(frame) * torque;
            Vector3 inertia = inertiaTensor;
            Vector3 scaled = new Vector3(Divide(local.x, inertia.x), Divide(local.y, inertia.y), Divide(local.z, inertia.z));
            switch (mode)
            {
                case ForceMode.Force:
                    m_AngularVelocity += frame * scaled * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    m_AngularVelocity += frame * scaled;
                    break;
                case ForceMode.Acceleration:
                    m_AngularVelocity += torque * Time.fixedDeltaTime;
                    break;
                default:
                    m_AngularVelocity += torque;
                    break;
            }
        }

        public void MoveRotation(Quaternion rot)
        {
            // Sets the transform at once in this stub, unlike Unity, which applies MoveRotation
            // during the next physics step.
            transform.rotation = rot;
        }

        static Vector3 VelocityChange(Vector3 force, float mass, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return force / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / mass;
                default: return force;
            }
        }

        static float Divide(float a, float b)
        {
            return b > 1e-7f ? a / b : 0f;
        }

        Vector3 ComputeInertiaTensor()
        {
            Vector3 size = Vector3.zero;
            bool any = false;
            foreach (Collider c in GetComponents<Collider>())
            {
                Vector3 s = c.LocalSize();
                size = new Vector3(Mathf.Max(size.x, s.x), Mathf.Max(size.y, s.y), Mathf.Max(size.z, s.z));
                any = true;
            }
            if (!any)
                size = Vector3.one;
            float k = m_Mass / 12f;
            return new Vector3(k * (size.y * size.y + size.z * size.z),
                               k * (size.x * size.x + size.z * size.z),
                               k * (size.x * size.x + size.y * size.y));
        }

        /// <summary>One physics step: constraints, drag, then the transform moves by the velocities.</summary>
        internal void Step(float dt)
        {
            if (isKinematic)
                return;

            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) m_Velocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) m_Velocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) m_Velocity.z = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) m_AngularVelocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) m_AngularVelocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) m_AngularVelocity.z = 0f;

            m_Velocity *= Mathf.Clamp01(1f - drag * dt);
            m_AngularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);

            Transform t = transform;
            t.position = t.position + m_Velocity * dt;
            float speed = m_AngularVelocity.magnitude;
            if (speed > 1e-6f)
                t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, m_AngularVelocity / speed) * t.rotation;
        }

        /// <summary>Steps every live body on an active object; called once per fixed step of the engine.</summary>
        internal static void StepAll(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body != null)
                    body.Step(dt);
            }
        }
    }
}
