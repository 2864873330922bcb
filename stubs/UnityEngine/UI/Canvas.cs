// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup (UI root and group settings, kept in memory).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public bool overrideSorting;
        public int sortingOrder;
        public float planeDistance = 100f;
        public float scaleFactor = 1f;

        /// <summary>No enabled Canvas above this one.</summary>
        public bool isRootCanvas
        {
            get
            {
                Transform t = transform.parent;
                while (t != null)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled)
                        return false;
                    t = t.parent;
                }
                return true;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
