/*
 * Adds click-based selection to draggable keys. Clicks counted within a time window select a key,
 * and that selection is then resolved against whatever keys or slots are already selected in the
 * same drag menu. Selected keys are tracked per DragMenuID in a static dictionary that every
 * KeySelect of the same T shares, and InitKey must create that menu's list before Select or
 * Deselect index it. Once the key limit is reached, key interaction and deselection rules take
 * over. A pending slot selection leads to slot interaction, and otherwise the key simply selects
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.UI.SK
{
    public abstract class KeySelect<T> : KeyDrag<T>
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so keys of different T
        /// never see each other's selections.
        /// </summary>
        public static Dictionary<string, List<KeyDrag<T>>> S_dicCurSelectedKeys = new Dictionary<string, List<KeyDrag<T>>>();
        /// <summary>
        /// Once this many keys are selected in a menu, a new selection attempt resolves against
        /// them instead of adding itself.
        /// </summary>
        public static float S_MaxSelectKeys = 2;
        public static int S_ClicksNeededToSelect = 1;
        public static float S_MaxTimeBetweenClicks = 0.3f;

        [Space, Header("Click Functionality")]
        public bool UseClickControls = true;
        /// <summary>
        /// -1 means use S_ClicksNeededToSelect, which InitKey copies in.
        /// </summary>
        public int ClicksNeededToSelect = -1;
        /// <summary>
        /// -1 means use S_MaxTimeBetweenClicks, which InitKey copies in.
        /// </summary>
        public float MaxTimeBetweenClicks = -1;
        public UnityEvent onSelected, onDeselected, onSelectionAccepted, onSelectionRejected;
        public DeselectionMethod _deselectionMethod;
        /// <summary>
        /// Click counter and realtime stamp of the last click, used to detect multi-clicks; the
        /// counter is reset by Select and Deselect.
        /// </summary>
        private int currentClicks;
        private float lastClick;

        protected override void InitKey()
        {
            base.InitKey();
            if (ClicksNeededToSelect == -1)
            {
                ClicksNeededToSelect = S_ClicksNeededToSelect;
            }
            if (MaxTimeBetweenClicks == -1)
            {
                MaxTimeBetweenClicks = S_MaxTimeBetweenClicks;
            }

            // Creating the list here is what lets Select and Deselect index
            // S_dicCurSelectedKeys[DragMenuID] directly; the Dictionary indexer throws
            // KeyNotFoundException for a menu no key has initialized.
            if (!S_dicCurSelectedKeys.ContainsKey(DragMenuID))
            {
                S_dicCurSelectedKeys.Add(DragMenuID, new List<KeyDrag<T>>());
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // A disabled key drops out of the shared list so it is no longer found as a selected
            // partner.
            Deselect();
        }

        protected override void CheckForClickInputs()
        {
            if (!UseClickControls)
            {
                return;
            }
            // A click on an already selected key turns it off, whatever the click count.
            if (Selected)
            {
                Deselect();
                return;
            }
            // Example with a window of 0.3 and two clicks needed: clicks at 1.0s and 1.2s select
            // the key, while clicks at 1.0s and 1.4s restart the count. Realtime keeps the window
            // independent of Time.timeScale.
            if (Time.realtimeSinceStartup > lastClick + MaxTimeBetweenClicks)
            {
                currentClicks = 0;
            }

            currentClicks++;
            lastClick = Time.realtimeSinceStartup;

            if (currentClicks >= ClicksNeededToSelect)
            {
                SolveSelectInteraction();
            }
        }
        public override void SolveSelectInteraction(UIButton p_button = null)
        {
            // Dispatches on the partner's runtime type, trying keys before slots.
            KeyDrag<T> _switchKey = p_button as KeyDrag<T>;
            if (_switchKey != null)
            {
                SolveKeySelectInteraction(_switchKey);
                return;
            }
            SlotDrag<T> _switchSlot = p_button as SlotDrag<T>;
            if (_switchSlot != null)
            {
                SolveSlotSelectInteraction(_switchSlot);
                return;
            }
            Debug.LogError(p_button.name + " & " + this.name + " cannot interact.");
        }

        public override void SolveSelectInteraction()
        {
            // Example with S_MaxSelectKeys 2 and two keys selected: the deselection method trims
            // the selected keys first, then the list overload runs. With a limit of 1, the single
            // selected key interacts with this key instead.
            List<KeyDrag<T>> _selectedKeys = SlotAndKeySelectionHelper.GetSelectedKeys<T>(DragMenuID);
            if (_selectedKeys != null && (_selectedKeys.Count >= S_MaxSelectKeys))
            {
                if (S_MaxSelectKeys == 1)
                {
                    SolveKeySelectInteraction(_selectedKeys[0]);
                }
                else
                {
                    SolveKeyDeselectInteraction(_selectedKeys);
                    SolveKeySelectInteraction(_selectedKeys);
                }
                return;
            }

            // Reached only while fewer keys than the limit are selected; a selected slot then
            // takes precedence over this key selecting itself.
            List<SlotDrag<T>> _selectedSlots = SlotAndKeySelectionHelper.GetSelectedSlots<T>(DragMenuID);
            if (_selectedSlots != null && _selectedSlots.Count > 0)
            {
                SolveSlotSelectInteraction(_selectedSlots);
                return;
            }
            // There is nothing to resolve against, so this key joins the menu's selection.
            Select();
        }

        public void SwitchSelection()
        {
        }

        public override void SolveKeySelectInteraction(List<KeyDrag<T>> p_keys)
        {
            // The base behaviour for a full multi-key selection only reports an error.
            Debug.LogError("Multiple key selection solving is not inheritely supported.");
        }

        public override void SolveKeySelectInteraction(KeyDrag<T> p_key)
        {
            // The roles are reversed: the given key runs SolveKeyInteraction, and this key's
            // current slot decides whether it attaches or switches.
            p_key.SolveKeyInteraction(this);
        }

        public override void SolveDeselectInteraction(List<KeyDrag<T>> p_keys = null, List<SlotDrag<T>> p_slots = null)
        {
            // Either list may be null and is then skipped; keys are handled before slots.
            if (p_keys != null)
            {
                SolveKeyDeselectInteraction(p_keys);
            }
            if (p_slots != null)
            {
                SolveSlotDeselectInteraction(p_slots);
            }
        }

        public override void SolveKeyDeselectInteraction(List<KeyDrag<T>> p_keys)
        {
            // Count is read once; DeselectAll walks back from it, as Deselect may remove keys from
            // the shared list.
            int count = p_keys.Count;
            // DeselectFirst and DeselectLast each deselect one entry, and an empty list is left
            // alone. Default, DeselectNone and unknown values change nothing.
            switch (_deselectionMethod)
            {
                case DeselectionMethod.DeselectFirst:
                    if (p_keys.Count > 0)
                    {
                        p_keys[0].Deselect();
                    }
                    break;
                case DeselectionMethod.DeselectLast:
                    if (p_keys.Count > 0)
                    {
                        p_keys[count - 1].Deselect();
                    }
                    break;
                case DeselectionMethod.DeselectNone:
                    break;
                case DeselectionMethod.DeselectAll:
                    for (int i = count - 1; i >= 0; i--)
                    {
                        p_keys[i].Deselect();
                    }
                    break;
                case DeselectionMethod.Default:
                    break;
                default:
                    break;
            }
        }

        
        public override void SolveSlotDeselectInteraction(List<SlotDrag<T>> t_slots)
        {
            int count = t_slots.Count;
            // Slots follow the same per-instance _deselectionMethod as keys, with DeselectAll
            // walking forward from index 0.
            switch (_deselectionMethod)
            {
                case DeselectionMethod.DeselectFirst:
                    if (t_slots.Count > 0)
                    {
                        t_slots[0].Deselect();
                    }
                    break;
                case DeselectionMethod.DeselectLast:
                    if (t_slots.Count > 0)
                    {
                        t_slots[count - 1].Deselect();
                    }
                    break;
                case DeselectionMethod.DeselectNone:
                    break;
                case DeselectionMethod.DeselectAll:
                    for (int i = 0; i < count; i++)
                    {
                        t_slots[i].Deselect();
                    }
                    break;
                case DeselectionMethod.Default:
                    break;
                default:
                    break;
            }
        }

        public override void SolveKeyInteraction(KeyDrag<T> p_keyToInteractWith)
        {
            // The partner key must sit in a slot; GetSlotInteraction uses that slot, together with
            // the partner as occupant, to choose the interaction.
            SlotDrag<T> _attachedSlot = p_keyToInteractWith.CurSlot;
            if(_attachedSlot == null)
            {
                Debug.LogError("Key needs to be attached in order to interact with.");
                return;
            }
            KeyInteraction _curInteraction = GetSlotInteraction(_attachedSlot, p_keyToInteractWith);
            switch (_curInteraction)
            {
                case KeyInteraction.Attach:
                    SolveAttachToSlot(_attachedSlot);
                    break;
                case KeyInteraction.Reset:
                    break;
                case KeyInteraction.Switch:
                    SolveSwitchingWithKey(KeyToSwitchWith);
                    break;
            }

            // Once an interaction is resolved, including Reset, which changes nothing else, both
            // keys end deselected.
            p_keyToInteractWith.Deselect();
            Deselect();
        }

        public override void SolveSlotInteraction(SlotDrag<T> p_slotToInteractWith) 
        {
            // No key is passed, so the interaction depends on the slot alone; Reset and Destroy
            // leave this key where it is.
            KeyInteraction _curInteraction = GetSlotInteraction(p_slotToInteractWith, null);

            switch (_curInteraction)
            {
                case KeyInteraction.Attach:
                    SolveAttachToSlot(p_slotToInteractWith);
                    break;
                case KeyInteraction.Reset:
                    break;
                case KeyInteraction.Switch:
                    SolveSwitchingWithKey(KeyToSwitchWith);
                    break;
                case KeyInteraction.Destroy:
                    return;
            }
        }

        public override void Select()
        {
            Debug.LogError("Trying to add: " + this.name);
            // The guard keeps a repeated Select from adding the key to the menu's list twice.
            if (!S_dicCurSelectedKeys[DragMenuID].Contains(this))
            {
                Debug.LogError("Key added: " + this.name);
                S_dicCurSelectedKeys[DragMenuID].Add(this);
            }
            // Clearing the counter means the next selection needs a fresh click sequence.
            currentClicks = 0;
            Selected = true;
            ApplyEffect(Selected);
        }
        public override void Deselect()
        {
            // Deselecting a key that is not in the list only resets its state and effect.
            if (S_dicCurSelectedKeys[DragMenuID].Contains(this))
            {
                Debug.LogError("Key removed: " + this.name);
                S_dicCurSelectedKeys[DragMenuID].Remove(this);
            }
            currentClicks = 0;
            Selected = false;
            ApplyEffect(Selected);
        }
    }
}
