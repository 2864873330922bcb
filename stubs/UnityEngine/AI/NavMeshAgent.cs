// Stand-in for Unity's UnityEngine.AI.NavMeshAgent: the whole world is walkable, so the agent moves its transform straight toward its destination at its speed each frame.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        static NavMeshAgent() { EngineHooks.Ensure(); }

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public int avoidancePriority = 50;

        bool m_HasPath;
        Vector3 m_Destination;
        Vector3 m_Velocity;
        bool m_IsStopped;

        /// <summary>An enabled agent on an active object stands on the (world-wide) NavMesh.</summary>
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }

        /// <summary>Paths are straight lines, computed at once.</summary>
        public bool pathPending { get { return false; } }

        public bool hasPath { get { return m_HasPath; } }

        public bool isStopped
        {
            get { return m_IsStopped; }
            set { m_IsStopped = value; if (value) m_Velocity = Vector3.zero; }
        }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        /// <summary>Straight-line distance to the destination (0 without a path).</summary>
        public float remainingDistance
        {
            get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; }
        }

        /// <summary>Movement of the last frame, per second.</summary>
        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>Toward the destination at speed, or zero when stopped or within stoppingDistance.</summary>
        public Vector3 desiredVelocity
        {
            get
            {
                if (!m_HasPath || m_IsStopped || !isActiveAndEnabled)
                    return Vector3.zero;
                Vector3 to = m_Destination - transform.position;
                float distance = to.magnitude;
                if (distance <= Mathf.Max(stoppingDistance, 1e-4f))
                    return Vector3.zero;
                return to / distance * speed;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        /// <summary>Moves the agent to the point at once and drops its path.</summary>
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_HasPath = false;
            m_Velocity = Vector3.zero;
            return true;
        }

        /// <summary>A disabled agent leaves the navigation system: it comes back un-stopped and without a path.</summary>
        internal override void OnEnabledStateChanged()
        {
            if (!m_EnabledState)
            {
                m_HasPath = false;
                m_IsStopped = false;
                m_Velocity = Vector3.zero;
            }
        }

        public void Stop() { isStopped = true; }

        public void Resume() { isStopped = false; }

        void Step(float dt)
        {
            if (!m_HasPath || m_IsStopped || dt <= 0f)
            {
                m_Velocity = Vector3.zero;
                return;
            }
            Transform t = transform;
            Vector3 start = t.position;
            Vector3 to = m_Destination - start;
            float distance = to.magnitude;
            float travel = distance - stoppingDistance;
            if (travel <= 0f || distance < 1e-4f)
            {
                m_Velocity = Vector3.zero;
                if (distance < 1e-4f)
                    m_HasPath = false;  // arrived at the end of the path
                return;
            }
            Vector3 dir = to / distance;
            float step = Mathf.Min(speed * dt, travel);
            Vector3 next = start + dir * step;
            if (updatePosition)
                t.position = next;
            m_Velocity = dir * (step / dt);
            if (updateRotation)
            {
                Vector3 flat = new Vector3(dir.x, 0f, dir.z);
                if (flat.sqrMagnitude > 1e-8f)
                    t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
            }
            if (step >= distance - 1e-4f)
                m_HasPath = false;
        }

        /// <summary>One engine frame for every enabled agent on an active object.</summary>
        internal static void FrameAll()
        {
            float dt = Time.deltaTime;
            foreach (NavMeshAgent agent in Object.FindObjectsOfType<NavMeshAgent>())
            {
                if (agent != null && agent.enabled)
                    agent.Step(dt);
            }
        }
    }
}
