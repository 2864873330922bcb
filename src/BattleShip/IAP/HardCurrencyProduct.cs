/*
 * Grants the inspector-set Amount of hard currency when the product is bought, records the
 * purchase and turns off ads for the account.
 */
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel;

namespace BattleShip.IAP
{
    public class HardCurrencyProduct : DefaultProduct
    {
        [Header("Money")]
        public int Amount;

        [Header("SpecialOffer")]
        public string DiscountUIText = string.Empty;

        protected override void ProductPurchase()
        {
            Account.Instance.HardCurrencyProperty.AddCurrency(Amount);

            // The running "PurchasedCurrency" tally only grows for purchases made outside the
            // StartMenu scene.
            if (LoadInScenes.Instance.GetCurrentScene() != "StartMenu")
            {
                SecurePlayerPrefs.SetInt("PurchasedCurrency", SecurePlayerPrefs.GetInt("PurchasedCurrency", 0) + Amount);
            }
            EventManager.SaveIAPPurchase();
            Account.Instance.CanShowAd = false;
        }
    }
}
