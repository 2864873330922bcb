using System.Collections.Generic;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Reads the shared selection lists of KeySelect and SlotSelect by DragMenuID. The lists
    /// returned are the live shared ones; null means the id has no list yet.
    /// </summary>
    public static class SlotAndKeySelectionHelper
    {
        public static List<KeyDrag<T>> GetSelectedKeys<T>(string p_dragMenuID)
        {
            List<KeyDrag<T>> keys;
            if (p_dragMenuID != null && KeySelect<T>.S_dicCurSelectedKeys.TryGetValue(p_dragMenuID, out keys))
            {
                return keys;
            }
            return null;
        }

        public static List<SlotDrag<T>> GetSelectedSlots<T>(string p_dragMenuID)
        {
            List<SlotDrag<T>> slots;
            if (p_dragMenuID != null && SlotSelect<T>.S_dicCurSelectedSlots.TryGetValue(p_dragMenuID, out slots))
            {
                return slots;
            }
            return null;
        }
    }
}
