using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// The draggable key of the slot-and-key system. It carries one item, sits in a SlotDrag
    /// (CurSlot, at CurIndex among the slot's keys), and is dragged, attached or switched with
    /// other keys of the same DragMenuID. Slots decide what a key may do through
    /// CheckSlotProperties; the key carries out the result.
    /// </summary>
    public abstract class KeyDrag<T> : UIDraggable, ISelect<T>
    {
        #region Variables
        [RegistrationID]
        [Header("Key")]
        public string DragMenuID;
        [HideInInspector]
        public SlotDrag<T> CurSlot;
        [HideInInspector]
        public int CurIndex = -1;
        public T item;
        /// <summary>
        /// Seconds a move to a slot takes; 0 or less takes SlotAndKeyManager.DefaultMoveTime.
        /// </summary>
        public float MoveTime = -1f;
        public bool AllowSwitch = true;
        [HideInInspector]
        public bool HasLeftStartArea;
        /// <summary>
        /// The key this key is about to switch with; slots fill it in while checking.
        /// </summary>
        [HideInInspector]
        public KeyDrag<T> KeyToSwitchWith;
        public Color SelectedColor = Color.yellow;

        protected Color _defaultColor = Color.white;
        protected Vector3 _startPosition;
        protected bool _dragging;
        protected Tween _moveTween;
        /// <summary>
        /// Slots entered during the current drag, in the order they were entered.
        /// </summary>
        protected List<SlotDrag<T>> _hoverSlots = new List<SlotDrag<T>>();
        #endregion

        #region Init
        protected override void Awake()
        {
            base.Awake();
            if (myColl == null)
            {
                myColl = gameObject.AddComponent<BoxCollider2D>();
            }
            RectTransform rt = Target as RectTransform;
            if (rt != null)
            {
                myColl.size = rt.sizeDelta;
            }
            myColl.isTrigger = true;
            // The trigger only runs while the key is dragged, so slots see held keys only.
            myColl.enabled = false;
            if (_graphic != null)
            {
                _defaultColor = _graphic.color;
            }
            InitKey();
        }

        protected virtual void InitKey()
        {
            if (MoveTime <= 0f)
            {
                MoveTime = SlotAndKeyManager.Instance.DefaultMoveTime;
            }
        }

        /// <summary>
        /// A key hidden mid-drag ends the drag, so the slots of its group turn their triggers off.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (_dragging)
            {
                _dragging = false;
                pointerDown = false;
                myColl.enabled = false;
                EventManager.KeyDrag(DragMenuID, false);
                _hoverSlots.Clear();
            }
        }

        /// <summary>
        /// Takes the id of the slot's group and the slot the key will be created in.
        /// </summary>
        public void SetupKey(string p_dragMenuID, SlotDrag<T> p_slot)
        {
            DragMenuID = p_dragMenuID;
            CurSlot = p_slot;
        }

        public virtual void SetItem(T p_item)
        {
            item = p_item;
            SetItemImageSprite(p_item);
        }

        /// <summary>
        /// Shows the item's sprite on the key's image when the item is a DragItemAbstract.
        /// </summary>
        public virtual void SetItemImageSprite(T p_item)
        {
            DragItemAbstract dragItem = p_item as DragItemAbstract;
            Image image = _graphic as Image;
            if (dragItem != null && image != null)
            {
                image.sprite = dragItem.sprite;
            }
        }

        public virtual void ChangeKeyEnabled(bool p_enabled)
        {
            enabled = p_enabled;
            Target.gameObject.SetActive(p_enabled);
        }

        public virtual float Getweight()
        {
            return 1f;
        }
        #endregion

        #region Input
        public override void OnPointerDown(PointerEventData eventData)
        {
            CheckForClickInputs();
            if (UseDragControls)
            {
                DragKey();
            }
            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (_dragging)
            {
                ReleaseDragKey();
            }
            base.OnPointerUp(eventData);
        }

        protected abstract void CheckForClickInputs();

        protected virtual void DragKey()
        {
            if (_moveTween != null)
            {
                _moveTween.Kill();
            }
            _startPosition = Target.position;
            _dragging = true;
            HasLeftStartArea = false;
            KeyToSwitchWith = null;
            _hoverSlots.Clear();
            myColl.enabled = true;
            // Every slot of this group turns its trigger on for the drag.
            EventManager.KeyDrag(DragMenuID, true);
            Target.SetAsLastSibling();

            if (onDrag != null)
            {
                onDrag.Invoke();
            }
        }

        /// <summary>
        /// On release the key goes to the last slot it entered that takes it, and is deselected;
        /// otherwise it goes back to its own slot, or to where the drag started.
        /// </summary>
        protected virtual void ReleaseDragKey()
        {
            _dragging = false;
            myColl.enabled = false;

            SlotDrag<T> target = null;
            for (int i = _hoverSlots.Count - 1; i >= 0; i--)
            {
                SlotDrag<T> slot = _hoverSlots[i];
                if (slot != null && slot != CurSlot && GetSlotInteraction(slot, null) != KeyInteraction.Reset)
                {
                    target = slot;
                    break;
                }
            }

            for (int i = 0; i < _hoverSlots.Count; i++)
            {
                if (_hoverSlots[i] != null)
                {
                    _hoverSlots[i].RevertEffect(true);
                }
            }
            _hoverSlots.Clear();

            EventManager.KeyDrag(DragMenuID, false);

            if (target != null)
            {
                SolveSlotInteraction(target);
                // A press that ends in a move is a drag, not a click selection.
                Deselect();
            }
            else
            {
                ReturnToStart();
            }

            if (onEndDrag != null)
            {
                onEndDrag.Invoke();
            }
        }

        protected void ReturnToStart()
        {
            if (CurSlot != null)
            {
                CurSlot.RefreshKeys(MoveTime, null, true);
            }
            else
            {
                MoveTo(_startPosition, MoveTime);
            }
        }

        public virtual void EnteringSlot(SlotDrag<T> p_slot)
        {
            if (!_hoverSlots.Contains(p_slot))
            {
                _hoverSlots.Add(p_slot);
            }
            bool isStartSlot = p_slot == CurSlot;
            KeyInteraction interaction = isStartSlot ? KeyInteraction.Attach : GetSlotInteraction(p_slot, null);
            p_slot.HoverEffect(interaction, isStartSlot);
        }

        public virtual void LeavingSlot(SlotDrag<T> p_slot)
        {
            _hoverSlots.Remove(p_slot);
            p_slot.RevertEffect();
        }
        #endregion

        #region Interactions
        /// <summary>
        /// What the slot allows this key to do. During a drag the answer is kept on the slot
        /// (PooledInteraction) until the drag ends.
        /// </summary>
        public virtual KeyInteraction GetSlotInteraction(SlotDrag<T> p_slot, KeyDrag<T> p_occupyingKey)
        {
            if (_dragging && p_occupyingKey == null && p_slot.PooledInteraction != KeyInteraction.Undefined)
            {
                return p_slot.PooledInteraction;
            }
            KeyInteraction interaction = p_slot.CheckSlotProperties(this, p_occupyingKey);
            if (_dragging && p_occupyingKey == null)
            {
                p_slot.PooledInteraction = interaction;
            }
            return interaction;
        }

        public virtual void SolveSelectInteraction()
        {
            Select();
        }

        public virtual void SolveSelectInteraction(UIButton p_button = null)
        {
            KeyDrag<T> key = p_button as KeyDrag<T>;
            if (key != null)
            {
                SolveKeySelectInteraction(key);
                return;
            }
            SlotDrag<T> slot = p_button as SlotDrag<T>;
            if (slot != null)
            {
                SolveSlotSelectInteraction(slot);
                return;
            }
            Select();
        }

        public virtual void SolveKeySelectInteraction(KeyDrag<T> p_key)
        {
            p_key.SolveKeyInteraction(this);
        }

        public virtual void SolveKeySelectInteraction(List<KeyDrag<T>> p_keys)
        {
            if (p_keys.Count > 0)
            {
                SolveKeySelectInteraction(p_keys[p_keys.Count - 1]);
            }
        }

        public virtual void SolveSlotSelectInteraction(SlotDrag<T> p_slot)
        {
            SolveSlotInteraction(p_slot);
            p_slot.Deselect();
            Deselect();
        }

        public virtual void SolveSlotSelectInteraction(List<SlotDrag<T>> p_slots)
        {
            if (p_slots.Count > 0)
            {
                SolveSlotSelectInteraction(p_slots[p_slots.Count - 1]);
            }
        }

        public virtual void SolveDeselectInteraction(List<KeyDrag<T>> p_keys = null, List<SlotDrag<T>> p_slots = null)
        {
            if (p_keys != null)
            {
                SolveKeyDeselectInteraction(p_keys);
            }
            if (p_slots != null)
            {
                SolveSlotDeselectInteraction(p_slots);
            }
        }

        /// <summary>
        /// Walks backwards, since deselecting may remove a key from the shared list.
        /// </summary>
        public virtual void SolveKeyDeselectInteraction(List<KeyDrag<T>> p_keys)
        {
            for (int i = p_keys.Count - 1; i >= 0 && i < p_keys.Count; i--)
            {
                p_keys[i].Deselect();
            }
        }

        public virtual void SolveSlotDeselectInteraction(List<SlotDrag<T>> p_slots)
        {
            for (int i = p_slots.Count - 1; i >= 0 && i < p_slots.Count; i--)
            {
                p_slots[i].Deselect();
            }
        }

        /// <summary>
        /// Moves this key to the slot of the other key, as that slot allows.
        /// </summary>
        public virtual void SolveKeyInteraction(KeyDrag<T> p_key)
        {
            SlotDrag<T> slot = p_key.CurSlot;
            if (slot == null)
            {
                Debug.LogError("Key needs to be attached in order to interact with.");
                return;
            }
            switch (GetSlotInteraction(slot, p_key))
            {
                case KeyInteraction.Attach:
                    SolveAttachToSlot(slot);
                    break;
                case KeyInteraction.Switch:
                    SolveSwitchingWithKey(KeyToSwitchWith != null ? KeyToSwitchWith : p_key);
                    break;
            }
            p_key.Deselect();
            Deselect();
        }

        public virtual void SolveSlotInteraction(SlotDrag<T> p_slot)
        {
            switch (GetSlotInteraction(p_slot, null))
            {
                case KeyInteraction.Attach:
                    SolveAttachToSlot(p_slot);
                    break;
                case KeyInteraction.Switch:
                    if (KeyToSwitchWith != null)
                    {
                        SolveSwitchingWithKey(KeyToSwitchWith);
                    }
                    else
                    {
                        ReturnToStart();
                    }
                    break;
                default:
                    ReturnToStart();
                    break;
            }
        }

        public virtual void Select()
        {
            Selected = true;
            ApplyEffect(true);
        }

        public virtual void Deselect()
        {
            Selected = false;
            ApplyEffect(false);
        }
        #endregion

        #region Switching and attaching
        public virtual void SolveSwitchingWithKey(KeyDrag<T> p_keyToSwitchWith)
        {
            SwitchWithKey(p_keyToSwitchWith);
        }

        /// <summary>
        /// The two keys trade slots and places; each keeps its own item.
        /// </summary>
        public virtual void SwitchWithKey(KeyDrag<T> p_keyToSwitchWith)
        {
            SlotDrag<T> otherSlot = p_keyToSwitchWith.CurSlot;
            SlotDrag<T> ownSlot = CurSlot;
            int otherIndex = p_keyToSwitchWith.CurIndex;
            int ownIndex = CurIndex;
            bool sameSlot = otherSlot == ownSlot;

            p_keyToSwitchWith.SingleSwitchWithKey(ownSlot, ownIndex, sameSlot, p_keyToSwitchWith.item);
            SingleSwitchWithKey(otherSlot, otherIndex, sameSlot, item);

            otherSlot.RefreshKeySiblingsAsLast();
            ownSlot.RefreshKeySiblingsAsLast();
            KeyToSwitchWith = null;
        }

        public virtual void SingleSwitchWithKey(SlotDrag<T> p_slot, int p_index, bool p_sameSlot, T p_item)
        {
            CurSlot = p_slot;
            CurSlot.SetKey(this, p_index);
            MoveToSwitch(CurSlot, MoveTime, p_index);
        }

        /// <summary>
        /// Leaves the current slot and joins the new one. A key taken out of a scroll is copied:
        /// the copy joins the slot and the scroll's own key is hidden with its item.
        /// </summary>
        public virtual void SolveAttachToSlot(SlotDrag<T> p_slot)
        {
            SlotDrag<T> oldSlot = CurSlot;
            if (oldSlot != null && oldSlot.SlotScroll != null && oldSlot.SlotScroll != p_slot.SlotScroll)
            {
                KeyDrag<T> copy = Instantiate(this);
                copy.DragMenuID = DragMenuID;
                copy.CurSlot = null;
                copy.item = item;
                copy.AttachTo(p_slot);
                oldSlot.RemoveKey(this);
                return;
            }

            if (oldSlot != null)
            {
                oldSlot.RemoveKey(this);
            }
            AttachTo(p_slot);
        }

        protected void AttachTo(SlotDrag<T> p_slot)
        {
            p_slot.AddKey(this);
            SolveKeyParenting();
            SetKeySizeOnSlot();
            p_slot.RefreshKeys(MoveTime, null, true);
        }
        #endregion

        #region Placement
        protected Vector3 GetSlotPosition(SlotDrag<T> p_slot, int p_index)
        {
            return p_slot.transform.position + p_slot.PlacementOffset + p_index * p_slot.MultiplePlacementOffset;
        }

        protected void MoveTo(Vector3 p_position, float p_duration)
        {
            if (_moveTween != null)
            {
                _moveTween.Kill();
            }
            if (p_duration <= 0f)
            {
                Target.position = p_position;
                return;
            }
            _moveTween = Target.DOMove(p_position, p_duration);
        }

        public virtual void MoveToSwitch(SlotDrag<T> p_slot, float p_duration, int p_index)
        {
            SolveKeyParenting();
            MoveTo(GetSlotPosition(p_slot, p_index), p_duration);
        }

        /// <summary>
        /// Lines the key up at its place in the slot. A key the player is holding is left alone
        /// unless p_override is set.
        /// </summary>
        public virtual void MoveToRefresh(SlotDrag<T> p_slot, float p_duration, int p_index, bool p_override)
        {
            if (_dragging && !p_override)
                return;

            MoveTo(GetSlotPosition(p_slot, p_index), p_duration);
        }

        public virtual void SetKeyPositionOnSlot()
        {
            if (CurSlot == null)
                return;

            if (_moveTween != null)
            {
                _moveTween.Kill();
            }
            Target.position = GetSlotPosition(CurSlot, Mathf.Max(CurIndex, 0));
        }

        public virtual void SetKeySizeOnSlot()
        {
            if (CurSlot == null || CurSlot.KeySize == Vector2.zero)
                return;

            RectTransform rt = Target as RectTransform;
            if (rt != null)
            {
                rt.sizeDelta = CurSlot.KeySize;
            }
            myColl.size = CurSlot.KeySize;
        }

        /// <summary>
        /// Keys sit beside their slot (or under the scroll's key parent), so they draw above it.
        /// </summary>
        public virtual void SolveKeyParenting()
        {
            if (CurSlot == null)
                return;

            Transform parent = CurSlot.ScrollKeyParent != null ? CurSlot.ScrollKeyParent : CurSlot.transform.parent;
            Target.SetParent(parent, true);
        }

        /// <summary>
        /// Takes the key out of every slot and puts it under the root of its hierarchy.
        /// </summary>
        public virtual void ParentToVoid()
        {
            CurSlot = null;
            CurIndex = -1;
            Transform root = Target.parent != null ? Target.parent.root : null;
            Target.SetParent(root, true);
        }
        #endregion

        #region Effect
        public virtual void ApplyEffect(bool p_active)
        {
            if (_graphic != null)
            {
                _graphic.color = p_active ? SelectedColor : _defaultColor;
            }
        }
        #endregion
    }
}
