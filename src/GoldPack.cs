/*
 * A shop button that buys a pack of hard currency with IAP currency. Either SetProduct overload
 * casts the product to HardCurrencyProduct and subscribes OnPurchase, which OnDestroy removes.
 * Purchase spends the IAP currency and, on success, completes the product purchase. OnPurchase
 * plays the gain effect and sends an analytics event, and SetButtonInfo overwrites the base labels
 * with the IAP price, a spaced amount and discount text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.IAP;
using WelbeVel.IAP.UI;
using WelbeVel.IAP.Products;
using WelbeVel.Analytics;
using BattleShip.IAP;

public class GoldPack : IAPButtonDefault
{
    public GameObject DiscountGameObject;
    public Text DiscountText;
    [Space]
    public Transform AddFxPosition;
    public Transform SubtractFxPosition;

    protected HardCurrencyProduct product;

    // Ehh it's none when you set the product with the string id
    public override void SetProduct(IAPProduct product)
    {
        // The explicit cast throws if the product is some other type.
        this.product = (HardCurrencyProduct)product;
        product.OnPurchase += OnPurchase;
        base.SetProduct(product);
    }

    public override void OnDestroy()
    {
        if (product != null)
            product.OnPurchase -= OnPurchase;

        base.OnDestroy();
    }

    public override void SetProduct(string id)
    {
        IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
        // GetProduct may return null, hence the guarded subscribe; a null casts to null without
        // error.
        product = (HardCurrencyProduct)IAPProduct;
        if (product != null) product.OnPurchase += OnPurchase;
        base.SetProduct(id);
    }

    /// <summary>
    /// The empty override keeps clicks from running the base handler; buying goes through Purchase
    /// instead.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
    }

    public void Purchase()
    {
        // Purchaing with IAP currency
        if (Singleton<Account>.Instance.IapCurrencyProperty.PurchaseItem(product.IAPCurrencyPrice, SubtractFxPosition.position))
        {
            // Runs only when PurchaseItem reports that the IAP price was paid.
            product.OnProductPurchase();
        }
    }

    void OnPurchase()
    {
        // Adding platform currency
        if (product != null && AddFxPosition != null)
            Singleton<Account>.Instance.HardCurrencyProperty.PlayCurrencyFx(product.Amount, AddFxPosition.position);

        // Analytics are skipped in the editor and in IAP test mode.
        if (Application.isEditor == false && Singleton<IAPManager>.Instance.TestMode == false)
        {
            AnalyticsManager.CreateEvent("GoldPacks", AnalyticsFacilitator.IAPLocation + ": " + "Purchased " + product.Amount.ToString() + " Gold");
        }
    }

    protected override void SetButtonInfo()
    {
        base.SetButtonInfo();

        // Replaces the price the base class wrote with the IAP currency price.
        if (PriceText != null && product != null)
        {
            PriceText.text = product.IAPCurrencyPrice.ToString();
        }

        if (DescriptionText != null)
        {
            // Thousand seperator
            string s = product.Amount.ToString();
            // Spaces are inserted from the right so earlier indices stay valid: 1234567 has length
            // 7 and two groups, giving a space at index 4 and then at index 1, so "1 234 567"; 999
            // gets none.
            int l_Thousands = Mathf.FloorToInt((s.Length - 1) / 3);
            int l_StringLength = s.Length;
            int l_Offset = 0; 
            for (int i = 0; i < l_Thousands; i++)
            {
                s = s.Insert(l_StringLength - ((3 * l_Offset) + 3), " ");
                l_Offset += 1;
            }
            DescriptionText.text = s;
        }

        if (TitleText != null && string.IsNullOrEmpty(product.LocalizedTitle) == false)
            TitleText.text = I2.Loc.ScriptLocalization.Get(product.LocalizedTitle);

        if (DiscountGameObject != null)
            DiscountGameObject.SetActive(string.IsNullOrEmpty(product.DiscountUIText) == false);

        if (DiscountText != null)
            DiscountText.text = product.DiscountUIText;
    }
}
