using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Serialize;

/// <summary>
/// Save record of one ship: whether it is owned, its crew, flag, skin and the level of every
/// upgrade slot. Stored as XML in SecurePlayerPrefs under "&lt;ShipId&gt;_Stats".
/// </summary>
[Serializable]
public class ShipStats
{
    public bool Unlocked { get; set; }
    public int CurrentCrew { get; set; }
    public string FlagId { get; set; }
    public string SkinId { get; set; }
    public List<UpgradeSlotInfo> Upgrades { get; set; }

    public ShipStats()
    {
        FlagId = string.Empty;
        SkinId = string.Empty;
        Upgrades = new List<UpgradeSlotInfo>();
    }

    /// <summary>
    /// The slot's level; a slot missing from an old record is added at level 0.
    /// </summary>
    public UpgradeSlotInfo GetUpgrade(UpgradeSlotType type)
    {
        UpgradeSlotInfo info = Upgrades.Find(x => x.Type == type);
        if (info == null)
        {
            info = new UpgradeSlotInfo(type, 0);
            Upgrades.Add(info);
        }
        return info;
    }

    /// <summary>
    /// A locked record with every upgrade slot at level 0, or at the top level when fullyUpgraded.
    /// </summary>
    public static ShipStats CreateDefaultShipsStats(bool fullyUpgraded)
    {
        ShipStats stats = new ShipStats();
        foreach (UpgradeSlotType type in Enum.GetValues(typeof(UpgradeSlotType)))
        {
            stats.Upgrades.Add(new UpgradeSlotInfo(type, fullyUpgraded ? UpgradeSlotInfo.MaxLevel : 0));
        }
        return stats;
    }

    /// <summary>
    /// Marks the ship as owned in its save record (and raises every slot to the top level when
    /// fullyUpgraded).
    /// </summary>
    public static void UnlockShip(string shipId, bool fullyUpgraded)
    {
        string key = shipId + "_Stats";
        ShipStats stats = SecurePlayerPrefs.GetString(key, string.Empty).XmlDeserializeFromString<ShipStats>();
        if (stats == null)
        {
            stats = CreateDefaultShipsStats(false);
            PlayerShipData data = Singleton<Database>.Instance.GetShipData(shipId);
            if (data != null)
            {
                stats.CurrentCrew = Mathf.RoundToInt(data.Crew);
            }
        }

        stats.Unlocked = true;
        if (fullyUpgraded)
        {
            foreach (UpgradeSlotType type in Enum.GetValues(typeof(UpgradeSlotType)))
            {
                stats.GetUpgrade(type).Level = UpgradeSlotInfo.MaxLevel;
            }
        }

        SecurePlayerPrefs.SetString(key, stats.XmlSerializeToString());
        SecurePlayerPrefs.Save();
    }
}
