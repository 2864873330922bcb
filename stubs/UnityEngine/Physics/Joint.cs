// Stand-in for Unity's UnityEngine.Joint and ConfigurableJoint; keeps the connection and anchor, no constraint solving.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
    }

    public class ConfigurableJoint : Joint
    {
    }
}
