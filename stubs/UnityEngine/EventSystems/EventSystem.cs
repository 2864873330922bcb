// Stand-in for Unity's UnityEngine.EventSystems core: UIBehaviour, EventSystem (current, selection), the input modules and the event data.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem() { EngineHooks.Ensure(); }

        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        GameObject m_Selected;

        /// <summary>The first enabled EventSystem.</summary>
        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        public void SetSelectedGameObject(GameObject selected)
        {
            // This stub only stores the reference, unlike Unity, which also sends deselect and
            // select events to the old and new objects.
            m_Selected = selected;
        }

        protected override void OnEnable()
        {
            if (!s_Systems.Contains(this))
                s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
        }

        internal static void ResetAll()
        {
            s_Systems.Clear();
        }
    }

    /// <summary>
    /// This stub has no behaviour, unlike Unity's module, which reads input and sends pointer
    /// events each frame.
    /// </summary>
    public class StandaloneInputModule : UIBehaviour
    {
        public bool forceModuleActive;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }
}
