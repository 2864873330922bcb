// Stand-in for Unity's UnityEngine.Cloth; keeps its accelerations and enabled flag, no simulation.
namespace UnityEngine
{
    public class Cloth : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Vector3 externalAcceleration;
        public Vector3 randomAcceleration;
    }
}
