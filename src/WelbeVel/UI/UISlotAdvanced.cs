/*
 * Restricts which keys a slot takes, first by the key's runtime type name and then by a total
 * weight budget. CheckAdvancedSlotProperties rejects types not listed in AllowedKeys and accepts
 * non-advanced keys of allowed types. For advanced keys it defers to GetAdvancedSlotInteraction.
 * AddKey and RemoveKey keep CurKeyWeight equal to the summed Weight of the attached advanced keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
namespace WelbeVel.UI
{
    [System.Serializable]
    public class UISlotAdvanced : UISlotClickControls
    {
        [Space]
        [Header("Advanced Functionality")]
        [MultiSelectionPopup(typeof(SlotAndKeyUtility), "PropertyDrawerKeys", "Flags", "AllowedKeys")]
        public int Flags;
        [HideInInspector]
        public List<string> AllowedKeys;
        [Tooltip("Set to any number below 0 to allow infinite keys.")]
        public float MaxKeyWeight = 1;
        protected UIKeyAdvanced potentialSwitchKey;
        public float CurKeyWeight = 0;
        public bool CheckForSwitch = false;
        /// <summary>
        /// A negative limit becomes int.MaxValue, so no realistic weight exceeds it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (MaxKeyWeight < 0)
            {
                MaxKeyWeight = int.MaxValue;
            }
        }

        public KeyInteraction CheckAdvancedSlotProperties(UIKeyBasic p_keyToAttachBasic, bool p_forceSwitch = false)
        {
            if (!CheckType(p_keyToAttachBasic))
                return KeyInteraction.Reset;

            UIKeyAdvanced advancedKey = p_keyToAttachBasic as UIKeyAdvanced;
            if (advancedKey == null)
            {
                return KeyInteraction.Attach;
            }

            return advancedKey.GetAdvancedSlotInteraction(this, p_forceSwitch);
        }

        /// <summary>
        /// Compares full type names exactly, so a subclass of an allowed type matches only if it is
        /// listed itself.
        /// </summary>
        public bool CheckType(UIKeyBasic p_uiKeyBasic)
        {
            for (int i = 0, aC = AllowedKeys.Count; i < aC; i++)
            {
                if (AllowedKeys[i] == p_uiKeyBasic.GetType().ToString())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// With CurKeyWeight 0.5 and a maximum of 1, a 0.5 key fits and a 0.6 key does not.
        /// </summary>
        public bool CheckWeight(float p_otherKeyWeight)
        {
            return CurKeyWeight + p_otherKeyWeight <= MaxKeyWeight;
        }

        /// <summary>
        /// Weight after a swap: current 1, max 1, occupant 0.4, newcomer 0.3 gives 1 - 0.4 + 0.3 =
        /// 0.9, which fits.
        /// </summary>
        public bool CheckSwitchWeight(float p_invadingKeyWeight, float p_occupyingKeyWeight)
        {
            return CurKeyWeight - p_occupyingKeyWeight + p_invadingKeyWeight <= MaxKeyWeight;
        }

        /// <summary>
        /// Clears any pending switch partner of the last clicked key when the pointer lifts on this
        /// slot.
        /// </summary>
        public override void OnPointerUp(PointerEventData eventData)
        {
            if (potentialSwitchKey != null && potentialSwitchKey.KeyToSwitchWith != null)
            {
                potentialSwitchKey.KeyToSwitchWith = null;
            }

            base.OnPointerUp(eventData);
        }

        /// <summary>
        /// Remembers the key so OnPointerUp can clear its KeyToSwitchWith later.
        /// </summary>
        public override void SolveSelection(UIKeyClick p_uiKeyClick = null)
        {
            potentialSwitchKey = p_uiKeyClick as UIKeyAdvanced;
            base.SolveSelection(p_uiKeyClick);
        }

        public virtual void SolveMultipleSwitch(UIKeyAdvanced p_uiKeyAdv)
        {

        }

        public override void AddKey(UIKeyBasic _uiKey, bool p_refresh = true)
        {
            base.AddKey(_uiKey, p_refresh);
            UIKeyAdvanced advKey = _uiKey as UIKeyAdvanced;
            if (advKey != null)
            {
                CurKeyWeight += advKey.Weight;
            }
        }

        public override void RemoveKey(UIKeyBasic _uiKey, bool p_refresh = true)
        {
            base.RemoveKey(_uiKey, p_refresh);
            UIKeyAdvanced advKey = _uiKey as UIKeyAdvanced;
            if (advKey != null)
            {
                CurKeyWeight -= advKey.Weight;
            }
        }
    }
}
