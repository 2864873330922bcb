using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// A button that draggables can be dropped on: a trigger collider sized to its rect notes
    /// the draggable that enters it. Slots (UISlotBasic, SlotDrag) build on it.
    /// </summary>
    public class UIDroppable : UIButton
    {
        /// <summary>
        /// The draggable currently inside the trigger, or null.
        /// </summary>
        [HideInInspector]
        public UIDraggable curDragable;

        protected BoxCollider2D myColl;
        protected Graphic _graphic;

        public Graphic Graphic
        {
            get { return _graphic; }
        }

        protected virtual void Awake()
        {
            if (_graphic == null)
            {
                _graphic = GetComponent<Graphic>();
            }
            SetCollider();
        }

        /// <summary>
        /// Finds or adds the trigger collider and sizes it to the rect.
        /// </summary>
        protected virtual void SetCollider()
        {
            if (myColl == null)
            {
                myColl = GetComponent<BoxCollider2D>();
            }
            if (myColl == null)
            {
                myColl = gameObject.AddComponent<BoxCollider2D>();
            }
            myColl.isTrigger = true;

            RectTransform rt = transform as RectTransform;
            if (rt != null)
            {
                myColl.size = rt.sizeDelta;
            }
        }

        public virtual void OnTriggerEnter2D(Collider2D p_col)
        {
            UIDraggable draggable = p_col.transform.GetComponent<UIDraggable>();
            if (draggable == null)
            {
                draggable = p_col.transform.GetComponentInChildren<UIDraggable>();
            }
            if (draggable != null)
            {
                curDragable = draggable;
            }
        }

        public virtual void OnTriggerExit2D(Collider2D p_col)
        {
            UIDraggable draggable = p_col.transform.GetComponent<UIDraggable>();
            if (draggable == null)
            {
                draggable = p_col.transform.GetComponentInChildren<UIDraggable>();
            }
            if (draggable == curDragable)
            {
                curDragable = null;
            }
        }

        /// <summary>
        /// Editor reset: the trigger collider is set up again.
        /// </summary>
        public virtual void Reset()
        {
            SetCollider();
        }
    }
}
