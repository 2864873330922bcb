using UnityEngine;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Fixes the generic switch slot to ShipEquipment, so ShipKeys have slots to sit in; it adds
    /// no members.
    /// </summary>
    public class ShipEquipmentSlot : SlotSwitch<ShipEquipment>
    {
    }
}
