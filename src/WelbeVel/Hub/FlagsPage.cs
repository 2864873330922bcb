/*
 * Shop list of flags for the current ship. Each row ends up in one of four states, checked in this
 * order: selected, free to select, level required, or for sale. Selecting writes the flag to the
 * ship and saves it. Buying spends hard currency, adds the id to the unlock list saved under
 * "FlagUnlocks", equips the flag and saves both the ship and the unlocks.
 */
using System;
using System.Collections.Generic;
using WelbeVel.Garage;
using WelbeVel.UI;
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Hub {
    public class FlagsPage : BuySelectListPage<Database.Flag> {

        #region Public Variables

        public FlagListItem ListItem;

        #endregion Public Variables

        protected GaragePlayer _garagePlayer;
        protected FlagsTab _flagsTab;
        protected GlobalStats _globalStats;

        protected string item = string.Empty;
        /// <summary>
        /// Index of "Default" in ShopList, or -1 if there is none. It marks the Default row as
        /// selected when the ship has no flag id.
        /// </summary>
        protected int _defaultSeltect = -1;

        protected override BuySelectListItem ListItemPrefab {
            get {
                return ListItem;
            }
        }
        protected override List<Database.Flag> ShopList {
            get {
                return Database.Instance.Flags;
            }
        }

        public override string SaveID {
            get {
                return "FlagUnlocks";
            }
        }

        protected override void Init() {
            _globalStats = Database.Instance.GlobalStats;
            _defaultSeltect = ShopList.FindIndex(a => a.ID == "Default");

            Load();
            base.Init();
        }

        protected override void MenuUpdate() {
            // Fetches the current ship before the base rebuilds the rows, because SetListdata
            // reads its FlagId.
            _garagePlayer = ((GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop")).GetItem(Account.Instance.CurrentShipId.Property);
            _flagsTab = MenuData.GetMenuTab<FlagsTab>();
            // Rows are built only when the menu data has a FlagsTab, which SetListdata needs for
            // unlock info.
            if(_flagsTab != null) {
                base.MenuUpdate();
            }

        }

        protected override void SetListdata(BuySelectListItem ListItem, Database.Flag ShopItem, int index) {
            FlagListItem flagListItem = (FlagListItem)ListItem;
            Database.Instance.InitFlag(ShopItem);
             
            flagListItem.FlagIconImage.sprite = ShopItem.Icon;

            item = ShopItem.ID;

            ListItem.Select = false;
            // && binds tighter than ||, so a row counts as selected if its id matches the ship's
            // flag, or if the ship's flag is empty and this is the Default row.
            if(_garagePlayer.ShipSaveStats.FlagId == ShopItem.ID || string.IsNullOrEmpty(_garagePlayer.ShipSaveStats.FlagId) && _defaultSeltect == index) {
                ListItem.Select = true;

                ListItem.SetButtonState(ActiveType.Select);
                return;
            }

            // Unlocked flags and Default can be picked for free.
            if(_unLockedItem.Contains(ShopItem.ID) || ShopItem.ID == "Default") {

                ListItem.SetButtonState(ActiveType.Select);
                return;
            }


            // The unlock level and price come from the flag's category, not from the single flag.
            FlagsTab.UnlockInfo unLockInfo = _flagsTab.GetFlagUnlockInfo(ShopItem.FlagCat);

            if(unLockInfo.LockedLevel > MenuData.GetLevel()) {

                // The level shown is one more than the stored level. A LockedLevel of 4 is shown
                // as 5.
                ListItem.SetLevel(unLockInfo.LockedLevel + 1);
                ListItem.SetButtonState(ActiveType.LevelRequired);

                return;
            } else {

                // The price fraction is scaled by the global maximum. For example, 0.25 × 200
                // rounds to 50.
                ListItem.SetPrice(Mathf.RoundToInt(unLockInfo.Price * _globalStats.FlagsMaxPrice));
                ListItem.SetButtonState(ActiveType.Buy);
                return;
            }
        }
        protected override void OnClickSelect(int index, BuySelectListItem listItem) {
            _garagePlayer.ShipSaveStats.FlagId = ShopList[index].ID;
            _garagePlayer.Save();
            UpdateList();
            Analytics.AnalyticsManager.CreateEvent("Set Flags/Flags Customization", ShopList[index].ID);
        }
        protected override void OnClickBuy(int index, BuySelectListItem listItem) {

            string id = ShopList[index].ID;

            // Uses the price stored on this row by SetPrice.
            if(Account.Instance.HardCurrencyProperty.PurchaseItem( _listItem[index].price, listItem.transform.position)) {
                _listItem[index].SetButtonState(ActiveType.Select);
                if(!_unLockedItem.Contains(id)) {
                    _unLockedItem.Add(id);
                }

                // A bought flag is equipped right away, so the list redraw shows it as selected.
                _garagePlayer.ShipSaveStats.FlagId = ShopList[index].ID;
                _garagePlayer.Save();
                UpdateList();
                Save();
                Analytics.AnalyticsManager.CreateEvent("Bought Flags/Flags Customization", id);
            }
        }



    }
}
