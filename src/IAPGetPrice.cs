/*
 * Shows a store product's localized price in a UI text: on Start it looks up the product named by
 * IAPProduct through the IAPManager singleton and writes localizedPriceString into PriceText when
 * the metadata callback runs.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.IAP.UI;

public class IAPGetPrice : MonoBehaviour
{
    [IAPProductsName]
    public string IAPProduct;
    public Text PriceText;

    // Start is called before the first frame update
    void Start()
    {
        var product = Singleton<IAPManager>.Instance.GetProduct(IAPProduct);
        product.GetProductMetadata(ProductMetadata);
    }

    private void ProductMetadata(ProductMetadata productMetadata)
    {
        PriceText.text = productMetadata.localizedPriceString;
    }
}
