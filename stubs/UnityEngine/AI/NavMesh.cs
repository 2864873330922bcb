// Stand-in for Unity's UnityEngine.AI.NavMesh, NavMeshPath and NavMeshHit: the whole world counts as NavMesh, so samples are the point itself and paths are straight.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        Vector3[] m_Corners = new Vector3[0];

        public NavMeshPathStatus status { get; private set; }

        public NavMeshPath()
        {
            status = NavMeshPathStatus.PathInvalid;
        }

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }

        internal void SetStraight(Vector3 from, Vector3 to)
        {
            m_Corners = new[] { from, to };
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The nearest point on the NavMesh: the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            hit.normal = Vector3.up;
            hit.distance = 0f;
            hit.mask = areaMask;
            hit.hit = true;
            return true;
        }

        /// <summary>A straight path from source to target (corners: both ends).</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            if (path == null)
                throw new System.ArgumentNullException("path");
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
    }
}
