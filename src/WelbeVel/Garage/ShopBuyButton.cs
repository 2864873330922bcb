/*
 * Buy button for a GarageMenu: it shows the selected ship's price and shows itself only when that
 * ship can be bought. Awake subscribes to the menu's item-changed and purchase events, Start does
 * a first refresh, and OnDestroy unsubscribes. A click asks GarageMenu.BuyItem to buy with
 * CurrencyType at an effect position, and a purchase hides the button until the next selection
 * change re-evaluates it.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.Garage
{
    /// <summary>
    /// Buy button for Shop Menu
    /// </summary>
    [RequireComponent(typeof(UIButton))]
    public class ShopBuyButton : MonoBehaviour
    {
        public Text CurrencyText;
        public GarageMenu GarageMenu;
        public Transform GoldFxOffset;
        public CurrencyType CurrencyType = CurrencyType.SoftCurrency;
        protected UIButton button;
        protected virtual void Awake()
        {
            button = GetComponent<UIButton>();
            button.onClick.AddListener(OnClick);

            // Subscribing here rather than in OnEnable keeps the events arriving while the object
            // is inactive, which is how a hidden button can be shown again.
            GarageMenu.OnItemChanged += OnItemChanged;
            GarageMenu.OnItemPurchased += OnItemPurchased;
        }

        protected virtual void Start()
        {
            OnItemChanged();
        }

        protected virtual void OnDestroy()
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
            GarageMenu.OnItemPurchased -= OnItemPurchased;
        }

        protected void OnClick()
        {
            Transform fxPos = GoldFxOffset != null ? GoldFxOffset : this.transform;
            GarageMenu.BuyItem(CurrencyType, fxPos.position);

        }

        protected virtual void OnItemPurchased(GaragePlayer garagePlayer)
        {
            gameObject.SetActive(false);
        }

        protected virtual void SetVisible()
        {
            PlayerShipData sd = GarageMenu.CurrentItem.PlayerShipData;
            switch (sd.UnlockType)
            {
                // Ships with no unlock rule show the button only while they are locked.
                case UnlockType.None:
                    gameObject.SetActive(!GarageMenu.CurrentItem.ShipSaveStats.Unlocked);
                    break;
                case UnlockType.Unlocked:
                case UnlockType.IAPOnly:
                    gameObject.SetActive(false);
                    break;
                case UnlockType.LevelRequired:
                    // Shown only while the ship is locked and the menu's saved level is at least
                    // LevelRequired; without MenuData it stays hidden.
                    if (GarageMenu.MenuData != null)
                        gameObject.SetActive(!GarageMenu.CurrentItem.ShipSaveStats.Unlocked && GarageMenu.MenuData.SaveData.Level >= sd.LevelRequired);
                    else
                        gameObject.SetActive(false);
                    break;
                case UnlockType.TreasureRequired:
                    gameObject.SetActive(!GarageMenu.CurrentItem.ShipSaveStats.Unlocked && GarageMenu.CurrentItem.TreasureRequirementMet());
                    break;
            }
        }

        protected virtual void OnItemChanged()
        {
            // Without a text target or ship data, neither the price nor the visibility is updated.
            if (CurrencyText != null && GarageMenu.CurrentItem != null && GarageMenu.CurrentItem.PlayerShipData != null)
            {
                PlayerShipData sd = GarageMenu.CurrentItem.PlayerShipData;
                GlobalStats globalStats = Database.Instance.GlobalStats;
                // Price is the ship's cost scaled by the global multiplier and rounded, so 1000 at
                // 1.5 shows 1500.
                int cost = Mathf.RoundToInt(globalStats.CombinedPurchaseCost * sd.PurchaseCost);

                CurrencyText.text = UtilityFunctions.ConvertToMoney(cost);

                SetVisible();
            }
        }
    }
}
