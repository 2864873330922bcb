using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// A UI graphic drawn as a mesh with one material per sub-mesh (e.g. a card's glow).
    /// </summary>
    public class MeshUI : MaskableGraphic
    {
        public Material[] Materials = new Material[0];
    }
}
