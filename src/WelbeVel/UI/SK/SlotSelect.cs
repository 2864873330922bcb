/*
 * Adds click selection to drag slots. CheckForClickInputs counts clicks within a time window, and
 * once enough arrive, SolveSelectInteraction decides whether this slot acts on keys already
 * selected, on slots already selected, or selects itself. Selected slots are kept per drag menu ID
 * in a static dictionary shared by every slot with the same T, and Select and Deselect keep that
 * list, the Selected flag and the color in step. The keys and slots gathered during an interaction
 * are held in fields and later released by SolveDeselectInteraction according to
 * _deselectionMethod. InitSlot creates and empties the menu's list and fills unset click settings
 * from the static defaults.
 */
#region Using Declarations
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
#endregion


namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Adds functionality for selecting and deselecting objects.
    /// </summary>
    public abstract class SlotSelect<T> : SlotDrag<T>
    {
        #region Variables
        [Space]
        [Header("Click Functionality")]
        /// <summary>
        /// Chooses if to use control methdos of slot.
        /// </summary>
        public bool UseSelectControls = true;
        /// <summary>
        /// -1 means unset; InitSlot replaces it with S_ClicksNeededToSelect.
        /// </summary>
        public int ClicksNeededToSelect = -1;
        public static float S_MaxSelectSlots = 1f;
        public static int S_ClicksNeededToSelect = 1;
        /// <summary>
        /// -1 means unset; InitSlot replaces it with S_MaxTimeBetweenClicks.
        /// </summary>
        public float MaxTimeBetweenClicks = -1f;
        /// <summary>
        /// Max seconds between possible clicks.
        /// </summary>
        public static float S_MaxTimeBetweenClicks = 0.3f;

        public UnityEvent onSelected;
        public UnityEvent onDeselected;
        public UnityEvent onCannotSelect;
        public UnityEvent onSelectionAccepted;
        public UnityEvent onSelectionRejected;

        [Tooltip("If true, can select a slot before a key")]
        public bool TwoWaySelection;

        /// <summary>
        /// Chooses which gathered keys or slots SolveKeyDeselectInteraction and
        /// SolveSlotDeselectInteraction deselect.
        /// </summary>
        protected DeselectionMethod _deselectionMethod = DeselectionMethod.DeselectAll;

        /// <summary>
        /// Never changed in this class, so SolveSlotSelectInteraction handles only the last listed
        /// slot.
        /// </summary>
        private bool disableMultiSelection = true;

        /// <summary>
        /// One list per drag menu ID. As a static of a generic class, each T has its own
        /// dictionary.
        /// </summary>
        public static Dictionary<string, List<SlotDrag<T>>> S_dicCurSelectedSlots =
            new Dictionary<string, List<SlotDrag<T>>>();

        private int currentClicks;

        /// <summary>
        /// Time of last wantetd touch. Is used to invalidate inputs far away.
        /// </summary>
        private float lastClick;

        private IEnumerator fakeDeselect;

        public float FakeDeselectTimer = 0.3f;

        /// <summary>
        /// Filled by SolveSelectInteraction and consumed, then cleared, by
        /// SolveDeselectInteraction.
        /// </summary>
        private List<KeyDrag<T>> selectionKeys;
        private List<SlotDrag<T>> selectionSlots;
        #endregion


        #region Methods

        protected override void InitSlot()
        {
            if (!S_dicCurSelectedSlots.ContainsKey(DragMenuID))
            {
                S_dicCurSelectedSlots.Add(DragMenuID, new List<SlotDrag<T>>());
            }

            var curSelectedSlots = S_dicCurSelectedSlots[DragMenuID];
            // The list is shared by every slot in this menu, so clearing it drops all of the
            // menu's earlier selections, not just this slot's.
            if (curSelectedSlots.Count > 0)
                curSelectedSlots.Clear();

            base.InitSlot();

            if (ClicksNeededToSelect == -1) ClicksNeededToSelect = S_ClicksNeededToSelect;

            if (MaxTimeBetweenClicks == -1) MaxTimeBetweenClicks = S_MaxTimeBetweenClicks;
        }

        public override void SetClickControls(bool p_useSelectControls)
        {
            UseSelectControls = p_useSelectControls;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Removes a disabled slot from the shared list so it isn't handled as selected while
            // hidden.
            if (S_dicCurSelectedSlots.ContainsKey(DragMenuID))
            {
                Deselect();
            }
        }

        protected override void CheckForClickInputs()
        {
            // Creates the list here as well, before the UseSelectControls check, so later Select
            // calls can index it directly.
            if (!S_dicCurSelectedSlots.ContainsKey(DragMenuID))
            {
                S_dicCurSelectedSlots.Add(DragMenuID, new List<SlotDrag<T>>());
            }

            if (!UseSelectControls) return;

            // Clicks further apart than MaxTimeBetweenClicks restart the count. With 2 clicks
            // needed and a 0.3 s window, clicks at 1.0 s and 1.2 s select, while clicks at 1.0 s
            // and 1.5 s leave the count at 1.
            if ((Time.realtimeSinceStartup > lastClick + MaxTimeBetweenClicks))
            {
                currentClicks = 0;
            }

            // A click on an already selected slot deselects it and does not count toward
            // selecting.
            if (S_dicCurSelectedSlots[DragMenuID].Contains(this))
            {
                Deselect();
                return;
            }

            currentClicks++;
            lastClick = Time.realtimeSinceStartup;

            if (currentClicks >= ClicksNeededToSelect)
            {
                SolveSelectInteraction();
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            // On release, a selected slot is visually deselected, without leaving the shared list,
            // when its menu has no key list, when two-way selection is off, or when it sits in a
            // scroll.
            if (Selected)
            {
                // Don't deslect if key is dragged.
                if (!KeySelect<T>.S_dicCurSelectedKeys.ContainsKey(DragMenuID) || !TwoWaySelection
                                                                               || ScrollKeyParent != null
                )
                    FakeDeselect();
            }
        }

        public override void SolveSelectInteraction(UIButton p_button = null)
        {
            // Dispatches on the button's runtime type: a key resolves its own selection, a slot
            // runs the slot handling here, and anything else, null included, does nothing.
            var key = p_button as KeyDrag<T>;

            if (key != null)
            {
                key.SolveSelectInteraction();
                return;
            }

            var slot = p_button as SlotDrag<T>;

            if (slot != null)
            {
                SolveSlotSelectInteraction(slot);
                return;
            }
        }

        public override void SolveSelectInteraction()
        {
            // Priority is selected keys first, then selected slots, then selecting this slot. An
            // empty or null key list falls through to the slots.
            selectionKeys = SlotAndKeySelectionHelper.GetSelectedKeys<T>(DragMenuID);
            if (selectionKeys != null)
            {
                var selectionCount = selectionKeys.Count;

                // Deselect if to many keys boil.
                if (selectionCount >= KeySelect<T>.S_MaxSelectKeys)
                {
                    #region messy solve

                    // At the key limit, a single attached key is deselected; with none attached,
                    // the whole key list goes to the multi-key handler.
                    if (AttachedKeys.Count == 1)
                    {
                        AttachedKeys[AttachedKeys.Count - 1].Deselect();
                    }
                    else if (AttachedKeys.Count > 1)
                    {
                        Debug.LogError("No support for 1+ selected, 1+ attached.");
                    }
                    else
                    {
                        SolveKeySelectInteraction(selectionKeys);
                    }

                    #endregion

                    return;
                }
                else if (selectionCount > 0)
                {
                    #region messy solve

                    //Select attached key if there is one.
                    if (AttachedKeys.Count == 1)
                    {
                        // Below the limit, a single attached key is selected; with none attached,
                        // this slot takes the first selected key.
                        AttachedKeys[AttachedKeys.Count - 1].Select();
                    }
                    else if (AttachedKeys.Count > 1)
                    {
                        Debug.LogError("No support for 1 selected, 1+ attached.");
                    }
                    else
                    {
                        Debug.Log("This might be a problem.");
                        SolveKeySelectInteraction(selectionKeys[0]);
                    }

                    #endregion

                    #region messy solve end

                    return;
                }

                #endregion
            }


            selectionSlots = SlotAndKeySelectionHelper.GetSelectedSlots<T>(DragMenuID);
            if (selectionSlots != null)
            {
                if (selectionSlots.Count > 0)
                {
                    // A slot selected elsewhere moves the selection here; see
                    // SolveSlotSelectInteraction.
                    SolveSlotSelectInteraction(selectionSlots);
                    return;
                }
            }

            // Nothing found to interact with.
            Select();
        }

        protected override void SolveKeySelectInteraction(List<KeyDrag<T>> p_keys)
        {
            Debug.LogError("Override this method to build in support for multiple selected keys interactions.");
        }

        protected override void SolveKeySelectInteraction(KeyDrag<T> p_key)
        {
            // The key resolves moving into this slot, then the gathered keys and slots are
            // released.
            p_key.SolveSlotInteraction(this);

            SolveDeselectInteraction();
        }

        protected override void SolveSlotSelectInteraction(List<SlotDrag<T>> p_slots)
        {
            if (disableMultiSelection)
            {
                // Select appends to the list, so the last entry is the most recently added slot.
                SolveSlotSelectInteraction(p_slots[p_slots.Count - 1]);
                return;
            }

            var slotCount = p_slots.Count;
            for (int i = 0; i < slotCount; i++)
            {
                SolveSlotSelectInteraction(p_slots[i]);
            }
        }

        protected override void SolveSlotSelectInteraction(SlotDrag<T> p_slot)
        {
            // With the default DeselectAll, releasing the gathered selections first moves the
            // selection here rather than adding to it.
            SolveDeselectInteraction();

            Select();
        }

        public static void DeselectAllSlots(string p_dragMenuID)
        {
            var selectedSlots = SlotAndKeySelectionHelper.GetSelectedSlots<T>(p_dragMenuID);

            // Deselects each slot the helper lists for the given menu ID.
            var selectedSlotCount = selectedSlots.Count;
            for (int i = 0; i < selectedSlotCount; i++)
            {
                selectedSlots[i].Deselect();
            }
        }


        public override void SolveDeselectInteraction()
        {
            // Uses the lists cached by the last SolveSelectInteraction. A null list, such as
            // before any interaction, is skipped.
            if (selectionKeys != null)
            {
                SolveKeyDeselectInteraction();
            }

            if (selectionSlots != null)
            {
                SolveSlotDeselectInteraction();
            }
        }

        protected override void SolveKeyDeselectInteraction()
        {
            //Override this to solve multiple key deselections.

            var curSelectedKeyCount = selectionKeys.Count;
            // DeselectFirst and DeselectLast need at least one entry. DeselectNone keeps every key
            // selected, but the list is still cleared.
            switch (_deselectionMethod)
            {
                // Deselect:
                case DeselectionMethod.DeselectFirst:
                    selectionKeys[0].Deselect();
                    break;
                case DeselectionMethod.DeselectLast:
                    selectionKeys[curSelectedKeyCount - 1].Deselect();
                    break;
                case DeselectionMethod.DeselectNone:
                    break;

                case DeselectionMethod.DeselectAll:
                    for (int i = 0; i < curSelectedKeyCount; i++)
                    {
                        selectionKeys[i].Deselect();
                    }

                    break;

                default:
                    break;
            }

            // Clearing stops a later call from deselecting the same keys again.
            selectionKeys.Clear();
        }

        protected override void SolveSlotDeselectInteraction()
        {
            var curSlotKeyCount = selectionSlots.Count;
            // Same rules as the key version, applied to the gathered slots.
            switch (_deselectionMethod)
            {
                // Deselect:
                case DeselectionMethod.DeselectFirst:
                    selectionSlots[0].Deselect();
                    break;
                case DeselectionMethod.DeselectLast:
                    selectionSlots[curSlotKeyCount - 1].Deselect();
                    break;
                case DeselectionMethod.DeselectNone:
                    break;

                case DeselectionMethod.DeselectAll:
                    for (int i = 0; i < curSlotKeyCount; i++)
                    {
                        selectionSlots[i].Deselect();
                    }

                    break;

                default:
                    break;
            }

            selectionSlots.Clear();
        }

        /// <summary>
        /// Called when the slot is selected.
        /// </summary>
        public override void Select()
        {
            // Select key if there is one.
            if (SelectKey()) return;

            // Reached only when no unselected key is attached. A slot in a scroll, or without
            // two-way selection, cannot itself be selected.
            if (ScrollKeyParent != null || !TwoWaySelection)
            {
                if (onCannotSelect != null)
                    onCannotSelect.Invoke();

                return;
            }

            // Don't fake deselect.
            if (fakeDeselect != null)
                StopCoroutine(fakeDeselect);

            // Records this slot's item index as the scroll's selected index.
            ScrollSelectedIndex = ItemIndex;

            if (!S_dicCurSelectedSlots[DragMenuID].Contains(this))
                S_dicCurSelectedSlots[DragMenuID].Add(this);

            // Resetting the count means the next selection needs a fresh click sequence.
            currentClicks = 0;

            Selected = true;
            ApplyColor(Selected);
        }

        /// <summary>
        /// Selects attached key.
        /// </summary>
        /// <returns>Has selected a key.</returns>
        public bool SelectKey()
        {
            // Selects only the first attached key that is not yet selected. Returns false when no
            // keys are attached or all are selected.
            var attachedKeyCount = AttachedKeys.Count;
            for (int i = 0; i < attachedKeyCount; i++)
            {
                KeyDrag<T> key = AttachedKeys[i];
                if (!key.Selected)
                {
                    key.Select();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Called when the slot is deselected.
        /// </summary>
        public override void Deselect()
        {
            // Also works on a slot that was never listed: it only resets the count, the flag and
            // the color.
            if (S_dicCurSelectedSlots.ContainsKey(DragMenuID) && S_dicCurSelectedSlots[DragMenuID].Contains(this))
                S_dicCurSelectedSlots[DragMenuID].Remove(this);

            currentClicks = 0;

            Selected = false;
            ApplyColor(Selected);
        }

        #region OBS

        public void FakeSelect()
        {
            currentClicks = 0;
            Selected = true;
            ApplyColor(Selected);
            // Sets the red tint after ApplyColor so it overrides it, and does not add the slot to
            // S_dicCurSelectedSlots.
            Graphic.color = Color.red;
        }

        private void FakeDeselect()
        {
            currentClicks = 0;
            Selected = false;
            ApplyColor(Selected);
            Graphic.color = defaultColor;
        }

        #endregion

        public override void SetItemIndex(int p_index)
        {
            // A slot moved to another item index drops its selection before base updates the
            // index.
            if (ItemIndex != p_index)
            {
                Deselect();
            }

            base.SetItemIndex(p_index);
        }

        /// <summary>
        /// Check the first finger for realease.
        /// </summary>
        /// <returns> True if any finger was realeased.</returns>
        private bool TouchRelease()
        {
            bool i_touchRelease = false;
            var touchLength = Input.touches.Length;
            // Stops at the first touch in the Ended phase. With no touches the result is false.
            for (int i = 0; i < touchLength; i++)
            {
                i_touchRelease = Input.touches[i].phase == TouchPhase.Ended;
                if (i_touchRelease)
                    break;
            }

            return i_touchRelease;
        }

        #endregion
    }
}
