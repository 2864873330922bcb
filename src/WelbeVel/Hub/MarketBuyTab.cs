/*
 * Holds market settings per item type plus one overall multiplier, combined into a fresh
 * MarketItem on each lookup.
 */
namespace WelbeVel.Hub
{
    using System;
    using UnityEngine;

    public class MarketBuyTab : MenuTab
    {
        #region Variables

        public MarketItem[] ItemMultipliere;
        public float OverallMultiplier = 1;

        #endregion Variables

        /// <summary>
        /// The result is always a new object, so callers can change it freely. An entry with
        /// Multiplier 1.5 and an OverallMultiplier of 2 gives 3. With no entry, the result gets
        /// OverallMultiplier alone, LockedLvl 0 and MaxStackSize 1.
        /// </summary>
        public MarketItem GetMarketItem(ItemType itemType)
        {
            var MarketItemSettings = Array.Find(ItemMultipliere, a => a.ItemType == itemType);
            var MarketItem = new MarketItem();

            MarketItem.ItemType = itemType;

            if (MarketItemSettings != null)
            {
                MarketItem.LockedLvl = MarketItemSettings.LockedLvl;
                MarketItem.Multiplier = MarketItemSettings.Multiplier * OverallMultiplier;
                MarketItem.MaxStackSize = MarketItemSettings.MaxStackSize;
            }
            else
            {
                MarketItem.Multiplier = OverallMultiplier;
            }

            return MarketItem;
        }

        [Serializable]
        public class MarketItem
        {
            #region Variables

            public ItemType ItemType;

            public int LockedLvl;
            public float Multiplier = 1;

            [Range(0, 1)]
            public float MaxStackSize = 1;

            #endregion Variables
        }
    }
}
