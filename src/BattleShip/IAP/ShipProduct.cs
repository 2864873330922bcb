/*
 * Unlocks a named ship on purchase, optionally fully upgraded, and refreshes that ship's entry in
 * the "Shop" garage menu. It then grants any extra gold, gems and ammo and disables ads. It also
 * serves as a special offer whose discount comes from DiscountAmount.
 */
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel.Garage;
using WelbeVel.IAP.UI;
using WelbeVel.IAP.SpecialOffers;
using System;

namespace BattleShip.IAP
{
    public class ShipProduct : DefaultProduct, ISpecialOffer
    {
        [Header("Ship")]
        public string ShipName;

        public int DiscountAmount;

        /// <summary>
        /// Exposes the integer DiscountAmount to the special-offer interface as a float, e.g. 50
        /// becomes 50f.
        /// </summary>
        public float Discount
        {
            get { return DiscountAmount; }
        }

        public bool FullyUpgraded;
        public int AdditionalGold;
        public int AdditionalGems;

        public int IAPCurrencyAmount;
        public bool UseIAPCurrency;

        [Serializable]
        public class AmmoType
        {
            public ProjectileType Type;
            public int Amount;
        }

        public AmmoType[] AdditionalAmmo;

        [Header("SpecialOffer")]
        public string DiscountUIText = "50%";

        protected override void ProductPurchase()
        {
            ShipStats.UnlockShip(ShipName, FullyUpgraded);

            GarageMenu menu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
            if (menu != null)
            {
                // Index -1 means the shop menu has no entry for this ship, so nothing in the menu
                // is refreshed.
                int index = menu.Items.FindIndex(x => x.ShipID == ShipName);
                if (index != -1)
                {
                    // The entry is reloaded and unhidden before it is marked purchased;
                    // ShipStatsChanged then lets listeners on the entry refresh.
                    menu.Items[index].Load();
                    menu.Items[index].ShouldSkipInMenu = false;
                    menu.ItemPurchased(index);
                    menu.Items[index].ShipStatsChanged();
                }
            }

            // Gold and gems are granted only for positive amounts. Each is also added to its
            // purchase tally unless the StartMenu scene is active.
            if (AdditionalGold > 0)
            {
                Account.Instance.HardCurrencyProperty.AddCurrency(AdditionalGold);
                if (LoadInScenes.Instance.GetCurrentScene() != "StartMenu")
                    SecurePlayerPrefs.SetInt("PurchasedCurrency", SecurePlayerPrefs.GetInt("PurchasedCurrency", 0) + AdditionalGold);
            }

            if(AdditionalGems > 0)
            {
                Account.Instance.IapCurrencyProperty.AddCurrency(AdditionalGems);
                if (LoadInScenes.Instance.GetCurrentScene() != "StartMenu")
                    SecurePlayerPrefs.SetInt("PurchasedIAPCurrency", SecurePlayerPrefs.GetInt("PurchasedIAPCurrency", 0) + AdditionalGems);
            }

            EventManager.SaveIAPPurchase();

            foreach (AmmoType ammo in AdditionalAmmo)
            {
                Account.Instance.AddAddAmmo(ammo.Type, ammo.Amount);
            }

            Account.Instance.CanShowAd = false;
        }
    }
}
