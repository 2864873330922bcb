/*
 * Shows this object only while the menu's current ship needs treasure to unlock and that need is
 * still unmet. Visibility is refreshed on every item change, and any purchase hides the object.
 */
using UnityEngine;

namespace WelbeVel.Garage
{
    public class GarageTreasureRequiredUI : MonoBehaviour
    {
        public GarageMenu GarageMenu;

        protected virtual void Start()
        {
            GarageMenu.OnItemChanged += OnItemChanged;
            GarageMenu.OnItemPurchased += OnItemPurchased;
            // Called once here so the first shown ship is reflected before any change event.
            OnItemChanged();
        }

        protected virtual void OnDestroy()
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
            GarageMenu.OnItemPurchased -= OnItemPurchased;
        }

        protected virtual void OnItemPurchased(GaragePlayer garagePlayer)
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnItemChanged()
        {
            // With no current item or ship data, visibility is left unchanged.
            if (GarageMenu.CurrentItem != null && GarageMenu.CurrentItem.PlayerShipData != null)
            {
                var playerShipData = GarageMenu.CurrentItem.PlayerShipData;

                if (playerShipData.UnlockType == UnlockType.TreasureRequired)
                {
                    gameObject.SetActive(!GarageMenu.CurrentItem.ShipSaveStats.Unlocked && !GarageMenu.CurrentItem.TreasureRequirementMet());
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
