/*
 * Turns the buy page into a selling screen. Pending amounts in _inventoryItems become quantities
 * to sell, the totals describe what stays in the inventory, and the action pays hard currency and
 * deducts the stock. Prices come from the sell tab but caps come from the buy tab, so both tabs
 * must be loaded before rows are filled. The base refresh path (MenuUpdate, UpdateList,
 * CalcAllAmounts, SetListdata) is reused with overrides that subtract pending amounts instead of
 * adding them. Rows are never locked, and the selected-item widget reports no owned amount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Analytics;

namespace WelbeVel.Hub
{
	public class MarketSellPage : MarketBuyPage
	{
		/// <summary>
		/// The buy tab supplies each item's MaxStackSize, while prices come from the sell tab held
		/// in _marketTab.
		/// </summary>
		protected MarketBuyTab _marketBuyTab;

		/// <summary>
		/// Differs from the base refresh by loading both tabs and by passing true for forceUnlock
		/// to UpdateList.
		/// </summary>
		protected override void MenuUpdate()
		{
			_marketTab                   = MenuData.GetMenuTab<MarketSellTab>();
			_marketBuyTab                = MenuData.GetMenuTab<MarketBuyTab>();
			if (ToggleGroup != null)
				_currentInventoryType    = (InventoryType)ToggleGroup.SelectedIndex;
			_currentInventoryItems       = Account.Instance.GetInventoryItem(_currentInventoryType);
			_maxShipCargo                = Mathf.CeilToInt(Account.Instance.GetShipUpgradeStats(UpgradeSlotType.Cargo));
			_maxShipInventory            = Account.Instance.GetShipInventorySpace();
			_maxStackSize                = _maxShipInventory * _maxShipCargo;
			if (ToggleGroup != null)
				OnSelectedToggleGroup(ToggleGroup.SelectedIndex);
			if (_marketTab != null && !_lockUpdateList)
			{
				UpdateList(true);
			}
			_resetAmount = false;
		}

		/// <summary>
		/// Differs from the base handler in that the item total drops by the delta because selling
		/// removes units, while the cost still rises and so reads as the payout. Slots come from
		/// the overridden GetAvailableSlots.
		/// </summary>
		protected override void OnItemChange(int amount, ItemType ItemType)
		{
			InventoryItem inventoryItem = Array.Find(_inventoryItems, a => a.Type == ItemType);
			ItemStats itemStats         = Array.Find(Database.Instance.GlobalStats.ItemStats, x => x.ItemType == ItemType);
			MarketBuyTab.MarketItem item = _marketTab.GetMarketItem(ItemType);
			int itemPrice               = Mathf.RoundToInt(itemStats.BuyPrice * item.Multiplier);
			inventoryItem.Amount       += amount;
			_totalCost                 += itemPrice * amount;
			_totalItems                -= amount;
			_totalSlots                 = GetAvailableSlots();
			_marketResourceItems[_currentSelected].SetAddAmount(Mathf.RoundToInt(inventoryItem.Amount), false);
			UpdateBuyButton();
			UpdateShipTxt();
		}

		/// <summary>
		/// Unlike in the base, rows are always unlocked, and the per-item hub cap uses the buy
		/// tab's MaxStackSize.
		/// </summary>
		protected override void SetListdata(MarketResourceItem item, int index)
		{
			ItemStats itemStats                    = item.Stats;
			MarketBuyTab.MarketItem marketItem     = _marketTab.GetMarketItem(itemStats.ItemType);
			MarketBuyTab.MarketItem marketBuyItem  = _marketBuyTab.GetMarketItem(itemStats.ItemType);
			MarketResourceItem.StateType stateType = MarketResourceItem.StateType.UnLocked;
			int itemPrice                          = Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier);
			int itemAmount                         = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, itemStats.ItemType));
			int maxAmount                          = (_currentInventoryType == InventoryType.HubInventory) ? Mathf.RoundToInt(Account.Instance.WarehouseStackSize.Property * marketBuyItem.MaxStackSize) : _maxStackSize;
			int addAmount                          = Mathf.RoundToInt(Array.Find(_inventoryItems, x => x.Type == itemStats.ItemType).Amount);
			item.SetState(stateType);
			item.SetMaxAmount(maxAmount);
			item.SetCurrentAmount(itemAmount);
			item.SetAddAmount(addAmount);
			item.SetPrice(itemPrice);
		}

		/// <summary>
		/// Handles the highlight itself: the previous row, if any (-1 means none), returns to
		/// UnLocked and the new row becomes Selected. The widget gets 0 as its owned amount and the
		/// pending sale amount as its Amount.
		/// </summary>
		protected override void OnSelect(int index, bool forceUpdate = false)
		{
			if ((index == _currentSelected && !forceUpdate) || _marketResourceItems.Count == 0) return;
			if(_currentSelected > -1 && _currentSelected != index)
			{
				_marketResourceItems[_currentSelected].SetState(MarketResourceItem.StateType.UnLocked);
			}
			_marketResourceItems[index].SetState(MarketResourceItem.StateType.Selected);
			_currentSelected = index;
			MarketResourceItem marketResoruceItem  = _marketResourceItems[index];
			ItemStats itemStats                    = marketResoruceItem.Stats;
			Database.Item item                     = Database.Instance.GetItem(itemStats.ItemType);
			MarketBuyTab.MarketItem marketItem     = _marketTab.GetMarketItem(itemStats.ItemType);
			MarketBuyTab.MarketItem marketBuyItem  = _marketBuyTab.GetMarketItem(itemStats.ItemType);
			int itemPrice                          = Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier);
			int itemAmount                         = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, itemStats.ItemType));
			int maxAmount                          = (_currentInventoryType == InventoryType.HubInventory) ? Mathf.RoundToInt(Account.Instance.WarehouseStackSize.Property * marketBuyItem.MaxStackSize) : _maxStackSize;
			int ownedAmount                        = Mathf.RoundToInt(Array.Find(_inventoryItems, x => x.Type == itemStats.ItemType).Amount);
			if (item != null)
			{
				MarketCurrentItem.SetIcon(item.Icon);
			}
			MarketCurrentItem.ItemType = itemStats.ItemType;
			MarketCurrentItem.SetPrice(itemPrice);
			MarketCurrentItem.SetName(itemStats.ItemType);
			MarketCurrentItem.SetMaxAmount(maxAmount);
			MarketCurrentItem.SetOwnedAmount(0);
			MarketCurrentItem.Amount   = ownedAmount;
		}

		/// <summary>
		/// Pays out before stock is removed; CalcAllAmounts first clamps the amounts to owned stock.
		/// </summary>
		protected override void OnClickBuy()
		{
			_lockUpdateList = true;
			CalcAllAmounts();
			Account.Instance.HardCurrencyProperty.AddCurrency(_totalCost, BuyButton.transform.position);
			// Every type with stock or a pending amount raises an analytics event bucketed by the
			// pending amount. Stock is deducted only when the rounded pending amount is positive,
			// with the last argument true for the ship inventory.
			for (int i = 0; i < _inventoryItems.Length; i++)
			{
				InventoryItem item = _inventoryItems[i];
				float amount = InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, item.Type);
				if (item.Amount + amount > 0)
				{
					AnalyticsManager.CreateEvent("Sell Produce", _inventoryItems[i].Type + GetNumberCategory(Mathf.RoundToInt(Mathf.Abs(item.Amount))));
				}
				if (Mathf.RoundToInt(Mathf.Abs(item.Amount)) > 0)
				{
					InventoryBehaviour.DeductInventoryItem(_currentInventoryItems, item.Type, Mathf.RoundToInt(Mathf.Abs(item.Amount)), _currentInventoryType == InventoryType.ShipInventory);
				}
				item.Amount = 0;
			}
			// Resetting before the refresh makes the list show zero pending amounts against the
			// reduced stock.
			_resetAmount = true;
			UpdateList(true);
			_lockUpdateList = false;
		}

		/// <summary>
		/// Counts slots for what will remain after the sale, held minus pending, with each type
		/// rounded up. Example: 50 held and 20 to sell leave 30 units, which take 2 slots at cargo
		/// 25.
		/// </summary>
		protected override int GetAvailableSlots()
		{
			int value = 0;
			foreach (InventoryItem inventoryItem in _inventoryItems)
			{
				int itemAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, inventoryItem.Type));
				value += CalcTotalSlots(Mathf.CeilToInt(itemAmount - inventoryItem.Amount));
			}
			return value;
		}

		/// <summary>
		/// Selling only frees capacity, so the button just needs a non-zero payout.
		/// </summary>
		protected override void UpdateBuyButton()
		{
			if(BuyButton != null)
			{
				BuyButton.Interactable = _totalCost > 0;
				if (BuyButton.Text != null)
					BuyButton.Text.text  = _totalCost.ToString();
			}
		}

		/// <summary>
		/// Clamps each pending sale to between 0 and the held stock, then totals what remains and
		/// the payout. Example: 40 held and 55 requested sells 40, leaves 0 and pays 40 × price.
		/// </summary>
		protected override void CalcAllAmounts()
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
				int itemPrice                         = Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier);
				if (inventoryItem != null)
				{
					inventoryItem.Amount   = Mathf.Clamp(inventoryItem.Amount, 0, Mathf.Max(itemAmount, 0));
					int remainingAmount    = Mathf.RoundToInt(itemAmount - inventoryItem.Amount);
					_totalItems           += remainingAmount;
					_totalSlots           += CalcTotalSlots(Mathf.CeilToInt(itemAmount - inventoryItem.Amount));
					_totalCost            += Mathf.RoundToInt(inventoryItem.Amount * itemPrice);
				}
			}
		}

		/// <summary>
		/// Draws the same bars as the base, but here they describe the hold after the sale.
		/// </summary>
		protected override void UpdateShipTxt()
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


		/// <summary>
		/// Keeps its own copy of the analytics buckets because the base method is private.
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

		#region  Event Callbacks
		/// <summary>
		/// Scroll lock handling matches the base.
		/// </summary>
		public override void HubEvents_OnMarketScrollLockUnactive()
		{
			if (Scroll != null)
				Scroll.enabled = true;
		}

		public override void HubEvents_OnMarketScrollLockActive()
		{
			if (Scroll != null)
				Scroll.enabled = false;
		}
		#endregion
	}
}
