/*
 * Holds four corner points and a ghost point, each pairing a Transform with an in-cone flag and
 * four floats whose absolute values are computed once and then cached.
 */
using UnityEngine;


public class DamageTestBounds : MonoBehaviour
{
    [System.Serializable]
    public class Point
    {
        public Transform Transform;
        public bool InCone;
        public float A;
        public float B;
        public float C;
        public float D;

        private float absA;
        private float absB;
        private float absC;
        private float absD;

        /// <summary>
        /// AbsA fills its cache only while the cache holds -1, the value Reset writes, so A = -3
        /// yields 3; that value is then returned unchanged, even if A changes, until Reset runs
        /// again.
        /// </summary>
        public float AbsA { get { if (absA == -1f) { absA = A; if (A < 0f) { absA *= -1f; } } return absA; } }
        public float AbsB { get { if (absB == -1f) { absB = B; if (B < 0f) { absB *= -1f; } } return absB; } }
        public float AbsC { get { if (absC == -1f) { absC = C; if (C < 0f) { absC *= -1f; } } return absC; } }
        public float AbsD { get { if (absD == -1f) { absD = D; if (D < 0f) { absD *= -1f; } } return absD; } }
        public void Reset() { absA = -1f; absB = -1f; absC = -1f; absD = -1f; }
    }
    public Point LeftBot;
    public Point LeftTop;
    public Point RightTop;
    public Point RightBot;
    public Point GhostPoint;
}
