/*
 * A shop button that buys a ship with IAP currency and stays disabled once that ship is owned.
 * Both SetProduct overloads first disable the button for any previous product and store the new
 * one as a ShipProduct. They then fill the labels and enable the button only if the ship is not
 * yet purchased. Purchase spends the currency, completes the product purchase, refreshes the
 * button state and sends analytics.
 */
using UnityEngine;
using WelbeVel;
using I2.Loc;
using UnityEngine.EventSystems;
using WelbeVel.IAP;
using WelbeVel.IAP.UI;
using WelbeVel.IAP.Products;
using BattleShip.IAP;
using WelbeVel.Analytics;

public class ShipPack : IAPButtonDefault
{
    public Transform GoldFxOffset;
	
    protected ShipProduct shipProduct;

    public override void SetProduct(string id)
    {
        if (IAPProduct != null)
            SetButtonState(false);

        ProductId = id;

        // An empty id stops here, after the old button was disabled, without fetching a product.
        if (id == string.Empty)
            return;

        IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
        // The explicit cast throws if the product is not a ShipProduct; null passes through.
        shipProduct = (ShipProduct)IAPProduct;

        if (IAPProduct != null)
        {
            SetButtonInfo();
            SetButtonState(IAPProduct != null && IAPProduct.IsPurchased == false);
        }
    }

    public override void SetProduct(IAPProduct product)
    {
        if (IAPProduct != null)
            SetButtonState(false);

        // Requires a non-null product, since its ID is read first.
        ProductId = product.ID;
        IAPProduct = product;
        shipProduct = (ShipProduct)IAPProduct;

        if (IAPProduct != null)
        {
            SetButtonInfo();
            SetButtonState(IAPProduct != null && IAPProduct.IsPurchased == false);
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
    }

    public void Purchase()
    {
        // An owned ship cannot be bought again.
        if (IAPProduct != null && IAPProduct.IsPurchased)
            return;

        // Falls back to this button's own position for the spend effect.
        Transform fxTransform = GoldFxOffset != null ? GoldFxOffset : transform;

        if (Singleton<Account>.Instance.IapCurrencyProperty.PurchaseItem(shipProduct.IAPCurrencyAmount, fxTransform.position))
        {
            shipProduct.OnProductPurchase();
            // Disables the button once the purchase marks the ship as owned.
            SetButtonState(IAPProduct != null && IAPProduct.IsPurchased == false);

            if (Application.isEditor == false && Singleton<IAPManager>.Instance.TestMode == false)
            {
                AnalyticsManager.CreateEvent("ShipPacks", AnalyticsFacilitator.IAPLocation + ": " + "Purchased " + shipProduct.ShipName);
            }
        }
    }

    /// <summary>
    /// Does not call base, so only the price, title and image are set here.
    /// </summary>
    protected override void SetButtonInfo()
    {
        if (PriceText != null && shipProduct != null)
        {
            PriceText.text = shipProduct.IAPCurrencyAmount.ToString();
        }

        if (TitleText != null)
        {
            TitleText.text = shipProduct.Titel;
        }

        if (Image != null)
            Image.sprite = shipProduct.Sprite;
    }
}
