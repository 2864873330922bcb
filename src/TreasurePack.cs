/*
 * A shop button that buys a treasure chest with IAP currency and then plays its opening. Purchase
 * pays, picks a fixed treasure for the product's chest index, opens it to get the rewards and
 * keeps both in fields, then starts loading the treasure scene. When loading finishes, the handler
 * opens the animation menu, unsubscribes itself and plays the stored treasure. Analytics record
 * the chest tier outside the editor and test mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.Analytics;
using WelbeVel.IAP.UI;
using WelbeVel.UI;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.IAP.Products;
using System.Collections.Generic;
using I2.Loc;

public class TreasurePack : IAPButtonDefault
{
    /// <summary>
    /// Set in Purchase and read when the scene finishes loading; a second purchase before then
    /// overwrites them.
    /// </summary>
    TreasuryItemsData.TreasureInfo curInfo;
    List<TreasureItem> curRewards;

    protected TreasureChestProduct product;

    public override void SetProduct(IAPProduct product)
    {
        // The explicit cast throws if the product is some other type.
        this.product = (TreasureChestProduct)product;
        base.SetProduct(product);
    }

    public override void SetProduct(string id)
    {
        IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
        product = (TreasureChestProduct)IAPProduct;
        base.SetProduct(id);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
    }

    public void Purchase()
    {
        // Purchaing with IAP currency
        if (Singleton<Account>.Instance.IapCurrencyProperty.PurchaseItem(product.IAPCurrencyPrice, transform.position))
        {
            curInfo = product.TreasuryItemsData.GetNewFixed(product.ChestIndex, false);
            // Rewards are settled before the scene loads, so the animation only shows an outcome
            // already chosen.
            curRewards = product.TreasuryItemsData.OpenTreasure(curInfo);

            // Without a loader instance the treasure is still opened above, but no animation
            // plays.
            if (TreasureSceneLoaderUI.Instance != null)
            {
                TreasureSceneLoaderUI.Instance.LoadingFinish.AddListener(OnTreasureSceneLoadingFinish);
                TreasureSceneLoaderUI.Instance.LoadScene();
            }

            // Index 0 maps to Normal, 1 to Epic and any other value to Legendary.
            string chestType = product.ChestIndex == 0 ? "Normal" : (product.ChestIndex == 1 ? "Epic" : "Legendary");

            if (Application.isEditor == false && Singleton<IAPManager>.Instance.TestMode == false)
            {
                AnalyticsManager.CreateEvent("TreasureChests", AnalyticsFacilitator.IAPLocation + ": " + "Purchased " + chestType);
            }
        }
    }

    protected void OnTreasureSceneLoadingFinish()
    {
        MenuManager.Instance.OpenMenu("OpenTreasureAnimation", false, true);

        // Removing the listener here makes it fire once per purchase.
        TreasureSceneLoaderUI.Instance.LoadingFinish.RemoveListener(OnTreasureSceneLoadingFinish);
        OpenTreasureAnimation.PlayTreasureAnim(curInfo, curRewards, product.TreasuryItemsData, null);
    }

    protected override void SetButtonInfo()
    {
        // Does not call base; with no product nothing is changed.
        if (product != null)
        {
            if (TitleText != null && string.IsNullOrEmpty(product.LocalizedTitle) == false)
                TitleText.text = I2.Loc.ScriptLocalization.Get(product.LocalizedTitle);

            if (PriceText != null)
            {
                PriceText.text = product.IAPCurrencyPrice.ToString();
            }

            if (Image != null)
                Image.sprite = product.Sprite;
        }
    }
}
