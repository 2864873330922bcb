/*
 * Shows a tier-requirement badge for the ship selected in GarageMenu and hides it when the ship no
 * longer needs one. Start subscribes to item changes, purchases and language changes, then runs
 * the check once for the initial item. OnDestroy removes the same handlers.
 */
using UnityEngine;
using WelbeVel.IAP.Products;
using UnityEngine.UI;
using I2.Loc;

namespace WelbeVel.Garage
{
    public class GarageLevelRequiredUI : MonoBehaviour
    {
        public Text LevelRequiredText;

        public GarageMenu GarageMenu;

        protected virtual void Start()
        {
            GarageMenu.OnItemChanged += OnItemChanged;
            GarageMenu.OnItemPurchased += OnItemPurchased;
            OnItemChanged();

            EventManager.OnLanguageChanged += OnItemChanged;
        }

        protected virtual void OnDestroy()
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
            GarageMenu.OnItemPurchased -= OnItemPurchased;
            EventManager.OnLanguageChanged -= OnItemChanged;
        }

        protected virtual void OnItemPurchased(GaragePlayer garagePlayer)
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnItemChanged()
        {
            if (GarageMenu.CurrentItem != null && GarageMenu.CurrentItem.PlayerShipData != null)
            {
                var currentItem = GarageMenu.CurrentItem.PlayerShipData;
                int levelRequired = currentItem.LevelRequired;

                IAPProduct product = Singleton<IAP.IAPManager>.Instance.GetProduct(GarageMenu.CurrentItem.PlayerShipData.IAPId);
                bool purchased = (product != null) && product.IsPurchased;

                if (LevelRequiredText != null)
                {
                    // LevelRequired is shown one higher, after the localized Tier label, so a
                    // value of 2 reads as tier 3.
                    LevelRequiredText.text = ScriptLocalization.Get("General/Tier") + " " + (levelRequired + 1);
                }

                if(currentItem.UnlockType == UnlockType.LevelRequired){
                    // The badge is visible only while the ship is neither bought through IAP nor
                    // unlocked and the player's level is still below the requirement. With no
                    // current item, the visibility is left as it was.
                    gameObject.SetActive(!purchased && !GarageMenu.CurrentItem.ShipSaveStats.Unlocked && GarageMenu.MenuData.GetLevel() < levelRequired);
                }else
                {
                    gameObject.SetActive(false);
                }
            }
        }

		public void OnOpenUpgradePage() 
		{
			HubEvents.OpenUpgradePage ();
		}
    }
}
