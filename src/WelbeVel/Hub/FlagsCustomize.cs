/*
 * Flag picker for the garage's current ship. It steps through the unlocked flag ids with next and
 * previous buttons instead of showing a list. Each step previews the flag by writing it to the
 * ship's FlagId and calling ShipStatsChanged, and Equip saves the ship. On disable, any unsaved
 * preview is replaced by the equipped flag. The base list page is used only for loading unlocks:
 * GetListItem returns null and SetListdata is empty. "Default" is always added to the unlocked
 * ids.
 */
using System.Collections.Generic;
using WelbeVel.Garage;
using WelbeVel.UI;
using UnityEngine;

namespace WelbeVel.Hub {
    public class FlagsCustomize : BuySelectListPage<Database.Flag> {

        #region Public Variables

        public FlagListItem ListItem;


        public GarageMenu GarageMenu;
        public UIButton NextButton;
        public UIButton PreviousButton;
        public UIButton EquipButton;
        public GameObject NoItems;
        #endregion Public Variables
        protected FlagsTab _flagsTab;
        protected int index;
        /// <summary>
        /// Index of the equipped flag in _unLockedItem, used to restore the equipped flag after
        /// browsing.
        /// </summary>
        protected int equippedItem;
        protected string item = string.Empty;
        /// <summary>
        /// Raw stored flag id, kept for restoring when the ship's flag is not among the unlocked
        /// ids.
        /// </summary>
        private string _equippedFlagId;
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
            Load();
            base.Init();
            // Keeps "Default" selectable even when the saved unlocks do not list it.
            if(!_unLockedItem.Contains("Default")) {
                _unLockedItem.Add("Default");
            }
        }

        protected override void OnEnable() {
            base.OnEnable();

            // Listeners are added on each enable and removed in OnDisable, so they do not build
            // up.
            if(NextButton != null) {
                NextButton.onClick.AddListener(ShowNextItem);
            }
            if(PreviousButton != null) {
                PreviousButton.onClick.AddListener(ShowPreviousItem);
            }
            if(EquipButton != null) {
                EquipButton.onClick.AddListener(EquipItem);
            }

            if(GarageMenu == null) {
                GarageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
            }
            // Without a current ship it returns before loading, so index and equippedItem keep
            // their values from the last enable.
            if(GarageMenu == null || GarageMenu.CurrentItem == null) {
                return;
            }
            // Reloads the unlocks on every enable so the picker shows the saved unlock list as it
            // is now.
            Load();
            if(!_unLockedItem.Contains("Default")) {
                _unLockedItem.Add("Default");
            }


            // This can be -1 if the ship's flag is not unlocked; OnDisable then restores the
            // stored flag id.
            equippedItem = GetIndex();
            _equippedFlagId = GarageMenu.CurrentItem.ShipSaveStats.FlagId;
            index = equippedItem;

            // With only "Default" unlocked there is nothing to step through, so the arrows hide
            // and NoItems shows.
            bool canItemBeEquipt = _unLockedItem.Count > 1;
            if(PreviousButton != null) {
                PreviousButton.gameObject.SetActive(canItemBeEquipt);
            }
            if(NextButton != null) {
                NextButton.gameObject.SetActive(canItemBeEquipt);
            }
            if(NoItems != null) {
                NoItems.SetActive(!canItemBeEquipt);
            }
        }

        protected override void OnDisable() {
            base.OnDisable();

            if(NextButton != null) {
                NextButton.onClick.RemoveListener(ShowNextItem);
            }
            if(PreviousButton != null) {
                PreviousButton.onClick.RemoveListener(ShowPreviousItem);
            }
            if(EquipButton != null) {
                EquipButton.onClick.RemoveListener(EquipItem);
            }
            // With a valid equipped index, the ship's flag is set back to that entry. For example,
            // after browsing from index 2 to 4 without equipping, the flag returns to
            // _unLockedItem[2]. Otherwise, if the player browsed, the raw id stored on enable is
            // restored.
            if(GarageMenu != null && GarageMenu.CurrentItem != null && _unLockedItem != null && _unLockedItem.Count > 0 && equippedItem != -1) {
                SetID(_unLockedItem[equippedItem]);

            } else if(GarageMenu != null && GarageMenu.CurrentItem != null && index != equippedItem) {
                SetID(_equippedFlagId);
            }

        }
        protected override void MenuUpdate() {
            _flagsTab = MenuData.GetMenuTab<FlagsTab>();
            if(_flagsTab != null) {
                base.MenuUpdate();
            }

        }
        private void ShowNextItem() {

            index++;
            // Wraps around: with 3 unlocked flags, Next from index 2 goes to 0. Starting from -1,
            // it goes to 0.
            if(index >= _unLockedItem.Count) {
                index = 0;
            }
            SetID(_unLockedItem[index]);
            // Refreshes the ship preview without saving, so only EquipItem makes the choice last.
            GarageMenu.CurrentItem.ShipStatsChanged();
            // Equip is shown only while the previewed flag differs from the equipped one.
            EquipButton.gameObject.SetActive(index != equippedItem);


        }
        private void ShowPreviousItem() {

            index--;
            // Wraps from the first flag to the last.
            if(index < 0) {
                index = _unLockedItem.Count - 1;
            }
            SetID(_unLockedItem[index]);
            GarageMenu.CurrentItem.ShipStatsChanged();
            EquipButton.gameObject.SetActive(index != equippedItem);
        }
        private void EquipItem() {
            SetID(_unLockedItem[index]);
            GarageMenu.CurrentItem.Save();
            // Recording the new equipped index keeps OnDisable from undoing this choice.
            equippedItem = index;
            EquipButton.gameObject.SetActive(false);
            AnalyticsEvent(_unLockedItem[index]);
        }
        protected virtual void AnalyticsEvent(string eventID) {
            Analytics.AnalyticsManager.CreateEvent("Set Flags/Flags Customization", eventID);
        }
        protected virtual void SetID(string ID) {
            GarageMenu.CurrentItem.ShipSaveStats.FlagId = ID;
        }

        protected virtual int GetIndex() {
            if(GarageMenu == null || GarageMenu.CurrentItem == null) {
                return 0;
            }
            // Returns -1 when the ship's flag id is not among the unlocked ids.
            return _unLockedItem.IndexOf(GarageMenu.CurrentItem.ShipSaveStats.FlagId);
        }

        protected override BuySelectListItem GetListItem(int index, int shopListindex) {
            return null;
        }

        protected override void SetListdata(BuySelectListItem ListItem, Database.Flag ShopItem, int index) {

        }

        /// <summary>
        /// Reports a failed check only when the flag list itself is null.
        /// </summary>
        protected override bool NullCheck() {
            if(ShopList == null) {
                return true;
            }
            return false;
        }

    }
}
