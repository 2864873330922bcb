using System.Collections.Generic;
using WelbeVel;

/// <summary>
/// Applies the equipment the player has fitted (Account.CurrentEquipment) to a ship stat.
/// </summary>
public static class ShipEquipmentManager
{
    /// <summary>
    /// { base stat, bonus of the fitted equipment, base + bonus } for one stat. Hull takes the
    /// equipment's Defense, Damage its Damage, Speed its Speed, Crew its Crew; Cargo has no
    /// equipment bonus.
    /// </summary>
    public static float[] GetEquipmentStats(UpgradeSlotType type, float baseStat)
    {
        float bonus = 0f;
        List<EquipmentData> equipment = Singleton<Account>.Instance.CurrentEquipment;
        for (int i = 0; i < equipment.Count; i++)
        {
            ShipEquipment item = equipment[i].Equipment;
            if (item == null)
            {
                continue;
            }

            switch (type)
            {
                case UpgradeSlotType.Hull:
                    bonus += item.Defense;
                    break;
                case UpgradeSlotType.Damage:
                    bonus += item.Damage;
                    break;
                case UpgradeSlotType.Speed:
                    bonus += item.Speed;
                    break;
                case UpgradeSlotType.Crew:
                    bonus += item.Crew;
                    break;
            }
        }

        return new float[] { baseStat, bonus, baseStat + bonus };
    }
}
