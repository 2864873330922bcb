/*
 * A shop button for a starter pack bought with IAP currency, showing the pack's hard currency,
 * ammo counts, price, title, icons and discount. Each SetProduct overload casts the product to
 * StarterPackProduct and subscribes OnPurchase, and OnDestroy unsubscribes it. Purchase spends IAP
 * currency and on success completes the product purchase, and OnPurchase plays the hard currency
 * gain effect. SetButtonInfo runs the base version first and then overwrites the labels from the
 * product.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;
using WelbeVel.Analytics;
using BattleShip.IAP;

namespace WelbeVel.IAP.UI
{
    [IAPProductMenu(typeof(BattleShip.IAP.StarterPackProduct))]
    public class IAPStarterPackButton : IAPButtonDefault
    {
        [Header("StarterPack")]
        public Text HardCurrencyText;
        public AmmoUIItem[] AmmoUIItems;
        public Image SelectedIcon;
        public GameObject DiscountGameObject;
        public Text DiscountText;
        public Transform AddFxPosition;
        public Transform SubtractFxPosition;

        /// <summary>
        /// The typed product; it is null when SetProduct(string) finds none.
        /// </summary>
        protected StarterPackProduct product;

        public override void SetProduct(IAPProduct product)
        {
            // The explicit cast throws if the product is some other type.
            this.product = (StarterPackProduct)product;
            product.OnPurchase += OnPurchase;
            base.SetProduct(product);
        }

        public override void SetProduct(string id)
        {
            IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
            product = (StarterPackProduct)IAPProduct;
            if (product != null) product.OnPurchase += OnPurchase;
            base.SetProduct(id);
        }

        public override void OnDestroy()
        {
            if (product != null)
                product.OnPurchase -= OnPurchase;

            base.OnDestroy();
        }


        /// <summary>
        /// The empty override keeps clicks from running the base handler; buying goes through
        /// Purchase instead.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
        }

        public void Purchase()
        {
            // Purchaing with IAP currency
            if (Singleton<Account>.Instance.IapCurrencyProperty.PurchaseItem(product.IAPCurrencyPrice, SubtractFxPosition.position))
            {
                // Runs only when the IAP price was actually paid.
                product.OnProductPurchase();
            }
        }

        void OnPurchase()
        {
            // Adding platform currency
            if (product != null && AddFxPosition != null)
                Singleton<Account>.Instance.HardCurrencyProperty.PlayCurrencyFx(product.HardCurrency, AddFxPosition.position);
        }

        protected override void SetButtonInfo()
        {
            base.SetButtonInfo();

            // Without a product only the base labels are shown.
            if (product == null)
                return;

            foreach (var item in AmmoUIItems)
            {
                // Each UI slot looks up the pack entry of its projectile type; a slot whose type
                // is not in the pack keeps its previous text.
                var ammo = System.Array.Find(product.Ammo, a => a.Type == item.Type);
                if (item.AmountText != null && ammo != null)
                {
                    item.AmountText.text = ammo.Amount.ToString();
                }
            }

            if (HardCurrencyText != null)
            {
                // Thousand seperator
                string s = product.HardCurrency.ToString();
                // Groups of three are spaced from the right: 25000 has length 5 and one group, so
                // a space goes in at index 2, giving "25 000".
                int l_Thousands = Mathf.FloorToInt((s.Length - 1) / 3);
                int l_StringLength = s.Length;
                int l_Offset = 0;
                for (int i = 0; i < l_Thousands; i++)
                {
                    s = s.Insert(l_StringLength - ((3 * l_Offset) + 3), " ");
                    l_Offset += 1;
                }
                HardCurrencyText.text = s;
            }

            if (PriceText != null)
            {
                // The IAP currency price replaces whatever price the base set.
                PriceText.text = product.IAPCurrencyPrice.ToString();
            }

            // Titles go through I2 localization; an empty key leaves the title unchanged.
            if (TitleText != null && string.IsNullOrEmpty(product.LocalizedTitle) == false)
                TitleText.text = I2.Loc.ScriptLocalization.Get(product.LocalizedTitle);

            if (SelectedIcon != null)
                SelectedIcon.sprite = product.SelectedSprite;

            if (Image != null)
                Image.sprite = product.Sprite;

            if (DiscountGameObject != null)
                DiscountGameObject.SetActive(string.IsNullOrEmpty(product.DiscountUIText) == false);

            if (DiscountText != null)
                DiscountText.text = product.DiscountUIText;
        }

        [System.Serializable]
        public class AmmoUIItem
        {
            public ProjectileType Type;
            public Text AmountText;
        }
    }
}
