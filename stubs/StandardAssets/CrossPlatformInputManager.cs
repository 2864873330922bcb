// Stand-in for Unity Standard Assets' UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager (only its VirtualAxis).
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        /// <summary>A named input axis fed by an on-screen control.</summary>
        public class VirtualAxis
        {
            public string name { get; private set; }
            float m_Value;

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public void Update(float value)
            {
                m_Value = value;
            }
        }
    }
}
