/*
 * Swaps two keys between their slot positions, so that each takes the other's slot, index and
 * item, and then reorders both slots' key siblings. Also exposes a Weight in the 0–100 range
 * through Getweight.
 */
using UnityEngine;

namespace WelbeVel.UI.SK
{
    public abstract class KeySwitch<T> : KeySelect<T>
    {
        protected SlotDrag<T> _slotToAttachTo;
        protected KeyDrag<T> _keyToSwitchWith;
        [Range(0f, 100f)]
        public float Weight = 1;
        public override float Getweight()
        {
            return Weight;
        }

        public override void SolveSwitchingWithKey(KeyDrag<T> p_keyToSwitchWith)
        {
            SwitchWithKey(p_keyToSwitchWith);
        }

        public override void SwitchWithKey(KeyDrag<T> p_keyToSwitchWith)
        {
            // Indices, slots and items are all captured before either key moves, because the first
            // SingleSwitchWithKey call reassigns the other key's CurSlot.
            int indexKeyToSwitch = p_keyToSwitchWith.CurIndex;
            int indexOwn = CurIndex;

            SlotDrag<T> curSlotForKeyToSwitch = p_keyToSwitchWith.CurSlot;
            SlotDrag<T> curSlotOwn = CurSlot;

            // When both keys share a slot, SingleSwitchWithKey skips RefreshKeys.
            bool _sameSlot = (curSlotForKeyToSwitch == curSlotOwn);

            T _oldItem = item;
            T _newItem = p_keyToSwitchWith.item;

            p_keyToSwitchWith.SingleSwitchWithKey(curSlotOwn, indexOwn, _sameSlot, _newItem);
            SingleSwitchWithKey(curSlotForKeyToSwitch, indexKeyToSwitch, _sameSlot, _oldItem);

            curSlotForKeyToSwitch.RefreshKeySiblingsAsLast();
            curSlotOwn.RefreshKeySiblingsAsLast();
        }

        public virtual void overrideSwitch(SlotDrag<T> p_slotToAttachTo, KeyDrag<T> p_keyToSwitchWith = null) { }

        public override void SingleSwitchWithKey(SlotDrag<T> p_slotToAttachTo, int p_index, bool p_sameSlot, T p_item)
        {
            // Writes the item into the slot's scroll entry if the slot has a SlotScroll, then
            // registers this key at p_index and animates it there over MoveTime.
            CurSlot = p_slotToAttachTo;
            if (CurSlot.SlotScroll != null)
            {
                CurSlot.SlotScroll.SetItem(CurSlot.ItemIndex, p_item);
            }

            CurSlot.SetKey(this, p_index);

            if (!p_sameSlot)
            {
                CurSlot.RefreshKeys(MoveTime, this);
            }
            MoveToSwitch(CurSlot, MoveTime, p_index);
        }
    }
}
