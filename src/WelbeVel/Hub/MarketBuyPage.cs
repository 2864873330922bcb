/*
 * Runs a market buying screen. The player sets pending amounts per item type, and the page keeps
 * running totals of cost, items and ship slots, then charges hard currency and adds the items to
 * the chosen inventory. PageBase calls Init once and calls MenuUpdate on data, account and
 * language changes. MenuUpdate reloads capacities and calls UpdateList, which can zero pending
 * amounts, recomputes totals in CalcAllAmounts, refreshes rows through SetListdata and redraws the
 * button and capacity bars. Edits from the selected-item widget arrive in OnItemChange, which
 * adjusts the totals incrementally, while _lockUpdateList and _resetAmount control when a refresh
 * may rebuild or clear the pending amounts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using WelbeVel.UI;

namespace WelbeVel.Hub
{
	public class MarketBuyPage : MarketResourceList
	{
		public override string SaveID                        { get { return "MarketBuyPage"; } }

		[Header("Market Page")]
		public UIButton        BuyButton;
		public UIToggleGroup   ToggleGroup;
		public MarketCurrentItem   MarketCurrentItem;
		[Header("Sliders")]
		public Text            ShipHold;
		public Text            ShipSlots;

		public Image           ShipHoldImage;
		public Image           ShipSlotsImage;

		public Color           NormalColor = Color.white;
		public Color           FullColor = Color.red;
		[Space]
		public ScrollRect      Scroll;

		/// <summary>
		/// Pending amounts the player has chosen, one InventoryItem per item type, looked up by
		/// Type. Entries must be non-null because the Array.Find lambdas dereference each one.
		/// </summary>
		protected InventoryItem[]     _inventoryItems;
		protected InventoryType       _currentInventoryType;
		protected List<InventoryItem> _currentInventoryItems;
		/// <summary>
		/// In this page _totalItems and _totalSlots count what the inventory already holds plus the
		/// pending amounts, while _totalCost covers only the pending amounts.
		/// </summary>
		protected int                 _totalCost;
		protected int                 _totalItems;
		protected int                 _totalSlots;
		/// <summary>
		/// Whole ship hold capacity, set in MenuUpdate as inventory slots times per-slot cargo. It
		/// is also the per-item cap when the ship inventory is chosen.
		/// </summary>
		protected int                 _maxStackSize;
		protected int                 _maxShipCargo;
		protected int                 _maxShipInventory;

		/// <summary>
		/// Set while a purchase is applied, so MenuUpdate, which PageBase also runs on Account
		/// changes, skips UpdateList in the middle of it.
		/// </summary>
		protected bool                _lockUpdateList;
		/// <summary>
		/// When true, the next UpdateList zeroes all pending amounts, and MenuUpdate clears the
		/// flag after its refresh.
		/// </summary>
		protected bool                _resetAmount;

		[HideInInspector]
		public int TotalCost                  { get { return _totalCost; } }

		/// <summary>
		/// Runs once, from PageBase.SetMenuData, when the first non-null menu data arrives. It
		/// starts the pending amounts from the empty hub inventory and requests a reset for the
		/// first refresh.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			_inventoryItems = InventoryBehaviour.EmptyHubInventory().ToArray();
			_resetAmount    = true;
			MarketCurrentItem.OnChange += OnItemChange;
		}

		/// <summary>
		/// Listeners added here stay for the object's lifetime, unlike the event hooks in OnEnable,
		/// which are removed on disable.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			if (BuyButton != null)
			{
				BuyButton.onClick.AddListener(OnClickBuy);
			}

			MenuManager.Instance.OnMenuChanged += OnMenuChanged;
		}

		/// <summary>
		/// Removes the MenuManager subscription added in Awake.
		/// </summary>
		protected virtual void Destroyed()
		{
			MenuManager.Instance.OnMenuChanged -= OnMenuChanged;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			HubEvents.OnMarketScrollLockActive   += HubEvents_OnMarketScrollLockActive;
			HubEvents.OnMarketScrollLockUnactive += HubEvents_OnMarketScrollLockUnactive;
			if (ToggleGroup != null)
				ToggleGroup.OnSelected += OnSelectedToggleGroup;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			HubEvents.OnMarketScrollLockActive   -= HubEvents_OnMarketScrollLockActive;
			HubEvents.OnMarketScrollLockUnactive -= HubEvents_OnMarketScrollLockUnactive;
			if (ToggleGroup != null)
				ToggleGroup.OnSelected -= OnSelectedToggleGroup;
		}

		/// <summary>
		/// The toggle index is cast straight to InventoryType, so toggle order must match the enum
		/// order. Switching inventory reloads its contents and rebuilds the list, and pending
		/// amounts are kept unless a reset is flagged.
		/// </summary>
		protected virtual void OnSelectedToggleGroup(int value)
		{
			InventoryType inventoryType = (InventoryType)value;
			if (_currentInventoryType != inventoryType)
			{
				_currentInventoryType = inventoryType;
				_currentInventoryItems = Account.Instance.GetInventoryItem(_currentInventoryType);
				UpdateList(false);
			}
		}

		/// <summary>
		/// Returning to the menu named "Hub" selects the first toggle and flags a reset, so the
		/// next refresh clears the pending amounts.
		/// </summary>
		protected void OnMenuChanged(MenuInfo menuInfo)
		{
			if (menuInfo.Name == "Hub")
			{
				if (ToggleGroup != null)
					ToggleGroup.SetSelection(0);
				_resetAmount = true;
			}
		}

		/// <summary>
		/// Sets every existing pending amount to the given value. A null slot gets a fresh
		/// InventoryItem whose Type is its index cast to ItemType, so the array is expected in
		/// ItemType order.
		/// </summary>
		protected virtual void SetAllInventoryItems(int amount = 0)
		{
			for (int i = 0; i < _inventoryItems.Length; i++)
			{
				if (_inventoryItems[i] != null)
					_inventoryItems[i].Amount = amount;
				else
				{
					InventoryItem inventoryItem = new InventoryItem();
					inventoryItem.Type          = (ItemType)i;
					_inventoryItems[i]          = inventoryItem;
				}
			}
		}

		/// <summary>
		/// Capacities are re-read on every call. Example: 4 inventory slots and a cargo stat of
		/// 24.2 give _maxShipCargo 25 and _maxStackSize 100.
		/// </summary>
		protected override void MenuUpdate()
		{
			_marketTab                   = MenuData.GetMenuTab<MarketBuyTab>();
			if (ToggleGroup != null)
				_currentInventoryType    = (InventoryType)ToggleGroup.SelectedIndex;
			_currentInventoryItems       = Account.Instance.GetInventoryItem(_currentInventoryType);
			_maxShipCargo                = Mathf.CeilToInt(Account.Instance.GetShipUpgradeStats(UpgradeSlotType.Cargo));
			_maxShipInventory            = Account.Instance.GetShipInventorySpace();
			_maxStackSize                = _maxShipInventory * _maxShipCargo;
			if (ToggleGroup != null)
				OnSelectedToggleGroup(ToggleGroup.SelectedIndex);
			// The list is rebuilt only once the buy tab exists and no purchase is in progress.
			if (_marketTab != null && !_lockUpdateList)
			{
				UpdateList(false);
			}
			// A pending reset applies only to this refresh, so later refreshes keep the player's
			// amounts.
			_resetAmount = false;
		}
		/// <summary>
		/// Handles a delta from the selected-item widget by adding it to the matching pending
		/// amount and updating cost and item totals incrementally, while slots are recounted in
		/// full. Example: +5 units at price 18 raise _totalCost by 90. The row updated is
		/// _currentSelected, so the widget's item is expected to be the selected one.
		/// </summary>
		protected virtual void OnItemChange(int amount, ItemType ItemType)
		{
			InventoryItem inventoryItem = Array.Find(_inventoryItems, a => a.Type == ItemType);
			ItemStats itemStats         = Array.Find(Database.Instance.GlobalStats.ItemStats, x => x.ItemType == ItemType);
			MarketBuyTab.MarketItem item = _marketTab.GetMarketItem(ItemType);
			// The unit price is BuyPrice times the tab multiplier, rounded, so BuyPrice 12 with
			// multiplier 1.5 gives 18.
			int itemPrice               = Mathf.RoundToInt(itemStats.BuyPrice * item.Multiplier);
			inventoryItem.Amount       += amount;
			_totalCost                 += itemPrice * amount;
			_totalItems                += amount;
			_totalSlots                 = GetAvailableSlots();
			_marketResourceItems[_currentSelected].SetAddAmount(Mathf.RoundToInt(inventoryItem.Amount), false);
			UpdateBuyButton();
			UpdateShipTxt();
		}

		protected override void SetListdata(MarketResourceItem item, int index)
		{
			base.SetListdata(item, index);
			ItemStats itemStats  = item.Stats;
			MarketBuyTab.MarketItem marketItem = _marketTab.GetMarketItem(itemStats.ItemType);
			// A row is locked while its unlock level is above the menu level.
			MarketResourceItem.StateType stateType = marketItem.LockedLvl > MenuData.GetLevel() ? MarketResourceItem.StateType.Locked : MarketResourceItem.StateType.UnLocked;
			int itemPrice        = Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier);
			int itemAmount       = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, itemStats.ItemType));
			// In the hub inventory each item has its own cap, warehouse stack size times the
			// item's MaxStackSize, rounded. In the ship inventory every item shares the whole hold
			// capacity.
			int maxAmount        = (_currentInventoryType == InventoryType.HubInventory) ? Mathf.RoundToInt(Account.Instance.WarehouseStackSize.Property * marketItem.MaxStackSize) : _maxStackSize;
			int addAmount        = Mathf.RoundToInt(Array.Find(_inventoryItems, x => x.Type == itemStats.ItemType).Amount);
			item.SetState(stateType);
			item.SetMaxAmount(maxAmount);
			item.SetCurrentAmount(itemAmount);
			item.SetAddAmount(addAmount);
			item.SetPrice(itemPrice);
		}

		/// <summary>
		/// Ignores reselecting the current row unless forced, and does nothing on an empty list.
		/// Otherwise it loads the selected item's price, cap and stock into the MarketCurrentItem
		/// widget and assigns the row's pending amount to its Amount.
		/// </summary>
		protected override void OnSelect(int index, bool forceUpdate = false)
		{
			if ((index == _currentSelected && !forceUpdate) || _marketResourceItems.Count == 0) return;
			base.OnSelect(index, forceUpdate);
			MarketResourceItem marketResoruceItem = _marketResourceItems[index];
			ItemStats itemStats                   = marketResoruceItem.Stats;
			Database.Item item                    = Database.Instance.GetItem(itemStats.ItemType);
			MarketBuyTab.MarketItem marketItem    = _marketTab.GetMarketItem(itemStats.ItemType);
			int itemPrice                         = Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier);
			int itemAmount                        = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, itemStats.ItemType));
			int maxAmount                         = (_currentInventoryType == InventoryType.HubInventory) ? Mathf.RoundToInt(Account.Instance.WarehouseStackSize.Property * marketItem.MaxStackSize) : _maxStackSize;
			int ownedAmount                       = Mathf.RoundToInt(Array.Find(_inventoryItems, x => x.Type == itemStats.ItemType).Amount);
			if (item != null)
			{
				MarketCurrentItem.SetIcon(item.Icon);
			}
			MarketCurrentItem.ItemType = itemStats.ItemType;
			MarketCurrentItem.SetPrice(itemPrice);
			MarketCurrentItem.SetName(itemStats.ItemType);
			MarketCurrentItem.SetMaxAmount(maxAmount);
			MarketCurrentItem.SetOwnedAmount(itemAmount);
			MarketCurrentItem.Amount    = ownedAmount;
		}

		/// <summary>
		/// Recomputes all totals from scratch and clamps each pending amount so held plus pending
		/// never exceeds the item's cap. Example: cap 100, held 80, pending 30 makes pending 20,
		/// counts 100 items and costs 20 × price. A cap already below the held amount clamps
		/// pending to 0.
		/// </summary>
		protected virtual void CalcAllAmounts()
		{
			_totalSlots   = 0;
			_totalItems   = 0;
			_totalCost    = 0;
			for (int i = 0; i < _marketResourceItems.Count; i++)
			{
				MarketResourceItem marketResourceItem = _marketResourceItems[i];
				ItemStats itemStats                   = marketResourceItem.Stats;
				Database.Item item                    = Database.Instance.GetItem(itemStats.ItemType);
				int itemAmount                        = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, marketResourceItem.Stats.ItemType));
				InventoryItem inventoryItem           = Array.Find(_inventoryItems, a => a.Type == marketResourceItem.Stats.ItemType);
				MarketBuyTab.MarketItem marketItem    = _marketTab.GetMarketItem(marketResourceItem.Stats.ItemType);
				int maxAmount                         = (_currentInventoryType == InventoryType.HubInventory) ? Mathf.RoundToInt(Account.Instance.WarehouseStackSize.Property * marketItem.MaxStackSize) : _maxStackSize;
				int itemPrice                         = Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier);
				if (inventoryItem != null)
				{
					inventoryItem.Amount    = Mathf.Clamp(inventoryItem.Amount, 0, Mathf.Max(maxAmount - itemAmount, 0));
					int totalAmount         = Mathf.RoundToInt(inventoryItem.Amount + itemAmount);
					_totalItems            += totalAmount;
					_totalSlots            += CalcTotalSlots(totalAmount);
					_totalCost             += Mathf.RoundToInt(inventoryItem.Amount * itemPrice);
				}
			}
		}

		/// <summary>
		/// Converts an item count to ship slots, rounded up, and because _maxStackSize is slots
		/// times cargo this equals value divided by cargo. Example: 4 slots and stack 100 turn
		/// value 30 into 30/100×4 = 1.2, which rounds up to 2 slots, and 0 gives 0.
		/// </summary>
		protected virtual int CalcTotalSlots(int value)
		{
			return Mathf.CeilToInt(value / (float)_maxStackSize * _maxShipInventory);
		}

		/// <summary>
		/// Pending amounts must be reset and clamped before the base refresh reads them through
		/// SetListdata, and the totals must exist before the button and bars are drawn.
		/// </summary>
		protected override void UpdateList(bool forceUnlock = false)
		{
			if(_resetAmount)
				SetAllInventoryItems(0);
			CalcAllAmounts();
			base.UpdateList(forceUnlock);
			UpdateBuyButton();
			UpdateShipTxt();
		}

		/// <summary>
		/// For the ship, buying needs a non-zero cost with both the item total and the slot total
		/// within the ship's limits, while the hub only needs a non-zero cost. The label shows the
		/// total cost.
		/// </summary>
		protected virtual void UpdateBuyButton()
		{
			if (BuyButton != null)
			{
				if (_currentInventoryType == InventoryType.ShipInventory)
				{
					BuyButton.Interactable   = (_totalCost > 0) && (_totalItems <= _maxStackSize) && !(_totalSlots > _maxShipInventory);
				}
				else
				{
					BuyButton.Interactable   = (_totalCost > 0);
				}
				if (BuyButton.Text != null)
					BuyButton.Text.text      = _totalCost.ToString();
			}
		}

		/// <summary>
		/// Only when PurchaseItem returns true are pending amounts logged, added to the current
		/// inventory and zeroed, followed by one reset refresh. On a false return the pending
		/// amounts and totals stay as they were.
		/// </summary>
		protected virtual void OnClickBuy()
		{
			_lockUpdateList   = true;
			if (Account.Instance.HardCurrencyProperty.PurchaseItem(_totalCost, BuyButton.transform.position))
			{
				for (int i = 0; i < _inventoryItems.Length; i++)
				{
					if (_inventoryItems[i].Amount == 0)
						continue;
					AnalyticsManager.CreateEvent("Bought Produce", _inventoryItems[i].Type + GetNumberCategory(_inventoryItems[i].Amount));
					Account.Instance.AddInventoryItem(_currentInventoryType, _inventoryItems[i]);
					_inventoryItems[i].Amount = 0;
				}
				_resetAmount = true;
				UpdateList(false);
				_resetAmount = false;
			}
			_lockUpdateList = false;
		}

		/// <summary>
		/// Recounts slots for every item type from held plus pending amounts. Each type rounds up
		/// separately, so two types with 10 units each at cargo 25 take 2 slots, not 1.
		/// </summary>
		protected virtual int GetAvailableSlots()
		{
			int value = 0;
			foreach (InventoryItem inventoryItem in _inventoryItems)
			{
				int itemAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, inventoryItem.Type));
				value += CalcTotalSlots(Mathf.RoundToInt(inventoryItem.Amount + itemAmount));
			}
			return value;
		}

		/// <summary>
		/// Fill amounts are fractions of capacity and turn FullColor once a limit is exceeded. The
		/// bars show only for the ship inventory, while the texts always update.
		/// </summary>
		protected virtual void UpdateShipTxt()
		{
			if (ShipHoldImage)
			{
				ShipHoldImage.gameObject.SetActive(_currentInventoryType == InventoryType.ShipInventory);
				ShipHoldImage.fillAmount = _totalItems / (float)_maxStackSize;
				ShipHoldImage.color      = (_totalItems <= _maxStackSize) ? NormalColor : FullColor;
			}
			if (ShipHold)
			{
				ShipHold.text = _totalItems + "/" + _maxStackSize;
			}
			if (ShipSlotsImage)
			{
				ShipSlotsImage.gameObject.SetActive(_currentInventoryType == InventoryType.ShipInventory);
				ShipSlotsImage.fillAmount = _totalSlots / (float)_maxShipInventory;
				ShipSlotsImage.color      = _totalSlots <= _maxShipInventory ? NormalColor : FullColor;
			}
			if (ShipSlots)
			{
				ShipSlots.text = _totalSlots + "/" + _maxShipInventory;
			}
		}

		#region  Event Callbacks
		/// <summary>
		/// Scroll lock events switch the ScrollRect off while active and back on afterward.
		/// </summary>
		public virtual void HubEvents_OnMarketScrollLockUnactive()
		{
			if (Scroll != null)
				Scroll.enabled = true;
		}

		public virtual void HubEvents_OnMarketScrollLockActive()
		{
			if (Scroll != null)
				Scroll.enabled = false;
		}
		#endregion
		/// <summary>
		/// Buckets an amount into an analytics label, with a leading space that separates it from
		/// the item type it is appended to. Example: 30 gives " &lt;50" and 200 gives "&gt; 200".
		/// </summary>
		private string GetNumberCategory(float amount)
		{
			if (amount < 10)
				return " <10";
			else if (amount < 25)
				return " <25";
			else if (amount < 50)
				return " <50";
			else if (amount < 75)
				return " <75";
			else if (amount < 100)
				return " <100";
			else if (amount < 150)
				return " <150";
			else if (amount < 200)
				return " <200";
			else
				return "> 200";
		}
	}
}
