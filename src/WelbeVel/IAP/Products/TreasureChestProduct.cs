/*
 * Buying a chest product gets a chest through GetNewFixed with ChestIndex, rolls its rewards
 * immediately, then loads the treasure scene. When loading finishes, the animation menu opens and
 * plays the stored rewards.
 */
using UnityEngine;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.UI;
using System.Collections.Generic;

namespace WelbeVel.IAP.Products
{
    public class TreasureChestProduct : DefaultProduct
    {
        [Header("TreasureChest")]
        public TreasuryItemsData TreasuryItemsData;
        public string ChestName;
        public int ChestIndex;
        private TreasuryItemsData.TreasureInfo curInfo;
        private List<TreasureItem> curRewards;

        protected override void ProductPurchase()
        {
            // Rewards are rolled before the scene loads, so they exist even if no loader is
            // present.
            curInfo = TreasuryItemsData.GetNewFixed(ChestIndex, false);
            curRewards = TreasuryItemsData.OpenTreasure(curInfo);

            // The scene loader may be missing in some scenes.
            if (TreasureSceneLoaderUI.Instance != null)
            {
                TreasureSceneLoaderUI.Instance.LoadingFinish.AddListener(OnTreasureSceneLoadingFinish);
                TreasureSceneLoaderUI.Instance.LoadScene();
            }
        }

        protected void OnTreasureSceneLoadingFinish()
        {
            MenuManager.Instance.OpenMenu("OpenTreasureAnimation", false, true);
            // The handler unsubscribes itself, so each purchase plays its chest once.
            TreasureSceneLoaderUI.Instance.LoadingFinish.RemoveListener(OnTreasureSceneLoadingFinish);
            OpenTreasureAnimation.PlayTreasureAnim(curInfo, curRewards, TreasuryItemsData, null);
        }
    }
}
