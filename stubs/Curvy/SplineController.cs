// Stand-in for Curvy's FluffyUnderware.Curvy.Controllers.SplineController: moves a position along a spline at Speed in Direction.
using UnityEngine;

namespace FluffyUnderware.Curvy.Controllers
{
    /// <summary>
    /// Keeps the distance travelled along the spline (Position, clamped to 0..Length when Length is
    /// set) and advances it by |Speed| × Direction × delta time in the update method chosen by UpdateIn.
    /// </summary>
    public class SplineController : MonoBehaviour
    {
        [SerializeField] float m_Speed;
        [SerializeField] int m_Direction = 1;
        [SerializeField] CurvyUpdateMethod m_UpdateIn = CurvyUpdateMethod.Update;

        /// <summary>Length of the spline; 0 leaves Position unbounded.</summary>
        public float Length;

        /// <summary>Distance travelled along the spline.</summary>
        public float Position;

        public float Speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        /// <summary>1 forward, -1 backward.</summary>
        public int Direction
        {
            get { return m_Direction; }
            set { m_Direction = value < 0 ? -1 : 1; }
        }

        public CurvyUpdateMethod UpdateIn
        {
            get { return m_UpdateIn; }
            set { m_UpdateIn = value; }
        }

        protected virtual void Update()
        {
            if (m_UpdateIn == CurvyUpdateMethod.Update)
            {
                Advance(Time.deltaTime);
            }
        }

        protected virtual void LateUpdate()
        {
            if (m_UpdateIn == CurvyUpdateMethod.LateUpdate)
            {
                Advance(Time.deltaTime);
            }
        }

        protected virtual void FixedUpdate()
        {
            if (m_UpdateIn == CurvyUpdateMethod.FixedUpdate)
            {
                Advance(Time.fixedDeltaTime);
            }
        }

        void Advance(float dt)
        {
            Position += Mathf.Abs(m_Speed) * m_Direction * dt;
            if (Length > 0f)
            {
                Position = Mathf.Clamp(Position, 0f, Length);
            }
        }
    }
}
