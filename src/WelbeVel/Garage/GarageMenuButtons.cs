/*
 * Two garage buttons. ShopSelectButton selects the ship shown in the garage and hides itself.
 * After each item change it is visible only when the shown ship has save data, is not the
 * account's current ship, and is unlocked or bought through IAP. UpgradeGarageButton opens the
 * garage's upgrade menu.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel.Analytics;
using WelbeVel.IAP;
using WelbeVel.Utility;
using WelbeVel.IAP.Products;

namespace WelbeVel.Garage
{
    [RequireComponent(typeof(UIButton))]
    public class ShopSelectButton : MonoBehaviour
    {
        public GarageMenu GarageMenu;
        protected UIButton button;

        protected virtual void Awake()
        {
            button = GetComponent<UIButton>();
            button.onClick.AddListener(OnClick);
            // GarageMenu must be assigned before Awake, since it is used without a null check here
            // and in OnDestroy.
            GarageMenu.OnItemChanged += OnItemChanged;
        }

        protected virtual void OnDestroy()
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }

        protected virtual void OnClick()
        {
            GarageMenu.SelectItem(GarageMenu.CurrentItemIndex);
            // Hides the button right away, since the selected ship now matches the current one.
            this.gameObject.SetActive(false);
        }

        protected virtual void OnItemChanged()
        {
			if(GarageMenu.CurrentItem != null && GarageMenu.CurrentItem.ShipSaveStats != null && Singleton<Account>.Instance.CurrentShipId.Property != GarageMenu.CurrentShipId)
			{
				var iapProduct = Singleton<IAPManager>.Instance.GetProduct(GarageMenu.CurrentItem.PlayerShipData.IAPId);
                // A ship without an IAP product counts as not premium.
                bool Premium = iapProduct != null ? iapProduct.IsPurchased : false;
				var shipSaveStats = GarageMenu.CurrentItem.ShipSaveStats;
                this.gameObject.SetActive(shipSaveStats.Unlocked || Premium);
			}
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    [RequireComponent(typeof(UIButton))]
    public class UpgradeGarageButton : MonoBehaviour
    {
        public GarageMenu GarageMenu;
        protected UIButton _button;

        protected virtual void Awake()
        {
            _button = GetComponent<UIButton>();
            _button.onClick.AddListener(OnClick);
        }

        protected virtual void OnClick()
        {
            if (GarageMenu != null)
            {
                MenuUtilitys.SetMenuActive(GarageMenu.HubMenuUpgrade.gameObject, true);
            }
        }
    }
}
