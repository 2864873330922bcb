/*
 * Makes a draggable key that, while held, collects the slots it passes over. On release it either
 * attaches to one of them or glides back. Pressing enables the key's trigger collider and
 * broadcasts a drag event for its RegistrationID. Slots whose triggers then fire call
 * SolveHoverKey, which sorts each slot into acceptedSlots or rejectedSlots and stamps the slot's
 * CurInteraction. On release the key takes the most recently added accepted slot, else the most
 * recent rejected one, else StartPosition. Movement runs through a DOTween tween whose completion
 * calls Refresh, emptying the per-drag lists so the next drag starts clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;
using ArabicSupport;
using UnityEngine.UI;
using WelbeVel.UI.SK;

namespace WelbeVel.UI
{
    /// <summary>
    /// Awake looks up or adds a BoxCollider2D specifically and sizes it from the target rect.
    /// </summary>
    [AddComponentMenu("WelbeVel/UI/Button")]
    [RequireComponent(typeof(Collider2D))]
    public class UIKeyBasic : UIDraggable
    {
        /// <summary>
        /// Groups keys with slots: slots react only to keys with an equal RegistrationID, and the
        /// drag broadcast and selection lists are keyed by it.
        /// </summary>
        [RegistrationID]
        public string RegistrationID;
        [RegistrationID]
        public int Flags;
        [RegistrationID(typeof(SlotAndKeyManager), "GetRegistrationIds")]
        public string TestOne;
        [RegistrationID(typeof(SlotAndKeyManager), "GetRegistrationIds")]
        public int TestTwo;
        /// <summary>
        /// Slot the key currently sits in; set by AddToSlot and cleared by RemoveFromSlot.
        /// </summary>
        [HideInInspector]
        public UISlotBasic CurSlot;
        /// <summary>
        /// Slots hovered in the current drag that returned Attach or Switch; the last entry wins on
        /// release.
        /// </summary>
        public List<UISlotBasic> acceptedSlots;
        /// <summary>
        /// Hovered slots that refused the key; consulted only when acceptedSlots is empty.
        /// </summary>
        public List<UISlotBasic> rejectedSlots;
        /// <summary>
        /// Slots the key has exited during this drag; on re-entry their stored CurInteraction is
        /// returned instead of re-evaluating the checks.
        /// </summary>
        public List<UISlotBasic> pooledSlots;
        /// <summary>
        /// Set true by a slot's trigger exit, cleared at drag start.
        /// </summary>
        [HideInInspector]
        public bool HasLeftStartArea;

        [Header("Basic Functionality")]
        [Space]
        public float DefaultDropTime = 0.1f;
        /// <summary>
        /// Captured at drag start only when the previous move had finished, so a key grabbed
        /// mid-return keeps its original home.
        /// </summary>
        protected Vector3 StartPosition;
        protected UISlotBasic StartSlot;
        protected Tween curTween;
        protected float effectTime = 0f;
        public UIKeyBasic SwitchedKey;
        protected KeyState _keyState;
        protected bool _keyChange = false;
        [HideInInspector]
        public bool manualMovement;
        /// <summary>
        /// False from drag start until a move tween completes and Refresh runs.
        /// </summary>
        bool destinationReached = true;
        protected Color defaultColor;
        public UnityEvent onDragAccepted;
        public UnityEvent onDragRejected;
        public UnityEvent onDragSwitchRequired;
        public UnityEvent onPlacementAccepted;
        public UnityEvent onPlacementRejected;
        public UnityEvent onMove;
        public UnityEvent onDrop;
        public UnityEvent onReset;

        public virtual bool CheckKeyProperties()
        {
            return true;
        }

        /// <summary>
        /// The collider stays disabled outside drags so it triggers slots only while the key is
        /// held. Target must be a RectTransform, since its sizeDelta sizes the collider.
        /// </summary>
        protected override void Awake()
        {

            if (myColl == null)
            {
                myColl = GetComponent<BoxCollider2D>();
            }

            if(myColl == null)
            {
                myColl = gameObject.AddComponent<BoxCollider2D>();
            }
            myColl.enabled = false;
                

            base.Awake();
            RectTransform rt = Target as RectTransform;
            myColl.size = rt.sizeDelta;
            myColl.isTrigger = true;
            myColl.enabled = false;
            defaultColor = _graphic.color;
        }

        /// <summary>
        /// With UseDragControls false this returns before the base handler as well.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!UseDragControls)
                return;

            DragKey();
            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (!UseDragControls)
                return;
            ReleaseDragKey();
            base.OnPointerUp(eventData);
        }

        /// <summary>
        /// Kills any running tween so the key stops where it is grabbed, and remembers the slot it
        /// started from for UIKeyClick's deselect check.
        /// </summary>
        protected virtual void DragKey()
        {
            curTween.Kill();
            StartSlot = CurSlot;
            if (destinationReached)
            {
                StartPosition = Target.transform.position;
            }
            destinationReached = false;
            HasLeftStartArea = false;
            manualMovement = true;
            myColl.enabled = true;
            // Matching slots enable their colliders in response, so only they register hover
            // during this drag.
            EventManager.KeyDrag(RegistrationID, true);

            // Puts the key last among its siblings so it draws above them while dragged.
            Target.SetAsLastSibling();

            if (onDrag != null)
            {
                onDrag.Invoke();
            }
        }

        /// <summary>
        /// The broadcast lets matching slots turn their colliders back off.
        /// </summary>
        protected virtual void ReleaseDragKey()
        {
            myColl.enabled = false;
            EventManager.KeyDrag(RegistrationID, false);
            // If the key exited any slot, it is first sent home; the attach step below can then
            // replace that move, since MoveTo kills the running tween.
            if (HasLeftStartArea)
            {
                ResetPosition();
            }

            AttachToAvailableSlot();

            if (onEndDrag != null)
            {
                onEndDrag.Invoke();
            }
        }

        /// <summary>
        /// Called from a slot's trigger enter; an Undefined result leaves the slot in neither list.
        /// </summary>
        public virtual void SolveHoverKey(UISlotBasic p_uiSlotBasic)
        {
            switch (GetSlotInteraction(p_uiSlotBasic))
            {
                case KeyInteraction.Attach:
                    SlotAccepted(p_uiSlotBasic);
                    break;
                case KeyInteraction.Reset:
                    SlotRejected(p_uiSlotBasic);
                    break;
                case KeyInteraction.Switch:
                    SlotAcceptedSwitchRequired(p_uiSlotBasic);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Checks run in order: a slot already exited this drag returns its cached verdict, then
        /// both property checks, then advanced slots apply their own type and weight rules, and
        /// anything else attaches. p_forceSwitch only reaches advanced slots.
        /// </summary>
        public virtual KeyInteraction GetSlotInteraction(UISlotBasic p_uiSlotBasic, bool p_forceSwitch = false)
        {
            if (pooledSlots.Count > 0 && pooledSlots.Contains(p_uiSlotBasic))
                return p_uiSlotBasic.CurInteraction;

            if (!p_uiSlotBasic.CheckSlotProperties(this) || !CheckKeyProperties())
                return KeyInteraction.Reset;

            UISlotAdvanced advanceSlot = p_uiSlotBasic as UISlotAdvanced;
            if (advanceSlot != null)
                return advanceSlot.CheckAdvancedSlotProperties(this, p_forceSwitch);

            return KeyInteraction.Attach;
        }

        /// <summary>
        /// The verdict is also stored on the slot so GetSlotInteraction can reuse it if the slot is
        /// pooled.
        /// </summary>
        public virtual void SlotAccepted(UISlotBasic p_uiSlotBasic)
        {
            acceptedSlots.Add(p_uiSlotBasic);
            p_uiSlotBasic.CurInteraction = KeyInteraction.Attach;

            if (onDragAccepted != null)
            {
                onDragAccepted.Invoke();
            }
        }

        public virtual void SlotRejected(UISlotBasic p_uiSlotBasic)
        {
            rejectedSlots.Add(p_uiSlotBasic);
            p_uiSlotBasic.CurInteraction = KeyInteraction.Reset;

            if (onDragRejected != null)
            {
                onDragRejected.Invoke();
            }
        }

        /// <summary>
        /// Switch slots go into acceptedSlots too, so this class attaches to them like plain
        /// accepted ones.
        /// </summary>
        public virtual void SlotAcceptedSwitchRequired(UISlotBasic p_uiSlotBasic)
        {
            acceptedSlots.Add(p_uiSlotBasic);
            p_uiSlotBasic.CurInteraction = KeyInteraction.Switch;

            if (onDragSwitchRequired != null)
            {
                onDragSwitchRequired.Invoke();
            }
        }

        /// <summary>
        /// Uses the last element of each list, the latest slot entered and not yet exited, because
        /// OnTriggerExit2D removes slots the key leaves.
        /// </summary>
        protected virtual void AttachToAvailableSlot()
        {
            if (acceptedSlots.Count > 0)
            {
                SolveAttachmentToSlot(acceptedSlots[acceptedSlots.Count - 1]);
            }
            else if (rejectedSlots.Count > 0)
            {
                SolveRejectedFromSlot(rejectedSlots[rejectedSlots.Count - 1]);
            }
            else
            {
                ResetPosition();
            }
        }

        /// <summary>
        /// Detaches from the old slot first so its remaining keys re-lay out before this key joins
        /// the new slot.
        /// </summary>
        public virtual void SolveAttachmentToSlot(UISlotBasic p_slotToAttachTo)
        {
            RemoveFromSlot();
            AddToSlot(p_slotToAttachTo);

            if (onPlacementAccepted != null)
            {
                onPlacementAccepted.Invoke();
            }
        }

        /// <summary>
        /// The key is never attached here; it returns to its current slot's layout or to
        /// StartPosition.
        /// </summary>
        public virtual void SolveRejectedFromSlot(UISlotBasic p_slotToRejectFrom)
        {
            ResetPosition();
            if (onPlacementRejected != null)
            {
                onPlacementRejected.Invoke();
            }
        }

        /// <summary>
        /// Passes refresh as true when the slot already holds keys, so the whole stack is re-placed
        /// with offsets; into an empty slot only this key moves.
        /// </summary>
        public virtual void AddToSlot(UISlotBasic p_uiSlotBasic)
        {
            bool keyExistsInSlot = p_uiSlotBasic.AttachedKeys.Count > 0;

            CurSlot = p_uiSlotBasic;
            p_uiSlotBasic.AddKey(this, keyExistsInSlot);
        }

        public virtual void AddToSlot(UISlotBasic p_uiSlotBasic, bool p_refresh)
        {
            CurSlot = p_uiSlotBasic;
            p_uiSlotBasic.AddKey(this, p_refresh);
        }

        /// <summary>
        /// Remaining keys re-lay out only if some remain: with three attached notLastKey is true,
        /// with one it is false.
        /// </summary>
        public virtual void RemoveFromSlot()
        {
            if (CurSlot != null)
            {
                bool notLastKey = CurSlot.AttachedKeys.Count > 1 ? true : false;

                CurSlot.RemoveKey(this, notLastKey);
                CurSlot = null;
            }
        }

        public virtual void RemoveFromSlot(bool p_refresh)
        {
            if (CurSlot != null)
            {
                CurSlot.RemoveKey(this, p_refresh);
                CurSlot = null;
            }
        }

        /// <summary>
        /// Replaces any running tween; onMove fires at once, while OnMove, and with it Refresh,
        /// runs on completion.
        /// </summary>
        public virtual void MoveTo(Vector3 p_position)
        {
            curTween.Kill();
            curTween = Target.DOMove(p_position, DefaultDropTime).OnComplete(OnMove);

            if (onMove != null)
            {
                onMove.Invoke();
            }
        }

        /// <summary>
        /// Same tween as the base MoveTo, but UIKeyClick does not override it, so it skips the
        /// click deselect handling.
        /// </summary>
        public virtual void ResetTO(Vector3 p_position)
        {
            curTween.Kill();
            curTween = Target.DOMove(p_position, DefaultDropTime).OnComplete(OnMove);

            if (onMove != null)
            {
                onMove.Invoke();
            }
        }

        protected virtual void OnMove()
        {
            Refresh();
            if (onReset != null)
            {
                onReset.Invoke();
            }
        }

        /// <summary>
        /// A key in a slot lets the slot re-place all its keys through MoveTo; otherwise the key
        /// tweens back to StartPosition.
        /// </summary>
        public virtual void ResetPosition()
        {
            if (CurSlot != null)
            {
                CurSlot.RefreshKeys();
            }
            else
            {
                MoveTo(StartPosition);
            }
        }

        /// <summary>
        /// Runs when a move tween completes, clearing per-drag state so the next DragKey captures a
        /// fresh StartPosition.
        /// </summary>
        protected virtual void Refresh()
        {
            manualMovement = false;
            destinationReached = true;
            acceptedSlots.Clear();
            rejectedSlots.Clear();
            pooledSlots.Clear();
            StartSlot = null;
            _keyState = KeyState.Idle;
        }

        public virtual void ApplyColor(Color p_color)
        {
            _graphic.color = p_color;
        }

    }
}
