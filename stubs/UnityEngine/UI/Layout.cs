// Stand-in for Unity's UnityEngine.UI.LayoutElement and CanvasScaler (layout settings kept; no layout pass runs).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1f;
        public float minHeight = -1f;
    }

    public class CanvasScaler : UIBehaviour
    {
    }
}
