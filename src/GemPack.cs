/*
 * Shop button for a gem pack offer, built on IAPButtonSpecialOffer. Both SetProduct overloads cast
 * the product to a currency product and subscribe OnPurchase before handing over to the base
 * class, and OnDestroy removes that subscription. Taps on the tile itself do nothing; a buy
 * request goes out only through Purchase. After a purchase the gem amount is animated from
 * CurrencyFxPosition and, outside the editor and IAP test mode, an analytics event is sent.
 */
using UnityEngine;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers.UI;
using UnityEngine.EventSystems;
using WelbeVel;
using WelbeVel.Analytics;

public class GemPack : IAPButtonSpecialOffer
{

    [Space]
    public Transform CurrencyFxPosition;

    protected BattleShip.IAP.IAPCurrencyProduct product;

    // set shop item
    public override void SetProduct(IAPProduct product)
    {
        this.product = product as BattleShip.IAP.IAPCurrencyProduct;
        // Subscribing before the base call means the handler is in place before the base class
        // sets up the button.
        this.product.OnPurchase += OnPurchase;
        base.SetProduct(product);
    }

    // set shop item via id
    public override void SetProduct(string id)
    {
        // The id overload resolves the product through IAPManager and stores it in the inherited
        // IAPProduct field, which Purchase later reads.
        IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
        product = IAPProduct as BattleShip.IAP.IAPCurrencyProduct;
        product.OnPurchase += OnPurchase;
        base.SetProduct(id);
    }
    // on click of shop item
    public override void OnPointerClick(PointerEventData eventData)
    {
    }

    public void Purchase()
    {
        // Purchase buys whatever product was set last, so SetProduct must run before this is wired
        // to a button.
        Singleton<IAPManager>.Instance.BuyProduct(IAPProduct.ID);
    }

    // set data in shop button
    public override void SetProductInfo(UnityEngine.Purchasing.ProductMetadata metadata)
    {
        // Only the store's localized price is used from the metadata; titles and amounts come from
        // the product in SetButtonInfo.
        if (PriceText != null)
        {
            PriceText.text = metadata.localizedPriceString;
        }
    }

    protected override void SetButtonInfo()
    {
        if (product != null)
        {
            if (DescriptionText != null)
            {
                DescriptionText.text = product.Amount.ToString();
            }

            if (TitleText != null && !string.IsNullOrEmpty(product.LocalizedTitle))
            {
                TitleText.text = I2.Loc.ScriptLocalization.Get(product.LocalizedTitle);
            }

            if (DiscountGameObject != null)
            {
                // The discount badge shows only when the product has non-empty discount text, e.g.
                // an empty string hides it.
                DiscountGameObject.SetActive(!string.IsNullOrEmpty(product.DiscountUIText));
            }

            if (DiscountText != null)
            {
                DiscountText.text = product.DiscountUIText;
            }
        }
    }

    private void OnPurchase()
    {
        if (product != null && CurrencyFxPosition != null)
        {
            Singleton<Account>.Instance.IapCurrencyProperty.PlayCurrencyFx(product.Amount, CurrencyFxPosition.position);
        }

        if (!Application.isEditor && !Singleton<IAPManager>.Instance.TestMode )
        {
            // The event label combines the current IAP location with the gem amount, e.g. a 500
            // gem pack adds ": Purchased 500 Gems".
            AnalyticsManager.CreateEvent("GemsPacks", AnalyticsFacilitator.IAPLocation + ": Purchased " + product.Amount.ToString() + " Gems");
        }
    }

    public override void OnDestroy()
    {
        if (product != null)
        {
            product.OnPurchase -= OnPurchase;
        }
        base.OnDestroy();
    }
}
