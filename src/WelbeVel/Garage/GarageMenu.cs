/*
 * Runs the shipyard screen. It spawns one preview boat per database ship flagged as a shop item,
 * shows one boat at a time, and turns buying or choosing a ship into account state. SpawnShopItems
 * fills _shipIds and the item list in the same order, so one index names both a ship id and its
 * boat; ShowItem, SelectItem and ItemPurchased all rely on that shared index. Choosing a ship goes
 * through SelectItem(int) and then TransferInventory, which may move or offer to discard cargo
 * before the protected SelectItem writes the ship into Account. _reset follows MenuManager menu
 * changes and decides whether the view snaps back to the account's ship.
 */
#region

using System.Collections.Generic;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.Hud;
using WelbeVel.UI;
using WelbeVel.Hub;
using WelbeVel.Analytics;

#endregion

namespace WelbeVel.Garage {
	public class GarageMenu : ItemSelect<GaragePlayer>, IMenuData {
		/// <summary>
		/// Menu model shared with the hub upgrade and customize menus; assign it through MenuData
		/// so they all receive the same instance.
		/// </summary>
		protected MenuBaseData _menuData;
		[Header("True for Equipment upgrades, False for old upgrades")]
		public bool UseEquipmentUpgrades = false;
		[Header("Hub")]
		public GameObject HubMenuUpgrade;
		public GameObject UpgradeOld;
		public GameObject UpgradeEquipment;
		public GameObject ShipStatsOld;
		public GameObject ShipStatsEquipment;
		[Space]
		public GameObject BoatPrefab;
		public Text ItemName;
		/// <summary>
		/// Receivers of MenuData; entries that are not IMenuData are skipped by the setter.
		/// FindCustomizeMenus can fill this list.
		/// </summary>
		public List<MonoBehaviour> CustomizeMenu = new List<MonoBehaviour> ();
		public UpgradeItemUI[] UpgradeItemUI;
		public ShopCamera ShopCamera;
		public GameObject ShipLocked;
		public Text ShipLockedText;
		public GameObject InventoryDiscardWarning;
		[Header("Event")]
		public BoolEvent ItemUnlocked;
		public BoolEvent Itemlocked;
		/// <summary>
		/// Raised by ItemPurchased after the ship has been saved as unlocked.
		/// </summary>
		public System.Action<GaragePlayer> OnItemPurchased;
		public ShopBuyButton BuyButton;
		public bool IsTutorial;
		public GameObject RammingAbility;
        public GameObject ChestChanceAbility;

        /// <summary>
        /// True while the last menu change went to the hub; then closing and reopening show the
        /// account's ship rather than the last browsed one. It starts true so Start seeds the index
        /// from the account.
        /// </summary>
        private bool _reset = true;
		/// <summary>
		/// Shop ship ids in spawn order; index i here matches the i-th item returned by
		/// SpawnShopItems.
		/// </summary>
		protected List<string> _shipIds = new List<string> ();
		/// <summary>
		/// Pending selection target, kept across the discard prompt so DiscardInventoryRemainder
		/// can finish the same selection.
		/// </summary>
		private int indexToSelect;

		public MenuBaseData MenuData {
			get { return _menuData; }
			set { 
				// Moves the OnUpgrade subscription from the old model to the new one, so
				// ItemChanged is never hooked to two models. value must be non-null, because the
				// handler is added to it without a check.
				if (_menuData != null)
				{
					_menuData.OnUpgrade -= ItemChanged;
				}
				_menuData = value;
				_menuData.OnUpgrade += ItemChanged;
				ShipyardData = _menuData.GetMenuTab<ShipyardTab> ();

				// Pushes the same model to every IMenuData component on HubMenuUpgrade and to each
				// IMenuData entry in CustomizeMenu.
				if (HubMenuUpgrade != null) {
					foreach (IMenuData menuData in HubMenuUpgrade.GetComponents<IMenuData>()) {
						menuData.MenuData = _menuData;
					}
				}

				foreach (MonoBehaviour behaviour in CustomizeMenu) {
					IMenuData menuData = behaviour as IMenuData;
					if(menuData != null)
					{
						menuData.MenuData = _menuData;
					}
				}
			}
		}

        public ShipyardTab ShipyardData { get; protected set; }

        public string CurrentShipId {
			// Id of the browsed ship, which can differ from the account's selected ship.
			get { return _shipIds [CurrentItemIndex]; }
		}

		/// <summary>
		/// Inspector context-menu helper. It includes inactive children and skips behaviours
		/// already listed, so running it twice adds no duplicates.
		/// </summary>
		[ContextMenu("Find Customize Menus")]
		void FindCustomizeMenus()
		{
			foreach (IMenuData menuData in HubMenuUpgrade.GetComponentsInChildren<IMenuData>(true)) {
				MonoBehaviour behaviour = menuData as MonoBehaviour;

				if (behaviour != null && !CustomizeMenu.Contains (behaviour)) {
					CustomizeMenu.Add (behaviour);
				}
			}
		}


        protected override void OnEnable() {
			base.OnEnable();

			// Purchases made while this menu is open are tagged as coming from the shipyard;
			// OnDisable sets the tag back to the hub.
			AnalyticsFacilitator.IAPLocation = "Shipyard";
			HubEvents.OnOpenUpgradePage += HubEvents_OnOpenUpgradePage;

			if(_menuData != null)
			{
				HubEvents.MenuOpened(_menuData.Name);
			}
		}

		protected override void OnDisable() {
			// When leaving for the hub, the preview returns to the account's selected ship, so
			// browsing a ship without choosing it leaves no trace.
			if (_reset) {
				ShowItem (Account.Instance.CurrentShipId.Property);
			}
			base.OnDisable();

			AnalyticsFacilitator.IAPLocation = "Hub";
			HubEvents.OnOpenUpgradePage -= HubEvents_OnOpenUpgradePage;

			if(_menuData != null)
			{
				HubEvents.MenuClosed(_menuData.Name);
			}
		}

		protected override void Awake() {
			base.Awake ();

			// Subscribed in Awake and removed in OnDestroy, so menu changes still reach this
			// handler while the object is inactive and _reset stays current.
			MenuManager.Instance.OnMenuChanged += OnMenuChanged;
		}

		protected override void OnDestroy() {
			base.OnDestroy ();

			MenuManager.Instance.OnMenuChanged -= OnMenuChanged;
		}

		protected override void Start() {
            if (_reset)
            {
                // Seeds the browsed index from the account's ship before base.Start is called.
                _currentItemIndex = Database.Instance.GetShipIndex(Account.Instance.CurrentShipId.Property, true);
            }

            base.Start();
			if (IsTutorial)
			{
				NextButton.gameObject.SetActive(false);
				PreviousButton.gameObject.SetActive(false);
			}

			// Falls back to the first camera carrying a ShopCamera. If none has one, ShopCamera
			// stays null and ShowItem skips camera setup.
			if (ShopCamera == null)
			{
				foreach (Camera cam in Camera.allCameras)
				{
					ShopCamera = cam.GetComponent<ShopCamera>();
					if (ShopCamera != null)
						break;
				}
			}
		}

		protected override List<GaragePlayer> SpawnShopItems() {
			if (UseEquipmentUpgrades) {
				if (ShipStatsOld != null) {
					ShipStatsOld.SetActive (false);
				}
				if (ShipStatsEquipment != null) {
					ShipStatsEquipment.SetActive (true);
				}
			} else {
				if (ShipStatsOld != null) {
					ShipStatsOld.SetActive (true);
				}
				if (ShipStatsEquipment != null) {
					ShipStatsEquipment.SetActive (false);
				}
			}

			List<GaragePlayer> list = new List<GaragePlayer> ();

			// i counts all database ships; _shipIds and list hold shop ships only, so an item's
			// index is list.Count - 1 right after it is added.
			for(int i = 0; i < Database.Instance.Ships.Count; i++) {
				Database.Ship ship = Database.Instance.Ships[i];

                if (!ship.ShopItem)
                {
					continue;
				}

				// Each boat is parented under ItemParent and named after its ship id.
				GameObject boat = Instantiate (BoatPrefab, ItemParent);
				boat.name = ship.ID;

				GaragePlayer player = boat.GetComponent<GaragePlayer>();

                if (player.Rigidbody != null)
                {
					player.Rigidbody.isKinematic = true;
				}

				player.SpawnShip(ship.ID);

				boat.transform.localRotation = Quaternion.identity;
				boat.transform.localPosition = player.PlayerShipData.ShipYardSpawnOffset;
				// Only the account's current ship starts visible.
				boat.SetActive(Account.Instance.CurrentShipId.Property == ship.ID);

                // Locked ships whose treasure requirement is not met are flagged to be skipped
                // while browsing.
                if (!player.ShipSaveStats.Unlocked && !player.TreasureRequirementMet())
                {
                    player.ShouldSkipInMenu = true;
				}

				_shipIds.Add(ship.ID);
				list.Add (player);

                if (Account.Instance.CurrentShipId.Property == string.Empty && player.PlayerShipData.UnlockType == UnlockType.Unlocked)
                {
					// Passes the index the player was just given. Both selection branches go
					// through TransferInventory, which returns at once while Items is null.
					SelectItem(list.Count - 1, player);
				}

                if (Account.Instance.CurrentShipId.Property == ship.ID)
                {
					SelectItem(list.Count - 1, player);
				}
			}

			if (OnSpawnShopItems != null)
				OnSpawnShopItems ();

			return list;
		}

		public void ShowItem(string id) {
			// An unknown id gives FindIndex -1, which Max turns into 0. Example: with _shipIds [a,
			// b, c], id x gives -1, then 0, so a is shown.
			ShowItem (Mathf.Max(_shipIds.FindIndex (a => a == id), 0));
		}

		protected override void ShowItem(int index) {
			// Unhighlights the previous index before highlighting the new one; the last flag is
			// true only when the shown ship is the account's current ship.
			SelectItem (_currentItemIndex, false, false);
			SelectItem (index, true, _shipIds [index] == Account.Instance.CurrentShipId.Property);

			base.ShowItem(index);
            GaragePlayer item = Items[index];

			SetItem (index);

			if (ItemName != null) {
				ItemName.text = item.Data.UIFriendlyName;
			}
			item.ResetAllMaterials ();

			if (ShopCamera != null)
			{
				ShopCamera.SetCameraSettings(item.PlayerShipData.ShopCameraSettings, FocusPoint);
			}

			// A ship counts as owned if its save says unlocked or its IAP product reports
			// purchased. A missing product counts as not purchased.
			var iap = Singleton<IAPManager>.Instance.GetProduct (item.PlayerShipData.IAPId);
			bool purchased = iap != null ? iap.IsPurchased : false;

			LockedEvent (!(item.ShipSaveStats.Unlocked || purchased));
			RammingAbility.SetActive(item.PlayerShipData.Ability == PlayerShipData.SpecialAbility.Ramming);
            ChestChanceAbility.SetActive(item.PlayerShipData.ShipClass == ShipClass.Neptune);

			if (IsTutorial)
			{
				NextButton.gameObject.SetActive(false);
				PreviousButton.gameObject.SetActive(false);
				BuyButton.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// Activates only Items[index]; an index outside the range hides every boat.
		/// </summary>
		private void SetItem(int index)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				Items[i].gameObject.SetActive(index == i);
			}
		}

		protected void OnMenuChanged(MenuInfo menuInfo) {
            // Any menu other than the hub turns _reset off, so the browsed ship survives a trip to
            // a sub-menu and back.
            _reset = menuInfo.Name == "Hub";

			if (_reset)
			{
				SetItem(Database.Instance.GetShipIndex(Account.Instance.CurrentShipId.Property, true));
			}
		}

		/// <summary>
		/// Overridden with no body; boat visibility is driven by SetItem instead.
		/// </summary>
		protected override void ShowItems() {
		}

		public GaragePlayer GetItem(string id) {
			int i = Database.Instance.GetShipIndex(id, true);

			return GetItem(i);
		}

		public virtual void BuyItem(CurrencyType currencyType, Vector3 UIPosition) {
			GaragePlayer player = GetItem();
			// Price is the ship's cost times the global multiplier, rounded to the nearest int.
			// Example: 1.25 × 3 = 3.75, so the price is 4.
			int amount = Mathf.RoundToInt(Database.Instance.GlobalStats.CombinedPurchaseCost * player.PlayerShipData.PurchaseCost);

            // Only a successful charge goes on to unlock the ship.
            if (Account.Instance.PurchaseItem(amount, currencyType, UIPosition))
            {
                ItemPurchased (CurrentItemIndex);
			}

		}

		public virtual void ItemPurchased(int index) {
			GaragePlayer player = GetItem(index);
			// Saved stats are loaded first, so the unlock is written over the stored state before
			// Save.
			player.Load ();

			player.ShipSaveStats.Unlocked = true;
            
			PlayerShipData playerShipData = Database.Instance.GetShipData(_shipIds[index]);

            // New-ship crew is capped by both its crew upgrade value and the crew of the currently
            // selected ship. Example: upgrade value 7.6 rounds to 8, and with 5 crew on the
            // current ship the result is 5.
            int crewCount = Mathf.RoundToInt(RewardManager.CalcUpgrade(UpgradeSlotType.Crew, playerShipData, player.ShipSaveStats));
            player.ShipSaveStats.CurrentCrew = Mathf.Min(crewCount, Account.Instance.CurrentShipSaveData.CurrentCrew);

            player.Save ();

			player.ResetAllMaterials ();

			if (OnItemPurchased != null) {
				OnItemPurchased (player);
			}

			// Clears the locked state only if the shown item is now unlocked.
			if (CurrentItem != null && CurrentItem.ShipSaveStats != null && CurrentItem.ShipSaveStats.Unlocked) {
				LockedEvent (false);
			}

			AnalyticsManager.CreateEvent("Shipyard", "Bought Ship " + player.Data.UIFriendlyName);

			// A bought ship is selected straight away and goes through the same inventory check as
			// a manual choice.
			SelectItem (index);
		}

		protected virtual void LockedEvent(bool value) {
			// Tutorial mode suppresses both lock events.
			if (IsTutorial)
				return;

			if (ItemUnlocked != null) {
				ItemUnlocked.Invoke (!value);
			}

			if (Itemlocked != null) {
				Itemlocked.Invoke (value);
			}
		}

		private void HubEvents_OnOpenUpgradePage() {
			if(UseEquipmentUpgrades) {
				if (UpgradeEquipment != null) {
					UpgradeEquipment.gameObject.SetActive (true);
					UpgradeOld.SetActive (false);
				}
			} else {
				if (HubMenuUpgrade != null) {
					HubMenuUpgrade.gameObject.SetActive (true);
					if (UpgradeOld != null) {
						UpgradeOld.SetActive (true);
					}
				}
			}
		}

		public override void MenuOpen() {
			// After a hub visit this shows the account's ship, and otherwise the last browsed
			// index. The upgrade panel is hidden on every open.
			int index = Database.Instance.GetShipIndex(Account.Instance.CurrentShipId.Property, true);

            ShowItem (_reset ? index : _currentItemIndex);

			if (ResetFocusPoint) {
				ResetFocus ();
			}
			if(HubMenuUpgrade != null)
			{
				HubMenuUpgrade.gameObject.SetActive(false);
			}
		}

		public virtual void SelectItem(int index) {
            // The index is stored because TransferInventory may stop at a Yes/No prompt and
            // continue later in DiscardInventoryRemainder.
            indexToSelect = index;
            TransferInventory();
		}

        /// <summary>
        /// Collect excess inventory if new ship has less inventory space
        /// </summary>
        private void TransferInventory() {
	        // Nothing is selected until Items exists.
	        if (Items == null) 
                return;
            
            GaragePlayer item = GetItem(indexToSelect);

			// Capacity test: the slots the current cargo needs at the new ship's cargo stat,
			// compared with its rounded inventory space.
			float cargoStats = RewardManager.CalcUpgrade (UpgradeSlotType.Cargo, item.PlayerShipData, item.ShipSaveStats);
			float calcInventorySpace = Mathf.RoundToInt (Database.Instance.GlobalStats.ShipInventorySpace.Lerp (item.PlayerShipData.InventorySpace));

            List<InventoryItem> shipInventory = InventoryBehaviour.GetItemValues(Account.Instance.ShipInventory.Property);
            if (InventoryBehaviour.GetSlotCountNeeded(shipInventory,cargoStats) > calcInventorySpace)
            {
                List<InventoryItem> discardedShipInventory = new List<InventoryItem>();
                int slotCount = shipInventory.Count;
                int stackSize = Account.Instance.WarehouseStackSize.Property;

                // This pass only measures. For each stack it records the amount the hub inventory
                // cannot take, which would have to stay aboard.
                for (int i = 0; i < slotCount; i++)
                {
                    InventoryItem itemValues = shipInventory[i];
                    int remainingSpace = InventoryBehaviour.GetAvailableSpaceLeft(Account.Instance.HubInventory.Property, itemValues.Type, false, stackSize, 0);
                    if (remainingSpace < itemValues.Amount)
                    {
                        discardedShipInventory.Add(new InventoryItem(itemValues.Type, itemValues.Amount - remainingSpace));
                    }
                }

                int newSlotCount = InventoryBehaviour.GetSlotCountNeeded(discardedShipInventory,cargoStats);
                // If even that remainder needs more slots than the new ship has, the player is
                // asked. Yes calls DiscardInventoryRemainder, and no ship is selected here.
                if (newSlotCount > calcInventorySpace)
                {
                    MenuManager.Instance.MessageBox(ScriptLocalization.Get("Hub/Your current ship's inventory is too big to transfer to the newly selected ship, would you like to discard it?"), ScriptLocalization.Get("Hub/Transfer Warning"), MessageType.YesNo, DiscardInventoryRemainder);
                    return;
                }
                
                // Otherwise each stack moves into the hub inventory as far as it fits, and the
                // rest stays aboard.
                for (int i = 0; i < slotCount; i++)
                {
                    InventoryItem itemValues = shipInventory[i];
                    bool addedInventoryItem;
                    int leftOver; 
                    InventoryBehaviour.AddInventoryItem(Account.Instance.HubInventory.Property, itemValues.Type, (int) itemValues.Amount,stackSize, false,0, out addedInventoryItem,out leftOver);
                    // Amount minus leftOver is the part the hub accepted. Example: 30 of a type
                    // with 10 left over deducts 20.
                    InventoryBehaviour.DeductInventoryItem(Account.Instance.ShipInventory.Property, itemValues.Type, (int) (itemValues.Amount - leftOver), true);
                }
            }
            
            SelectItem (indexToSelect, item);
        }

        /// <summary>
        /// Handles Yes on the prompt. It empties the ship into the hub inventory, then reloads the
        /// new ship with what did not fit until a stack fails to fit, and finishes the pending
        /// selection.
        /// </summary>
        public void DiscardInventoryRemainder()
		{
            int slotCount = Account.Instance.ShipInventory.Property.Count;
            int stackSize = Account.Instance.WarehouseStackSize.Property;

            InventoryItem itemValues;
            // A copy is needed because the live ship list is cleared below; the copy keeps what
            // the hub did not accept.
            List<InventoryItem> copyShipInventory = new List<InventoryItem>();

            for (int i = 0; i < slotCount; i++)
            {
                itemValues = Account.Instance.ShipInventory.Property[i];
                copyShipInventory.Add(new InventoryItem(itemValues.Type, itemValues.Amount));                
            }
            
            for (int i = 0; i < slotCount; i++)
            {
                itemValues = Account.Instance.ShipInventory.Property[i];
                bool addedInventoryItem;
                int leftOver; 
                InventoryBehaviour.AddInventoryItem(Account.Instance.HubInventory.Property, itemValues.Type, (int) itemValues.Amount,stackSize, false,0 ,out addedInventoryItem,out leftOver);
                InventoryBehaviour.DeductInventoryItem(copyShipInventory, itemValues.Type, (int)itemValues.Amount - leftOver, true);           
            }
            Account.Instance.ShipInventory.Property.Clear();
            
            GaragePlayer garagePlayer = GetItem(indexToSelect);
            // The cargo stat is truncated to int here, where TransferInventory keeps it as a
            // float.
            int cargoStats = (int)RewardManager.CalcUpgrade(UpgradeSlotType.Cargo, garagePlayer.PlayerShipData, garagePlayer.ShipSaveStats);
            int calcInventorySpace = Mathf.RoundToInt(Database.Instance.GlobalStats.ShipInventorySpace.Lerp(garagePlayer.PlayerShipData.InventorySpace));

            slotCount = copyShipInventory.Count;

            // Refills from the end of the copy backwards. The first stack that cannot be added
            // stops the loop, so stacks before it in the copy are not re-added.
            for (int i = slotCount - 1; i >= 0; i--)
            {
                itemValues = copyShipInventory[i];
                bool addedInventoryItem;
                int leftOver; 
                InventoryBehaviour.AddInventoryItem(Account.Instance.ShipInventory.Property, itemValues.Type, (int)itemValues.Amount, cargoStats, true, calcInventorySpace, out addedInventoryItem, out leftOver);
                if (!addedInventoryItem)
                {
                    break;
                }				   
            }
            SelectItem (indexToSelect, garagePlayer);
        }
			
		/// <summary>
		/// Commits the choice to Account: save stats, ship data and id. It then reapplies the cargo
		/// weight limit, rounded up, before the base highlight.
		/// </summary>
		protected virtual void SelectItem(int index, GaragePlayer garagePlayer) {
			Account.Instance.CurrentShipSaveData = garagePlayer.ShipSaveStats;
			Account.Instance.CurrentPlayerShipData = garagePlayer.PlayerShipData;
			Account.Instance.CurrentShipId.Property = _shipIds[index];

			InventoryBehaviour.HandleWeightChange (Account.Instance.ShipInventory.Property, Mathf.CeilToInt (Account.Instance.GetShipUpgradeStats (UpgradeSlotType.Cargo)), true, Account.Instance.GetShipInventorySpace ());
			SelectItem (index, true, true);
		}
	}

	/// <summary>
	/// Serializable so UnityEvent&lt;bool&gt; fields such as ItemUnlocked appear in the inspector.
	/// </summary>
	[System.Serializable]
	public class BoolEvent : UnityEvent<bool> {
	}
}
