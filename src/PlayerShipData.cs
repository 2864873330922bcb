using System;
using UnityEngine;
using WelbeVel.Garage;
using WelbeVel.Serialize;

/// <summary>
/// A ship the player can own: base stats, the range of each upgradable stat, price, shop rules
/// and shipyard presentation. The ship's save record lives in SecurePlayerPrefs under
/// "&lt;ID&gt;_Stats".
/// </summary>
[CreateAssetMenu(fileName = "PlayerShipData", menuName = "Warships/PlayerShipData", order = 1)]
public class PlayerShipData : ShipDataObject
{
    public enum SpecialAbility
    {
        None,
        AircraftCarrier,
        Golden,
        Ramming
    }

    /// <summary>
    /// The Database ship id, also the key of the save record.
    /// </summary>
    public string ID;

    public SpecialAbility Ability;
    public ShipClass ShipClass;
    public UnlockType UnlockType;
    public string IAPId;
    /// <summary>
    /// The treasure that must be collected before a TreasureRequired ship can be bought.
    /// </summary>
    public TreasureID TreasureID = TreasureID.None;

    [Header("Stats")]
    public float Health;
    public float Damage;
    public float Speed;
    public float Crew;
    /// <summary>
    /// 0..1 factor over GlobalStats.ShipInventorySpace.
    /// </summary>
    public float InventorySpace;
    public ShipUpgrade[] Upgrades = new ShipUpgrade[0];

    [Header("Shop")]
    public float PurchaseCost;
    public float UpgradeCost;
    public int LevelRequired;
    public int RewardMultiplier = 1;

    [Header("Shipyard")]
    public Vector3 ShipYardSpawnOffset;
    public CameraSetting ShopCameraSettings = new CameraSetting();

    /// <summary>
    /// The stat range of a slot, or null when the ship has none for it.
    /// </summary>
    public ShipUpgrade GetShipStats(UpgradeSlotType type)
    {
        return Array.Find(Upgrades, x => x.Type == type);
    }

    /// <summary>
    /// The ship's save record, or a new record (unlocked only for ships that start unlocked).
    /// </summary>
    public ShipStats GetShipStats()
    {
        ShipStats stats = SecurePlayerPrefs.GetString(ID + "_Stats", string.Empty).XmlDeserializeFromString<ShipStats>();
        if (stats == null)
        {
            stats = ShipStats.CreateDefaultShipsStats(false);
            stats.Unlocked = UnlockType == UnlockType.Unlocked;
            stats.CurrentCrew = Mathf.RoundToInt(Crew);
        }
        return stats;
    }
}
