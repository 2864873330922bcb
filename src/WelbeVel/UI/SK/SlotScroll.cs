using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// A scroll list of slots, one per item of _scrollItemList. It creates a slot from
    /// SlotTemplate for each item on Start, and each slot spawns its key through
    /// SlotDrag.InitSliderSlot. An item removed from the list leaves a null entry, so the other
    /// slots keep their indices.
    /// </summary>
    public class SlotScroll<T> : MonoBehaviour
    {
        [RegistrationID]
        public string DragMenuID;
        public bool PlayerCanRelocateScrollKeys;
        public bool PlayerCanSwitchScrollKeys;
        public SlotDrag<T> SlotTemplate;
        public KeyDrag<T> KeyTemplate;
        /// <summary>
        /// The scroll content the slots are put under.
        /// </summary>
        public Transform Content;
        /// <summary>
        /// Where the keys live; the content when left empty.
        /// </summary>
        public Transform KeyParent;
        public float SlotSize = 100f;
        public float KeySize = 80f;
        public List<T> _scrollItemList = new List<T>();

        protected List<SlotDrag<T>> _slots = new List<SlotDrag<T>>();

        /// <summary>
        /// The keys the slots have hidden because their item was removed.
        /// </summary>
        public List<KeyDrag<T>> InactiveKeys
        {
            get
            {
                List<KeyDrag<T>> keys = new List<KeyDrag<T>>();
                for (int i = 0; i < _slots.Count; i++)
                {
                    if (_slots[i] != null && _slots[i].DisabledKey != null)
                    {
                        keys.Add(_slots[i].DisabledKey);
                    }
                }
                return keys;
            }
        }

        protected virtual void Start()
        {
            CreateSlots();
        }

        protected void CreateSlots()
        {
            if (SlotTemplate == null)
            {
                Debug.LogError("SlotScroll needs a slot template.");
                return;
            }
            Transform content = Content != null ? Content : transform;
            Transform keyParent = KeyParent != null ? KeyParent : content;
            for (int i = 0; i < _scrollItemList.Count; i++)
            {
                SlotDrag<T> slot = Instantiate(SlotTemplate);
                slot.SetSlotParent(content, false);
                if (!string.IsNullOrEmpty(DragMenuID))
                {
                    slot.SetupDragSlot(DragMenuID);
                }
                slot.SetItemIndex(i);
                slot.InitSliderSlot(this, i, _scrollItemList, KeyTemplate, keyParent, SlotSize, KeySize);
                _slots.Add(slot);
            }
        }

        public void SetItem(int p_index, T p_item)
        {
            if (p_index < 0 || p_index >= _scrollItemList.Count)
                return;

            _scrollItemList[p_index] = p_item;
        }

        public void RemoveItem(int p_index)
        {
            if (p_index < 0 || p_index >= _scrollItemList.Count)
                return;

            _scrollItemList[p_index] = default(T);
        }
    }
}
