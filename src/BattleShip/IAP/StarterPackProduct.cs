/*
 * Bundles ships, hard currency and ammo into one product. Buying it runs the purchase logic of
 * each listed ship product, then adds the currency and ammo, updates the purchase tallies outside
 * the StartMenu scene and disables ads.
 */
using UnityEngine;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.UI;
using WelbeVel;
using WelbeVel.IAP.UI;

namespace BattleShip.IAP
{
    public class StarterPackProduct : DefaultProduct
    {
        [Header("StarterPack")]
        public int HardCurrency;
        public AmmoType[] Ammo;
        public Sprite SelectedSprite;

        [System.Serializable]
        public class AmmoType
        {
            public ProjectileType Type;
            public int Amount;
        }

        [IAPProductsName]
        public string[] Ships;

        [Header("SpecialOffer")]
        public string DiscountUIText = string.Empty;

        protected override void ProductPurchase()
        {
            foreach (string shipProduct in Ships)
            {
                IAPProduct prod = IAPManager.Instance.GetProduct(shipProduct);
                prod.OnProductPurchase();
            }
            
            Account.Instance.HardCurrencyProperty.AddCurrency(HardCurrency);

            foreach (AmmoType ammo in Ammo)
            {
                Account.Instance.AddAddAmmo(ammo.Type, ammo.Amount);
                
                if(LoadInScenes.Instance.GetCurrentScene() != "StartMenu")
                {
                    // Ammo is tallied per projectile type under a key built from the type name, so
                    // each type keeps its own count.
                    SecurePlayerPrefs.SetInt("PurchedIAPAmmo" + ammo.Type.ToString(),
                        SecurePlayerPrefs.GetInt("PurchedIAPAmmo" + ammo.Type.ToString(), 0) + ammo.Amount);
                }
            }
            // The currency tally is updated once after the ammo loop, with the whole HardCurrency
            // amount.
            if (LoadInScenes.Instance.GetCurrentScene() != "StartMenu")
            {
                SecurePlayerPrefs.SetInt("PurchasedCurrency", SecurePlayerPrefs.GetInt("PurchasedCurrency", 0) + HardCurrency);
            }
            Account.Instance.CanShowAd = false;
        }
    }
}
