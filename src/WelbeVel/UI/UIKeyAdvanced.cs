/*
 * Extends the clickable UI key with a numeric Weight. Against advanced slots, the Weight decides
 * whether a dropped or clicked key attaches, is sent back, or swaps places with a key already
 * there. Hover and click entry points ask the interaction checks, which compare this key's Weight
 * and type with the target slot. For a swap, the checks also test whether the other key fits this
 * key's current slot. A swap candidate is stored in KeyToSwitchWith and carried out either at once
 * through SwitchWithKey or after a SwitchPopup is shown. Keys can be set to destroy themselves
 * after placement, or to drop off their slot when released.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelbeVel.UI
{
    /// <summary>
    /// Keys that have an added layer of complexity based on their Weight Value.
    /// 
    /// - Ability to Switch out keys that meet a certain weight criteria.
    /// - Key Dropping Mechanics - can dynamically create keys to move between slot locations / Drop game items onto the field
    /// </summary>
    public class UIKeyAdvanced : UIKeyClick
    {
        /// <summary>
        /// Compared by the slot's CheckWeight and CheckSwitchWeight; in CheckIfOtherKeyCanSwitch a
        /// key that is not advanced counts as weight 0.
        /// </summary>
        [Header("Advanced Functionality")]
        [Space]
        public float Weight = 1f;
        public bool ForceSelectSlotSwitch;
        public bool ForceSelectKeySwitch;
        public bool ForceDragSwitch;
        /// <summary>
        /// When false, every would-be switch resolves to Reset, but KeyToSwitchWith is still set.
        /// </summary>
        public bool CanSwitch = true;
        /// <summary>
        /// Destroys this object effectTime after a switch or a normal attachment.
        /// </summary>
        public bool DestroyOnPlacement;
        public bool CanDropAnywhere;
        /// <summary>
        /// Optional confirmation object; when it is null, switches happen at once.
        /// </summary>
        public GameObject SwitchPopup;
        public UIKeyBasic KeyToSwitchWith;
        /// <summary>
        /// Set when a drag ends while click controls are locked, in place of clearing
        /// KeyToSwitchWith.
        /// </summary>
        private bool earlyReleaseSafetySwitch;

        /// <summary>
        /// Maps the slot check to an action: Attach accepts the slot, Reset rejects it, and Switch
        /// accepts it with a swap pending; other results do nothing.
        /// </summary>
        public override void SolveHoverKey(UISlotBasic p_uiSlotBasic)
        {
            switch (GetSlotInteraction(p_uiSlotBasic, ForceDragSwitch))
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

        protected override void Awake()
        {
            base.Awake();
            if(CanDropAnywhere)
            {
                Debug.LogError("CanDropAnywhere is currently bugged and not ready for use.");
            }
        }

        private bool SolveKeyToSwitch(UISlotBasic p_uiSlotClick)
        {
            if (KeyToSwitchWith == null)
            {
                return false;
            }
            else
            {
                if (KeyToSwitchWith.CurSlot != p_uiSlotClick && KeyToSwitchWith.CurSlot != null)
                {
                    return false;
                }
            }
            EnableSwitchPopup();
            return true;
        }

        protected override void ReleaseDragKey()
        {
            base.ReleaseDragKey();
            // While click controls are locked, the pending switch target is kept and the release
            // is only recorded in a flag.
            if (KeyToSwitchWith != null)
            {
                if(!LockClickControls)
                    KeyToSwitchWith = null;
                else
                {
                    earlyReleaseSafetySwitch = true;
                }
            }
        }

        public virtual void SolveKeyInteraction(UIKeyBasic p_uiKey, bool p_forceSwitch)
        {
            // All current selections are cleared before resolving, whatever the outcome.
            SolveDeselection(true, MultipleSelections.DeselectAll);

            switch (GetKeyInteraction(p_uiKey, p_forceSwitch))
            {
                case KeyInteraction.Attach:
                    // Attach needs the other key's slot to be a click slot; otherwise this key is
                    // just deselected.
                    UISlotClickControls uiSlotClick = p_uiKey.CurSlot as UISlotClickControls;
                    if (uiSlotClick != null)
                    {
                        SolveSelectedAttachmentToSlot(uiSlotClick);
                    }
                    else
                    {
                        Deselect();
                    }
                    break;
                case KeyInteraction.Reset:
                    Deselect();
                    break;
                case KeyInteraction.Switch:
                    EnableSwitchPopup();
                    break;
                case KeyInteraction.Undefined:
                    break;
                default:
                    break;
            }
        }

        protected void EnableSwitchPopup()
        {
            if (SwitchPopup == null)
            {
                // Without a popup, the switch runs at once with the stored key.
                SwitchWithKey(KeyToSwitchWith);
            }
            else
            {
                SwitchPopup.SetActive(true);
            }
        }

        public virtual KeyInteraction GetAdvancedSlotInteraction(UISlotAdvanced p_otherSlot, bool p_forceSwitch = false)
        {
            // An empty slot that passes the weight check takes this key directly.
            if (p_otherSlot.CurKeyWeight == 0 && p_otherSlot.CheckWeight(Weight))
            {
                return KeyInteraction.Attach;
            }

            List<UIKeyBasic> attachedKeys = p_otherSlot.AttachedKeys;
            int keysCount = attachedKeys.Count;
            UIKeyAdvanced attachedKey = null;

            // Attached keys are scanned from last to first, and keys that are not advanced are
            // skipped; the first non-Reset answer wins. Example: the slot holds A then B, and B
            // gives Reset while A gives Switch, so the result is Switch with A stored.
            for (int i = keysCount - 1; i >= 0; i--)
            {
                attachedKey = attachedKeys[i] as UIKeyAdvanced;
                if (attachedKey != null)
                {
                    KeyInteraction keyInteraction = GetKeyInteraction(attachedKey, p_otherSlot, p_forceSwitch);
                    if (keyInteraction != KeyInteraction.Reset)
                    {
                        return keyInteraction;
                    }
                }
            }

            return KeyInteraction.Reset;
        }

        /// <summary>
        /// Decides against a single other key. An unforced Attach wins outright; otherwise a swap
        /// needs the other key to fit this key's slot, and this key to fit or be able to switch
        /// into the other key's slot.
        /// </summary>
        public virtual KeyInteraction GetKeyInteraction(UIKeyBasic p_otherKey, bool p_forceSwitch = false)
        {
            /// Pass over - This key will attach
            KeyInteraction interaction = CheckIfThisKeyFits(p_otherKey, true);
            if (!p_forceSwitch && interaction == KeyInteraction.Attach)
            {
                return KeyInteraction.Attach;
            }

            /// Get back over - This key is attached to other key

            bool otherKeyCanSwitch = CheckIfOtherKeyCanSwitch(p_otherKey, true);
            if (!otherKeyCanSwitch || interaction == KeyInteraction.Reset)
            {
                return KeyInteraction.Reset;
            }
            else if (p_forceSwitch || (otherKeyCanSwitch && interaction == KeyInteraction.Switch))
            {
                KeyToSwitchWith = p_otherKey;
                return (CanSwitch) ? KeyInteraction.Switch : KeyInteraction.Reset;
            }
            /// Get back over - There is no switching either
            else if (interaction == KeyInteraction.Attach)
            {
                return KeyInteraction.Attach;
            }
            else
            {
                return KeyInteraction.Reset;
            }
        }

        /// <summary>
        /// Same decision for a key already in an advanced slot: a Switch result, or a forced
        /// Attach, becomes a switch if the other key can move back.
        /// </summary>
        private KeyInteraction GetKeyInteraction(UIKeyAdvanced p_otherKey, UISlotAdvanced p_otherSlot, bool p_forceSwitch = false)
        {
            // The property flag is left false here, so only weight decides whether this key fits
            // the slot.
            KeyInteraction interaction = CheckIfThisKeyFits(p_otherKey, p_otherSlot);
            if (!p_forceSwitch && interaction == KeyInteraction.Attach)
            {
                return KeyInteraction.Attach;
            }

            bool otherKeyCanSwitch = CheckIfOtherKeyCanSwitch(p_otherKey, true);
            if (!otherKeyCanSwitch || interaction == KeyInteraction.Reset)
            {
                return KeyInteraction.Reset;

            }
            /// It's a switch
            else
            {
                KeyToSwitchWith = p_otherKey;
                return (CanSwitch) ? KeyInteraction.Switch : KeyInteraction.Reset;
            }
        }

        /// <summary>
        /// A key with no slot gives Switch, and a slot that is not advanced gives Attach after any
        /// requested property checks. In an advanced slot with the property check, the type must
        /// match and a passing CheckWeight gives Attach. Failing that, or without the check, only
        /// an advanced other key whose weight CheckSwitchWeight accepts gives Switch.
        /// </summary>
        protected virtual KeyInteraction CheckIfThisKeyFits(UIKeyBasic p_otherKey, bool p_propertiesCheck = false)
        {
            UISlotBasic otherSlot = p_otherKey.CurSlot;
            if (otherSlot == null)
            {
                return KeyInteraction.Switch;
            }

            if (p_propertiesCheck)
            {
                if (!CheckKeyProperties() || !otherSlot.CheckSlotProperties(this))
                {
                    return KeyInteraction.Reset;
                }
            }

            UISlotAdvanced otherAdvSlot = p_otherKey.CurSlot as UISlotAdvanced;
            if (otherAdvSlot == null)
            {
                return KeyInteraction.Attach;
            }

            if (p_propertiesCheck && !otherAdvSlot.CheckType(this))
            {
                return KeyInteraction.Reset;
            }
            if (p_propertiesCheck && otherAdvSlot.CheckWeight(Weight))
            {
                return KeyInteraction.Attach;
            }
            {
                UIKeyAdvanced otherAdvKey = p_otherKey as UIKeyAdvanced;
                if (otherAdvKey == null)
                {
                    return KeyInteraction.Reset;
                }
                if (otherAdvSlot.CheckSwitchWeight(Weight, otherAdvKey.Weight))
                {
                    return KeyInteraction.Switch;
                }
            }


            return KeyInteraction.Reset;
        }

        private KeyInteraction CheckIfThisKeyFits(UIKeyAdvanced p_otherKey, UISlotAdvanced p_otherSlot, bool p_propertiesCheck = false)
        {
            if (p_propertiesCheck)
            {
                if (!CheckKeyProperties() || !p_otherSlot.CheckSlotProperties(this) || !p_otherSlot.CheckType(this))
                {
                    return KeyInteraction.Reset;
                }
            }
            if (p_otherSlot.CheckWeight(Weight))
            {
                return KeyInteraction.Attach;
            }
            else if (p_otherSlot.CheckSwitchWeight(Weight, p_otherKey.Weight))
            {
                return KeyInteraction.Switch;
            }
            return KeyInteraction.Reset;
        }

        /// <summary>
        /// Reverse test: can the other key move into this key's current slot. No current slot, or a
        /// slot that is not advanced, allows it. With the property check, properties and type must
        /// pass, and a passing weight check allows it. Otherwise a key that is not advanced is
        /// allowed, and an advanced one needs CheckSwitchWeight with the two weights in reverse
        /// order.
        /// </summary>
        protected virtual bool CheckIfOtherKeyCanSwitch(UIKeyBasic p_otherKey, bool p_propertiesCheck = false)
        {
            if (CurSlot == null)
            {
                return true;
            }

            if (p_propertiesCheck)
            {
                if (!p_otherKey.CheckKeyProperties() || !CurSlot.CheckSlotProperties(p_otherKey))
                {
                    return false;
                }
            }

            UISlotAdvanced thisAdvSlot = CurSlot as UISlotAdvanced;
            if (thisAdvSlot == null)
            {
                return true;
            }

            if (p_propertiesCheck && !thisAdvSlot.CheckType(p_otherKey))
            {
                return false;
            }

            // A key that is not advanced is checked as weight 0.
            if (p_propertiesCheck && thisAdvSlot.CheckWeight(p_otherKey is UIKeyAdvanced otherAdvanced ? otherAdvanced.Weight : 0f))
            {
                return true;
            }

            UIKeyAdvanced otherKeyAdvanced = p_otherKey as UIKeyAdvanced;
            if (otherKeyAdvanced == null)
            {
                return true;
            }

            if (thisAdvSlot.CheckSwitchWeight(otherKeyAdvanced.Weight, Weight))
            {
                return true;
            }
            return false;
        }

        public virtual void SwitchWithKey(UIKeyBasic p_otherKey)
        {
            this._currentClicks = UIDraggable.S_Clicks;
            p_otherKey.SwitchedKey = this;
            // Positions are cached only for keys without a slot; keys in a slot move by slot
            // membership instead.
            Vector3 cachedPosition = Vector3.zero;
            UISlotBasic otherKeySlot = p_otherKey.CurSlot;
            if (otherKeySlot == null)
            {
                cachedPosition = p_otherKey.transform.position;
            }

            Vector3 thisCachedPosition = Vector3.zero;
            UISlotBasic thisSlot = CurSlot;
            if (thisSlot == null)
            {
                thisCachedPosition = transform.position;
            }

            // The other key moves first, into this key's old slot or position, and then this key
            // takes the other's. Both slots were captured before either move, so neither is lost.
            SwitchOtherLocation(p_otherKey, thisSlot, thisCachedPosition);
            SwitchOwnLocation(otherKeySlot, cachedPosition);

            if (thisSlot != null)
            {
                // Both affected slots refresh after the swap; a null slot means that key was free,
                // so there is nothing to refresh.
                thisSlot.RefreshKeys();
            }
            if (otherKeySlot != null)
            {
                otherKeySlot.RefreshKeys();
            }
            if (DestroyOnPlacement)
            {
                Destroy(gameObject, effectTime);
            }
        }

        void SwitchOwnLocation(UISlotBasic p_slotToMoveTo, Vector3 p_locationToMoveTo)
        {
            Deselect();
            if (p_slotToMoveTo == null)
            {
                MoveTo(p_locationToMoveTo);
            }
            else
            {
                RemoveFromSlot(false);
                AddToSlot(p_slotToMoveTo, false);
            }
        }

        void SwitchOtherLocation(UIKeyBasic p_uiKeyBasic, UISlotBasic p_slotToMoveTo, Vector3 p_locationToMoveTo)
        {
            // Only click keys have Deselect, so a basic key moves without being deselected.
            UIKeyClick uiKeyClick = p_uiKeyBasic as UIKeyClick;

            if (uiKeyClick != null)
            {
                uiKeyClick.Deselect();
            }

            if (p_slotToMoveTo == null)
            {
                p_uiKeyBasic.MoveTo(p_locationToMoveTo);
            }
            else
            {
                p_uiKeyBasic.RemoveFromSlot(false);
                p_uiKeyBasic.AddToSlot(p_slotToMoveTo, false);
            }
        }

        public override void SolveAttachmentToSlot(UISlotBasic p_slotToAttachTo)
        {
            // A pending switch whose key sits in this slot, or has no slot, goes through the
            // switch path instead of a plain attach.
            if (KeyToSwitchWith != null)
            {
                if (KeyToSwitchWith.CurSlot == p_slotToAttachTo || KeyToSwitchWith.CurSlot == null)
                {
                    EnableSwitchPopup();
                    return;
                }
            }

            base.SolveAttachmentToSlot(p_slotToAttachTo);
            if (DestroyOnPlacement)
            {
                Destroy(gameObject, effectTime);
            }
        }

        public override void ResetPosition()
        {
            // With CanDropAnywhere, a free key, or a key in a slot that has left its start area,
            // is dropped; any other key returns to its place.
            if (CanDropAnywhere && CurSlot == null)
            {
                DropKey();
            }
            else if (CurSlot != null && CanDropAnywhere && HasLeftStartArea)
            {
                DropKey();
            }
            else
            {
                base.ResetPosition();
            }
        }

        /// <summary>
        /// onDrop fires after the key is already out of its slot and refreshed.
        /// </summary>
        void DropKey()
        {
            RemoveFromSlot();
            this.Refresh();
            if (onDrop != null)
            {
                onDrop.Invoke();
            }
        }

        protected override void Refresh()
        {
            base.Refresh();
        }

    }
}
