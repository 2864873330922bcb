/*
 * Adds weight-limited key switching to selectable slots. CheckSlotProperties screens an entering
 * key (same drag menu, base checks, switching allowed on both sides), then picks the key it would
 * swap with: KnownKey checks a given occupying key, and UnknownKey searches this slot's attached
 * keys for one. Both paths set the entering key's KeyToSwitchWith when they find a partner and
 * pass the pair to CheckItemSlotProperties before returning Switch or Reset. A slot's weight comes
 * from WeightType: either the stored curWeight or the number of attached keys.
 */
#region Using Declarations
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
#endregion


namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Adds behaviour for slots that allows switching of key's.
    /// </summary>
    public abstract class SlotSwitch<T> : SlotSelect<T>
    {
        #region Variables

        /// <summary>
        /// Adjusted by SetCurrentWeight and read by GetCurrentweight when WeightType is
        /// UseDefinedWeight.
        /// </summary>
        [HideInInspector]
        public float curWeight;

        public WeightType WeightType;

        #endregion

        #region Methods

        public override float GetMaxweight()
        {
            return maxWeight;
        }

        public override float GetCurrentweight()
        {
            switch (WeightType)
            {
                case WeightType.UseDefinedWeight:
                    return curWeight;

                case WeightType.UseKeyCount:
                    // Each attached key counts as 1, whatever its own weight.
                    return AttachedKeys.Count;

                default:
                    return 0;
            }
        }

        public override void SetCurrentWeight(float p_addedWeight)
        {
            // Adds rather than assigns; pass a negative value to lower the weight.
            curWeight += p_addedWeight;
        }


        public override KeyInteraction CheckSlotProperties(KeyDrag<T> p_enteringKey, KeyDrag<T> p_occupyingKey = null)
        {
            // Another DragMenu, Unplayable scroll etc.
            if (p_enteringKey.DragMenuID != DragMenuID)
                return KeyInteraction.Reset;

            // A Reset from the base checks ends the evaluation at once.
            KeyInteraction preventMessyRecall = base.CheckSlotProperties(p_enteringKey, p_occupyingKey);

            if (preventMessyRecall == KeyInteraction.Reset)
            {
                return preventMessyRecall;
            }


            // Do all interactions fit with type switch. No switch, no proper switch.
            if (!AllowSwitch || !p_enteringKey.AllowSwitch)
            {
                return KeyInteraction.Reset;
            }

            // KnownKey or UnknownKey may set KeyToSwitchWith on the entering key, and the checks
            // below can still turn their result into Reset.
            if (p_occupyingKey == null)
            {
                preventMessyRecall = UnknownKey(p_enteringKey, out p_occupyingKey);
            }
            else
            {
                preventMessyRecall = KnownKey(p_enteringKey, p_occupyingKey);
            }


            // If the key is in a scroll and player isn't allowed to change scroll slots. Don't interact.
            if (SlotScroll != null && SlotScroll == p_enteringKey.CurSlot.SlotScroll
                                   && !SlotScroll.PlayerCanSwitchScrollKeys)
            {
                return KeyInteraction.Reset;
            }


            // Found a key to switch with.
            if (p_occupyingKey != null)
            {
                //prevent interaction if key can't switch.
                if (!p_occupyingKey.AllowSwitch)
                    return KeyInteraction.Reset;
            }


            return preventMessyRecall;
        }


        public virtual KeyInteraction KnownKey(KeyDrag<T> p_enteringKey, KeyDrag<T> p_occupyingKey)
        {
            Debug.Log("Key is known");

            var enteringKeyWeight = p_enteringKey.Getweight();
            var curSlotOfEnteringKey = p_enteringKey.CurSlot;

            // Both slots must stay within their max after the swap. For example, this slot at 5 of
            // 6 with occupying weight 2 and entering weight 3 gives 6, which is allowed; the
            // entering key's slot at 4 of 4 gives 4 - 3 + 2 = 3, also allowed.
            bool canHandleNewWeight =
                GetCurrentweight() - p_occupyingKey.Getweight() + p_enteringKey.Getweight() <= maxWeight
                && curSlotOfEnteringKey.GetCurrentweight() - p_enteringKey.Getweight() +
                p_occupyingKey.Getweight() <=
                curSlotOfEnteringKey.GetMaxweight();

            if (canHandleNewWeight)
            {
                p_enteringKey.KeyToSwitchWith = p_occupyingKey;
                // Switch is returned only when the item check gives Nothing or Switch. Any other
                // result, or a weight overflow, gives Reset.
                var slotInteractions = CheckItemSlotProperties(p_enteringKey, p_occupyingKey);

                //No interaction nessecarry if already switch already is occuring.
                if (slotInteractions == KeyInteraction.Nothing || slotInteractions == KeyInteraction.Switch)
                    return KeyInteraction.Switch;
            }


            return KeyInteraction.Reset;
        }

        public virtual KeyInteraction UnknownKey(KeyDrag<T> p_enteringKey, out KeyDrag<T> p_occupyingKey)
        {
            Debug.Log("Key is unknown");

            var enteringKeyWeight = p_enteringKey.Getweight();
            // Searches only when this slot holds at least the entering key's weight.
            if (GetCurrentweight() >= p_enteringKey.Getweight())
            {
                var keysToCheckWithList = new List<KeyDrag<T>>();

                var maxSwapWeight = 0f;
                var curSlotKeyCount = AttachedKeys.Count;
                for (int i = 0; i < curSlotKeyCount; i++)
                {
                    KeyDrag<T> key = AttachedKeys[i];
                    var keyWeight = key.Getweight();
                    // Weightless keys are never swap partners.
                    if (keyWeight <= 0)
                        continue;

                    // The first key at least as heavy as the entering key that also fits the
                    // entering key's slot decides the result; later keys are not tried even if the
                    // item check rejects it. For example, with entering weight 2 and attached
                    // weights 0, 1 and 3: 0 is skipped, 1 is only logged, and 3 is taken if its
                    // new slot, at 2 of 3, ends at 2 - 2 + 3 = 3.
                    if (keyWeight >=
                        enteringKeyWeight)
                    {
                        // The entering key's slot must also fit the heavier key after the swap.
                        if (p_enteringKey.CurSlot.GetCurrentweight() - enteringKeyWeight + keyWeight >
                            p_enteringKey.CurSlot.GetMaxweight())
                            continue;

                        p_occupyingKey = key;
                        p_enteringKey.KeyToSwitchWith = p_occupyingKey;
                        var slotInteractions = CheckItemSlotProperties(p_enteringKey, p_occupyingKey);

                        //No interaction nessecarry if already switch already is occuring.
                        if (slotInteractions == KeyInteraction.Nothing || slotInteractions == KeyInteraction.Switch)
                            return KeyInteraction.Switch;

                        return KeyInteraction.Reset;
                    }
                    else
                    {
                        Debug.Log("Multiple key switch is not supported inheritely.");
                    }
                }
            }

            // No partner found: the out parameter is cleared and the switch is refused.
            p_occupyingKey = null;
            return KeyInteraction.Reset;
        }

        #endregion
    }
}
