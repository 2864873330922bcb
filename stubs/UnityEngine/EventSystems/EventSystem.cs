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
        bool m_Selecting;

        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;

        /// <summary>The first enabled EventSystem (settable, as in Unity).</summary>
        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set
            {
                int index = s_Systems.IndexOf(value);
                if (index > 0)
                {
                    s_Systems.RemoveAt(index);
                    s_Systems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        public bool alreadySelecting { get { return m_Selecting; } }

        public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }

        /// <summary>Selects the object: the old one gets OnDeselect and the new one OnSelect.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            if (selected == m_Selected)
                return;
            m_Selecting = true;
            try
            {
                if (m_Selected != null)
                    foreach (IDeselectHandler h in m_Selected.GetComponents<IDeselectHandler>())
                        h.OnDeselect(pointer);
                m_Selected = selected;
                if (m_Selected != null)
                    foreach (ISelectHandler h in m_Selected.GetComponents<ISelectHandler>())
                        h.OnSelect(pointer);
            }
            finally
            {
                m_Selecting = false;
            }
        }

        protected override void OnEnable()
        {
            if (!s_Systems.Contains(this))
                s_Systems.Add(this);
            if (firstSelectedGameObject != null && m_Selected == null)
                m_Selected = firstSelectedGameObject;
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

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public abstract class PointerInputModule : BaseInputModule
    {
    }

    public class StandaloneInputModule : PointerInputModule
    {
        public bool forceModuleActive;
        public string horizontalAxis = "Horizontal";
        public string verticalAxis = "Vertical";
        public string submitButton = "Submit";
        public string cancelButton = "Cancel";
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public BaseInputModule currentInputModule { get { return m_EventSystem != null ? m_EventSystem.currentInputModule : null; } }

        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }
}
