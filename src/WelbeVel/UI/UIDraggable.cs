using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// A button that can be held and dragged: while the pointer is down, drag deltas move Target.
    /// Keys (UIKeyBasic, KeyDrag) build on it.
    /// </summary>
    public class UIDraggable : UIButton, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// Counts every press on any draggable, so a key can tell whether a click was already
        /// handled.
        /// </summary>
        public static int S_Clicks;

        /// <summary>
        /// The transform that moves; this object's own transform when left empty.
        /// </summary>
        public Transform Target;
        public bool UseDragControls = true;
        public UnityEvent onDrag = new UnityEvent();
        public UnityEvent onEndDrag = new UnityEvent();
        [HideInInspector]
        public bool pointerDown;

        protected BoxCollider2D myColl;
        protected Graphic _graphic;

        protected virtual void Awake()
        {
            if (Target == null)
            {
                Target = transform;
            }
            if (_graphic == null)
            {
                _graphic = GetComponent<Graphic>();
            }
            if (myColl == null)
            {
                myColl = GetComponent<BoxCollider2D>();
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            pointerDown = true;
            S_Clicks++;
            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            pointerDown = false;
            base.OnPointerUp(eventData);
        }

        /// <summary>
        /// Follows the pointer only while it is held on this draggable and drag controls are on.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!pointerDown || !UseDragControls)
                return;

            Vector3 delta = eventData.delta;
            Target.position += delta;
        }
    }
}
