/*
 * Closes the generic slot scroll over ShipEquipment, adding no members.
 */
using UnityEngine;

namespace WelbeVel.UI.SK
{
    public class ShipEquipmentScroll : SlotScroll<ShipEquipment>
    {
    }
}
