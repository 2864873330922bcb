/*
 * Generic contract for resolving selection among draggable keys and slots of type T. It has select
 * and deselect methods for one or many KeyDrag and SlotDrag items, single key and slot
 * interactions, and plain Select and Deselect.
 */
using System.Collections.Generic;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Interface for keys' selection
    /// </summary>
    public interface ISelect<T>
    {
        void SolveSelectInteraction();
        /// <summary>
        /// Because a parameterless overload also exists, a call with no argument binds to that
        /// overload, so this one runs only when a UIButton or null is passed explicitly.
        /// </summary>
        void SolveSelectInteraction(UIButton p_button = null);
        void SolveDeselectInteraction(List<KeyDrag<T>> p_keys, List<SlotDrag<T>> p_slots);

        void SolveSlotSelectInteraction(SlotDrag<T> p_slot);
        void SolveSlotSelectInteraction(List<SlotDrag<T>> p_slots);
        void SolveSlotDeselectInteraction(List<SlotDrag<T>> p_slots);

        void SolveKeySelectInteraction(KeyDrag<T> p_key);
        void SolveKeySelectInteraction(List<KeyDrag<T>> p_keys);
        void SolveKeyDeselectInteraction(List<KeyDrag<T>> p_keys);
        void SolveKeyInteraction(KeyDrag<T> p_key);
        void SolveSlotInteraction(SlotDrag<T> p_slot);

        void Select();
        void Deselect();
    }
}
