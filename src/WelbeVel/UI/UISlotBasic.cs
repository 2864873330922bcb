/*
 * Acts as a drop target that lays out attached keys and reports hover to dragged keys. Slots
 * listen for the drag broadcast and enable their trigger only while a key of the same
 * RegistrationID is dragged. Trigger enter asks the key to classify this slot. Trigger exit pools
 * the slot on the key and removes it from the key's accepted or rejected list. AttachedKeys holds
 * keys in stacking order, and RefreshKeys places each one offset by its index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    [AddComponentMenu("WelbeVel/UI/Button")]
    public class UISlotBasic : UIDroppable
    {
        [RegistrationID]
        public string RegistrationID;
        /// <summary>
        /// The verdict last given to a dragging key; reset to Undefined on every drag broadcast,
        /// whatever its RegistrationID.
        /// </summary>
        public KeyInteraction CurInteraction;
        protected UIDraggable _hoverDraggable;
        protected UIKeyBasic _curHoverKey;
        protected UIKeyBasic _curAttachedHoverKey;
        [Header("Basic functionality")]
        public Vector3 PlacementOffset;
        [Tooltip("If you don't want the Key to be place in the middle.")]
        public Vector3 MultiplePlacementOffset = new Vector3(0, -20, 0);
        protected Color defaultColor;
        public UnityEvent onAccepted;
        public UnityEvent onRejected;
        public UnityEvent onAdded;
        public UnityEvent onRemoved;
        [HideInInspector]
        [Space]
        public List<UIKeyBasic> AttachedKeys = new List<UIKeyBasic>();

        public virtual bool CheckSlotProperties(UIKeyBasic p_uiKeyBasic)
        {
            return true;
        }

        /// <summary>
        /// A slot that is also a key does not subscribe, so its collider stays under the key's
        /// control.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (!GetComponent<UIKeyBasic>())
            {
                EventManager.OnKeyDrag += onKeyDrag;
            }
        }

        protected virtual void OnDisable()
        {
            if (!GetComponent<UIKeyBasic>())
            {
                EventManager.OnKeyDrag -= onKeyDrag;
            }

        }

        /// <summary>
        /// The collider is toggled only for a matching ID, but CurInteraction is cleared for each
        /// broadcast.
        /// </summary>
        protected void onKeyDrag(string p_registrationID, bool p_drag)
        {
            if (RegistrationID == p_registrationID)
            {
                myColl.enabled = p_drag;
            }
            CurInteraction = KeyInteraction.Undefined;
        }

        protected override void Awake()
        {
            base.Awake();
            myColl.enabled = false;
            defaultColor = _graphic.color;
        }

        /// <summary>
        /// Ignores keys of another group, keys not being moved by hand, and the key's own current
        /// slot.
        /// </summary>
        public override void OnTriggerEnter2D(Collider2D _col)
        {
            _curHoverKey = GetHoverKey(_col);
            if (_curHoverKey != null && RegistrationID == _curHoverKey.RegistrationID && _curHoverKey.CurSlot != this)
            {
                _curHoverKey.SolveHoverKey(this);
            }
        }


        /// <summary>
        /// Records that the key left its start area and pools this slot, so a later re-entry reuses
        /// the stored verdict.
        /// </summary>
        public override void OnTriggerExit2D(Collider2D _col)
        {
            if (_hoverDraggable != null)
            {
                OtherInteractions(_hoverDraggable, false);
            }

            if (_curHoverKey == null)
            {
                Debug.LogError("hoverKey = null");
                return;
            }

            _curHoverKey.HasLeftStartArea = true;

            if (!_curHoverKey.pooledSlots.Contains(this))
            {
                _curHoverKey.pooledSlots.Add(this);
            }

            if (_curHoverKey.acceptedSlots.Contains(this))
            {
                _curHoverKey.acceptedSlots.Remove(this);
            }
            else if (_curHoverKey.rejectedSlots.Contains(this))
            {
                _curHoverKey.rejectedSlots.Remove(this);
            }

            _curHoverKey = null;
        }


        /// <summary>
        /// Searches the collider's object, then its children; only keys with manualMovement set,
        /// which DragKey turns on, count.
        /// </summary>
        protected virtual UIKeyBasic GetHoverKey(Collider2D _col)
        {
            UIKeyBasic uiKey = _col.transform.GetComponent<UIKeyBasic>();
            if (uiKey == null)
            {
                uiKey = _col.transform.GetComponentInChildren<UIKeyBasic>();
            }
            if (uiKey == null)
            {
                return null;
            }
            if (!uiKey.manualMovement)
            {
                return null;
            }
            return uiKey;
        }

        /// <summary>
        /// With p_refresh the whole stack is re-placed; otherwise only this key moves, to the slot
        /// position plus PlacementOffset, the same spot as index 0 in RefreshKeys.
        /// </summary>
        public virtual void AddKey(UIKeyBasic p_uiKeyBasic, bool p_refresh = true)
        {
            AttachedKeys.Add(p_uiKeyBasic);
            if (p_refresh)
            {
                RefreshKeys();
            }
            else
            {
                p_uiKeyBasic.transform.SetAsLastSibling();
                Vector3 attachmentPlace = transform.position + PlacementOffset;
                p_uiKeyBasic.MoveTo(attachmentPlace);
            }

            if (onAdded != null)
                onAdded.Invoke();
        }

        /// <summary>
        /// Without refresh the remaining keys keep their current positions.
        /// </summary>
        public virtual void RemoveKey(UIKeyBasic p_uiKeyBasic, bool p_refresh = true)
        {
            AttachedKeys.Remove(p_uiKeyBasic);
            if (p_refresh)
            {
                RefreshKeys();
            }

            if (onRemoved != null)
                onRemoved.Invoke();
        }

        public virtual void RefreshKeys()
        {

            for (int i = 0, aC = AttachedKeys.Count; i < aC; i++)
            {
                UIKeyBasic key = AttachedKeys[i];
                key.transform.SetAsLastSibling();
                // With zero PlacementOffset and MultiplePlacementOffset (0, -20, 0), three keys
                // land at y, y - 20 and y - 40 from the slot, and later keys draw on top.
                Vector3 attachmentPlace = transform.position + PlacementOffset + i * MultiplePlacementOffset;
                key.MoveTo(attachmentPlace);
            }
        }

        /// <summary>
        /// Hook for draggables that are not keys; subclasses override it, otherwise it only logs.
        /// </summary>
        protected virtual void OtherInteractions(UIDraggable _draggable, bool _enter)
        {
            Debug.LogError("This is not a key. This method is provided for any interaction with other draggable objects.");
        }

        public void ApplyColor(Color p_color)
        {
            _graphic.color = p_color;
        }


        /// <summary>
        /// Stores a pressed draggable as the hover target and runs OtherInteractions; returns false
        /// when no pressed UIDraggable is found.
        /// </summary>
        protected virtual bool AssignHoverDraggable(Collider2D _col, bool _enter)
        {
            UIDraggable uiDraggable = GetDraggableFromObject(_col);

            if (uiDraggable == null)
            {
                return false;
            }
            if (!uiDraggable.pointerDown)
            {
                return false;
            }

            _hoverDraggable = uiDraggable;
            OtherInteractions(uiDraggable, _enter);

            return true;
        }

        /// <summary>
        /// Same search order as GetHoverKey, but for any UIDraggable, filtered by pointerDown.
        /// </summary>
        protected virtual UIDraggable GetDraggableFromObject(Collider2D _col)
        {
            UIDraggable uiDraggable = _col.transform.GetComponent<UIDraggable>();
            if (uiDraggable == null)
            {
                uiDraggable = _col.transform.GetComponentInChildren<UIDraggable>();
            }
            if (uiDraggable == null)
            {
                return null;
            }
            if (!uiDraggable.pointerDown)
            {
                return null;
            }
            return uiDraggable;
        }

    }
}
