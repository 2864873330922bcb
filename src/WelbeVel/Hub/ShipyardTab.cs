/*
 * Maps upgrade slot types to price factors for the shipyard menu; slots without an entry get a
 * default one.
 */
namespace WelbeVel.Hub
{
    using System;
    using UnityEngine;

    [Serializable]
    public class ShipyardStats
    {
        public UpgradeSlotType Type;
        public float Price = 1;
    }

    [Serializable]
    public class ShipyardTab : MenuTab
    {
        public ShipyardStats[] Upgrades = new ShipyardStats[0];

        /// <summary>
        /// Returns the stored entry itself when found. Otherwise it returns a new entry for the
        /// type with Price 1, which is not added to Upgrades.
        /// </summary>
        public ShipyardStats GetUpgrade(UpgradeSlotType Type)
        {
            var upgrade = Array.Find(Upgrades, a => a.Type == Type);
            if (upgrade == null)
            {
                upgrade = new ShipyardStats { Type = Type };
            }
            return upgrade;
        }
    }
}
