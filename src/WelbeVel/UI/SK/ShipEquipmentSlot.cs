using UnityEngine;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Fixes the generic switch slot to ShipEquipment, so ShipKeys have slots to sit in; a key
    /// already in the slot is switched with the entering one.
    /// </summary>
    public class ShipEquipmentSlot : SlotSwitch<ShipEquipment>
    {
        public override KeyInteraction CheckItemSlotProperties(KeyDrag<ShipEquipment> p_enteringKey, KeyDrag<ShipEquipment> p_occupyingKey = null)
        {
            return p_occupyingKey != null ? KeyInteraction.Switch : base.CheckItemSlotProperties(p_enteringKey, p_occupyingKey);
        }
    }
}
