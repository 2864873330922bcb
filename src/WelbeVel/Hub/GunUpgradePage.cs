/*
 * Shop list of gun upgrades. The chosen upgrade is stored account-wide in CurrentGunUpgradeId
 * rather than per ship. A row that needs a treasure is hidden until the account has collected that
 * treasure. The other rows go through the same states as the flag shop: selected, free to select,
 * level required, or for sale. Buying only unlocks and saves; the player then selects the upgrade
 * separately. Clicking a level-locked row opens the upgrade page.
 */
using System.Collections.Generic;
using WelbeVel.Garage;
using WelbeVel.UI;
using UnityEngine;

namespace WelbeVel.Hub {
    public class GunUpgradePage : BuySelectListPage<GunModifiere> {

        #region Public Variables

        public UpgradeListItem UpgradeListItem;
        #endregion Public Variables

        protected GlobalStats _globalStats;

        public override string SaveID {
            get {
                return "ShopGunUpgrades";
            }
        }

        protected override BuySelectListItem ListItemPrefab {
            get {
                return UpgradeListItem;
            }
        }

        protected override List<GunModifiere> ShopList {
            get {
                return Database.Instance.GunsUpgrades;
            }
        }

        protected override void Init() {
            _globalStats = Database.Instance.GlobalStats;
            Load();
            base.Init();
        }
        protected override void SetListdata(BuySelectListItem ListItem, GunModifiere ShopItem, int index) {
            UpgradeListItem upgradeListItem = (UpgradeListItem)ListItem;
            // Hides the row and skips the rest of the setup while the required treasure is not in
            // the collected list.
            if(ShopItem.TreasureRequirement && Account.Instance.CollectedTreasures.Property.FindIndex(x => x == ShopItem.TreasureID) == -1) {
                upgradeListItem.gameObject.SetActive(false);
                return;
            }

            upgradeListItem.SetName(ShopItem.Name);
            upgradeListItem.SetDescription(ShopItem.Description);
            upgradeListItem.SetItemDescription(ShopItem.Boost);
            upgradeListItem.SetIcon(ShopItem.Icon);





            ListItem.Select = false;
            if(Account.Instance.CurrentGunUpgradeId.Property == ShopItem.ID) {
                ListItem.Select = true;

                ListItem.SetButtonState(ActiveType.Select);
                return;
            }

            if(_unLockedItem.Contains(ShopItem.ID) || ShopItem.ID == "Default") {

                ListItem.SetButtonState(ActiveType.Select);
                return;
            }

            if(ShopItem.ShopLvlRequired > MenuData.GetLevel()) {

                // The level shown is one more than the stored requirement, as in the flag shop.
                ListItem.SetLevel(ShopItem.ShopLvlRequired + 1);
                ListItem.SetButtonState(ActiveType.LevelRequired);

                return;
            } else {

                // For example, a price fraction of 0.5 with a maximum of 300 gives 150.
                ListItem.SetPrice(Mathf.RoundToInt(ShopItem.Price * _globalStats.GunsMaxUpgradePrice));
                ListItem.SetButtonState(ActiveType.Buy);
                return;
            }


        }

        protected override void OnClickSelect(int index, BuySelectListItem listItem) {

            Account.Instance.CurrentGunUpgradeId.Property = ShopList[index].ID;
            UpdateList();
        }

        protected override void OnClickBuy(int index, BuySelectListItem listItem) {

            string id = ShopList[index].ID;

            // Charges the price stored on the clicked row and starts the currency effect at its
            // buy button.
            if(Account.Instance.HardCurrencyProperty.PurchaseItem( listItem.price, listItem.BuyButton.transform.position)) {
                _listItem[index].SetButtonState(ActiveType.Select);
                if(!_unLockedItem.Contains(id)) {
                    _unLockedItem.Add(id);
                }


                // Saves the unlock list. Unlike the flag shop, the bought upgrade is not made
                // current.
                Save();
                UpdateList();
                // The event is logged with the upgrade's display name, not its id.
                Analytics.AnalyticsManager.CreateEvent("Bought Ammo", ShopList[index].Name);
            }
        }
        protected override void OnLevelRequired(int index, BuySelectListItem listItem) {
            // A locked row sends the player to the upgrade page.
            HubEvents.OpenUpgradePage();
        }

    }
}
