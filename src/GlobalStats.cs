using System;
using UnityEngine;

/// <summary>
/// The game's tuning numbers: price factors, upgrade strengths, crew bonuses, cargo and warehouse
/// ranges, the market data of every good and the scale of every ship stat.
/// </summary>
[CreateAssetMenu(fileName = "GlobalStats", menuName = "Warships/GlobalStats", order = 1)]
public class GlobalStats : ScriptableObject
{
    [Header("Prices")]
    public float CombinedPurchaseCost;
    public float CommanderPrice;
    public float AmmoMaxPrice;
    public float FlagsMaxPrice;
    public float GunsMaxUpgradePrice;
    public MinMax CrewPrice = new MinMax();

    [Header("Upgrades")]
    public float SailsUpgradeStrength;
    public float GunsUpgradeStrength;
    public float CrewReloadBonus;
    public float CrewSpeedBonus;
    /// <summary>
    /// Maps an upgrade level 0..1 onto the blend between a stat's Min and Max.
    /// </summary>
    public AnimationCurve UpgradeCurve;
    /// <summary>
    /// Price factor of an upgrade from each level to the next.
    /// </summary>
    public float[] UpgradeLevelValues = new float[0];
    public ShipStatistics[] ShipStatistics = new ShipStatistics[0];

    [Header("Inventory")]
    public MinMax ShipInventorySpace = new MinMax();
    public MinMax WarehouseMaxStackSize = new MinMax();
    public ItemStats[] ItemStats = new ItemStats[0];

    public ShipStatistics GetShipStats(UpgradeSlotType type)
    {
        return Array.Find(ShipStatistics, x => x.Type == type);
    }

    /// <summary>
    /// Price factor of upgrading from the given level (the last value holds for higher levels).
    /// </summary>
    public float GetGlobalUpgradeValues(int level)
    {
        if (UpgradeLevelValues == null || UpgradeLevelValues.Length == 0)
        {
            return 1f;
        }
        return UpgradeLevelValues[Mathf.Clamp(level, 0, UpgradeLevelValues.Length - 1)];
    }

    /// <summary>
    /// Gold paid for one unit of a good (0 for unknown goods).
    /// </summary>
    public float GetItemGoldStats(ItemType type)
    {
        ItemStats stats = Array.Find(ItemStats, x => x.ItemType == type);
        return stats != null ? stats.BasePrice : 0f;
    }
}
