/*
 * Buying the package adds gems, unlocks a ship and refreshes its shop entry. It then rolls every
 * chest listed in ChestIndexes up front and loads the treasure scene. The chests are shown one
 * after another: each animation's completion callback reruns the load-finished handler, which
 * advances to the next stored chest until the last one plays with no callback.
 */
using UnityEngine;
using WelbeVel.Garage;
using System.Collections.Generic;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.UI;

namespace WelbeVel.IAP.Products
{
    public class SpecialPackageProduct : DefaultProduct
    {
        [Header("TreasureChest")]
        public TreasuryItemsData TreasuryItemsData;
        public string ShipName;
        public int GemAmount;
        public int[] ChestIndexes;

        public class TreasureContent
        {
            public TreasuryItemsData.TreasureInfo curInfo;
            public List<TreasureItem> curRewards;
        }

        /// <summary>
        /// Holds the rolled chests in ChestIndexes order; chestIndex points at the one being shown
        /// and restarts at -1 for each purchase.
        /// </summary>
        private List<TreasureContent> treasureContent;
        private TreasureContent curContent;
        private int chestIndex = -1;

        protected override void ProductPurchase()
        {
            Account.Instance.IAPCurrency += GemAmount;

            ShipStats.UnlockShip(ShipName, false);

            GarageMenu menu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
            if (menu != null)
            {
                int index = menu.Items.FindIndex(x => x.ShipID == ShipName);
                if (index != -1)
                {
                    menu.Items[index].Load();
                    menu.Items[index].ShouldSkipInMenu = false;
                    menu.ItemPurchased(index);
                    menu.Items[index].ShipStatsChanged();
                }
            }

            chestIndex = -1;
            treasureContent = new List<TreasureContent>();

            int len = ChestIndexes.Length;

            for (int i = 0; i < len; i++)
            {
                TreasureContent newContent = new TreasureContent();
                newContent.curInfo = TreasuryItemsData.GetNewFixed(ChestIndexes[i], false);
                newContent.curRewards = TreasuryItemsData.OpenTreasure(newContent.curInfo);
                treasureContent.Add(newContent);
            }

            if (TreasureSceneLoaderUI.Instance != null)
            {
                TreasureSceneLoaderUI.Instance.LoadingFinish.AddListener(OnTreasureSceneLoadingFinish);
                TreasureSceneLoaderUI.Instance.LoadScene();
            }

            Account.Instance.CanShowAd = false;
        }

        protected void OnTreasureSceneLoadingFinish()
        {
            NextChest();

            // Only the first chest opens the animation menu; later chests play in the menu already
            // opened.
            if (chestIndex == 0)
            {
                MenuManager.Instance.OpenMenu("OpenTreasureAnimation", false, true);
            }

            // Removing the listener after the first call keeps repeated scene loads from
            // restarting the sequence; later calls come from OnComplete.
            TreasureSceneLoaderUI.Instance.LoadingFinish.RemoveListener(OnTreasureSceneLoadingFinish);

            // Example with three chests: indexes 0 and 1 pass OnComplete, while index 2 satisfies
            // 2 + 1 == 3 and passes null, ending the chain.
            if (chestIndex + 1 == ChestIndexes.Length)
            {
                OpenTreasureAnimation.PlayTreasureAnim(curContent.curInfo, curContent.curRewards, TreasuryItemsData, null);
            }
            else
            {
                OpenTreasureAnimation.PlayTreasureAnim(curContent.curInfo, curContent.curRewards, TreasuryItemsData, OnComplete);
            }
        }

        private void NextChest()
        {
            chestIndex++;
            curContent = treasureContent[chestIndex];
        }

        private void OnComplete()
        {
            // Stops the chain from stepping past the last stored chest.
            if (chestIndex + 1 < ChestIndexes.Length)
            {
                OnTreasureSceneLoadingFinish();
            }
        }
    }
}
