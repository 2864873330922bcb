// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup (UI root and group settings, kept in memory).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
        public float planeDistance = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        public bool interactable = true;
        public bool ignoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
