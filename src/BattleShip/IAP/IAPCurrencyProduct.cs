/*
 * Grants the inspector-set Amount of IAP currency on purchase, records the purchase and disables
 * ads. When FreeChestIndex is set, it also opens a treasure chest. The chest's rewards are rolled
 * at purchase time and kept in fields, and then the treasure scene is loaded. Its load-finished
 * callback opens the animation menu and plays those stored rewards.
 */
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel.UI;
using WelbeVel.MiniGames.Treasury;
using System.Collections.Generic;
using WelbeVel.Hub;

namespace BattleShip.IAP
{
    public class IAPCurrencyProduct : DefaultProduct
    {
        [Header("Money")]
        public int Amount;
        public TreasuryItemsData TreasuryItemsData;
        /// <summary>
        /// Chest info and rewards are kept here between the purchase and the load-finished
        /// callback.
        /// </summary>
        private TreasuryItemsData.TreasureInfo curInfo;
        private List<TreasureItem> curRewards;

        [Header("SpecialOffer")]
        public string DiscountUIText = string.Empty;
        /// <summary>
        /// -1 means no chest; any value of 0 or more is passed to GetNewFixed as the chest index.
        /// </summary>
        public int FreeChestIndex = -1;

        protected override void ProductPurchase()
        {
            Account.Instance.IAPCurrency += Amount;

            Debug.Log("Adding IAP Currency: "+Amount);

            // Purchases made in the StartMenu scene are not added to the "PurchasedIAPCurrency"
            // tally.
            if (LoadInScenes.Instance.GetCurrentScene() != "StartMenu")
            {
                SecurePlayerPrefs.SetInt("PurchasedIAPCurrency", SecurePlayerPrefs.GetInt("PurchasedIAPCurrency", 0) + Amount);
            }
            EventManager.SaveIAPPurchase();
            Account.Instance.CanShowAd = false;

            // If chest in shop is purchased, open chest after purchase.
            if(FreeChestIndex > -1)
            {
                curInfo = TreasuryItemsData.GetNewFixed(FreeChestIndex, false);
                curRewards = TreasuryItemsData.OpenTreasure(curInfo);

                // Without a scene loader the rewards are still rolled, but no animation is shown.
                if (TreasureSceneLoaderUI.Instance != null)
                {
                    TreasureSceneLoaderUI.Instance.LoadingFinish.AddListener(OnTreasureSceneLoadingFinish);
                    TreasureSceneLoaderUI.Instance.LoadScene();
                }
            }
        }

        protected void OnTreasureSceneLoadingFinish()
        {
            MenuManager.Instance.OpenMenu("OpenTreasureAnimation", false, true);
            // The listener removes itself, so a later scene load does not replay this chest.
            TreasureSceneLoaderUI.Instance.LoadingFinish.RemoveListener(OnTreasureSceneLoadingFinish);
            OpenTreasureAnimation.PlayTreasureAnim(curInfo, curRewards, TreasuryItemsData, null);
        }
    }
}
