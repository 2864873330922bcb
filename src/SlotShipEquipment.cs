using UnityEngine;

using WelbeVel.UI;

// This is just a placeholder class that can be used for casting.
public class SlotShipEquipment : UISlotAdvanced
{
}
