/*
 * Drives the transfer dialog between the ship hold and the warehouse, plus two bulk moves that
 * skip the dialog. The two Inventory components announce themselves through WarehouseEvents, and
 * the register handlers fill them from Account data and hook their slot clicks. A slot click fixes
 * SourceInventory, DestinationInventory, transferSlot and remainingAmount, then opens the dialog.
 * The arrow, All and None buttons set TransferAmount, and DoTransfer or ThrowOverboard applies it,
 * writes the inventories back to Account and raises change events. OnTransferAllToWarehouse and
 * the boarding take-all handler reuse the same source and destination fields.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class InventoryTransfer : MonoBehaviour
{
    public Inventory ShipInventory;

    Inventory StoredShipInventory;

    public Inventory WarehouseInventory;

    public GameObject TransferScreen, ThrowOverboardScreen;

    public GlobalStats ItemStats;

    /// <summary>
    /// Amount chosen in the dialog. It is reset to 0 on every slot click, and the arrow buttons
    /// keep it within 0..remainingAmount.
    /// </summary>
    int TransferAmount;
    public bool disableThrowOverboard;

    InventoryItem TransferItem;

    InventoryItem LastTransferItem;

    public Slider Slider;

    public Text Amount;

    public Image CurrentSelectedIcon;

    public Text CurrentSelectedAmount;

    public Image CurrentSelectedCapacitySlider;

    public Text CurrentSelectedName;

    public Text TitleText;
    List<InventoryItem> HubInventoryClone = new List<InventoryItem>();

    List<InventorySlot> DefeatedShipInv = new List<InventorySlot>();

    bool ShowTransferScreen = false;

    /// <summary>
    /// Direction of the current move. Every slot click and bulk move overwrites both fields, so
    /// DoTransfer, TransferItemAmount and ThrowOverboard act on whichever inventories were chosen
    /// last.
    /// </summary>
    Inventory SourceInventory, DestinationInventory;

    InventorySlot transferSlot;

    int defeatedCrewTransferAmount, defeatedCrewTransferAmountMax;

    float PreTransferValue;

    ItemType selectedItem;

    /// <summary>
    /// Warehouse events are only heard while this object is enabled, so an inventory that registers
    /// while it is disabled is missed. The language event is held from Awake to OnDestroy instead.
    /// </summary>
    private void OnEnable()
    {
        if (gameObject.name == "TransferGoods")
        {
        }

        WarehouseEvents.OnRegisterShipInventory += OnRegisterShipInventory;
        WarehouseEvents.OnRegisterWarehouseInventory += OnRegisterWarehouseInventory;
        WarehouseEvents.OnUnregisterShipInventory += OnUnregisterShipInventory;
        WarehouseEvents.OnUnregisterWarehouseInventory += OnUnregisterWarehouseInventory;

        WarehouseEvents.OnTransferAllToWarehouse += OnTransferAllToWarehouse;

        WarehouseEvents.OnBoardingTakeAll += WarehouseEvents_OnBoardingTakeAll;
    }

    private void OnDisable()
    {
        WarehouseEvents.OnRegisterShipInventory -= OnRegisterShipInventory;
        WarehouseEvents.OnRegisterWarehouseInventory -= OnRegisterWarehouseInventory;

        WarehouseEvents.OnUnregisterShipInventory -= OnUnregisterShipInventory;
        WarehouseEvents.OnUnregisterWarehouseInventory -= OnUnregisterWarehouseInventory;

        WarehouseEvents.OnTransferAllToWarehouse -= OnTransferAllToWarehouse;

        WarehouseEvents.OnBoardingTakeAll -= WarehouseEvents_OnBoardingTakeAll;
    }

    void Awake()
    {
        selectedItem = ItemType.None;

        // With this flag set the panel is hidden here, and ship slot clicks never show it again.
        if (disableThrowOverboard)
        {
            ThrowOverboardScreen.SetActive(false);
        }

        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    private void OnDestroy()
    {
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }

    /// <summary>
    /// Raised from the ship inventory's OnEnable. It fills the inventory from the saved Account
    /// ship items and routes its slot clicks to the ship handler.
    /// </summary>
    void OnRegisterShipInventory(Inventory inventory)
    {
        ShipInventory = inventory;
        ShipInventory.Initialize(Account.Instance.ShipInventory.Property.ToArray());
        ShipInventory.OnSlotClicked += ShipInventory_OnSlotClicked;

        StoredShipInventory = ShipInventory;
    }

    void OnRegisterWarehouseInventory(Inventory inventory)
    {
        WarehouseInventory = inventory;
        WarehouseInventory.Initialize(Account.Instance.HubInventory.Property.ToArray());
        WarehouseInventory.OnSlotClicked += WarehouseInventory_OnSlotClicked;
    }

    /// <summary>
    /// Only the click hook is removed. ShipInventory keeps its reference until the next
    /// registration.
    /// </summary>
    void OnUnregisterShipInventory(Inventory inventory)
    {
        inventory.OnSlotClicked -= ShipInventory_OnSlotClicked;
    }

    void OnUnregisterWarehouseInventory(Inventory inventory)
    {
        inventory.OnSlotClicked -= WarehouseInventory_OnSlotClicked;
    }


    /// <summary>
    /// Refreshes the dialog header from the clicked slot: its current amount and capacity bar. With
    /// no slot it shows 40 and an empty bar. SetTransferImage reads TransferItem, so TransferItem
    /// must be set before this runs.
    /// </summary>
    public void TransferScreenUpdate()
    {
        if (transferSlot != null)
        {
            PreTransferValue = transferSlot.CurrentAmount;
            CurrentSelectedAmount.text = PreTransferValue.ToString();
            CurrentSelectedCapacitySlider.fillAmount = transferSlot.CapacitySlider.fillAmount;
        }
        else
        {
            PreTransferValue = 40;
            CurrentSelectedAmount.text = PreTransferValue.ToString();
            CurrentSelectedCapacitySlider.fillAmount = 0;

        }

        SetTransferImage();
    }
    /// <summary>
    /// Needs an item, a slot and a non-zero amount; otherwise it only closes the dialog. After the
    /// move both inventories are saved to Account and a change event is raised for each side,
    /// because either side can be the source.
    /// </summary>
    public void DoTransfer()
    {
        if (TransferItem != null && transferSlot != null && TransferAmount != 0)
        {
            TransferItemAmount(TransferItem, transferSlot, TransferAmount);

            WarehouseInventory.SetAccountData();
            ShipInventory.SetAccountData();

            HubEvents.ItemAmountChanged(InventoryType.HubInventory, TransferItem.Type);
            HubEvents.ItemAmountChanged(InventoryType.ShipInventory, TransferItem.Type);

            if (Account.Instance.OnChanged != null)
            {
                Account.Instance.OnChanged();
            }
        }

        CloseTransferScreen();
    }

    /// <summary>
    /// Adds to the destination first and then deducts from the source, so the source loses only
    /// what was accepted. Example: ask for 10; the destination reports no success and amountBack 3;
    /// so 10 - 3 = 7 is deducted.
    /// </summary>
    public void TransferItemAmount(InventoryItem item, InventorySlot slot, int amount)
    {
        bool success;
        int amountBack;

        DestinationInventory.ReceiveItem(item.Type, amount, out success, out amountBack);

        if (success)
        {
            SourceInventory.DeductAmount(item, slot, amount);
        }
        else
        {
            amount = amount -= amountBack;
            SourceInventory.DeductAmount(item, slot, amount);
        }
        ShowTransferScreen = false;
    }

    /// <summary>
    /// Moves as much as fits from WarehouseInventory into ShipInventory. Entries of type None are
    /// not moved: their amount is paid out as hard currency and then removed.
    /// </summary>
    void WarehouseEvents_OnBoardingTakeAll()
    {
        SourceInventory = WarehouseInventory;

        DestinationInventory = ShipInventory;

        // Walks a snapshot, so the count and indexes stay fixed while deductions change the
        // source's own list.
        List<InventoryItem> items = new List<InventoryItem>(SourceInventory.GetItems);

        int count = items.Count;
        int max = SourceInventory.MaxWeight;
        int maxSlots = SourceInventory.GetMaxSlotsCount();
        for (int i = 0; i < count; i++)
        {
            InventoryItem item = items[i];

            if (item.Type == ItemType.None)
            {
                AddCurrency((int)item.Amount);
                WarehouseInventory.DeductAmount(item, (int)item.Amount);
                WarehouseInventory.RedrawSlots();
                continue;
            }


            // Clamps each entry to both the ship's free room and its own amount. Free 50 with
            // amount 20 moves 20, free 5 moves 5, and free 0 skips the entry.
            int spaceLeft = ShipInventory.GetAvailableSpaceLeft(item.Type);

            if (spaceLeft > item.Amount)
            {
                spaceLeft = (int)item.Amount;
            }

            if (spaceLeft > 0)
            {
                // The slot is taken from the source's slot clone at the same index as the item, so
                // the item list and the slot clone are expected to line up.
                WarehouseInventory.DeductAmount(item, SourceInventory.InventorySlotsClone[i], spaceLeft);
                InventoryBehaviour.AddInventoryItem(ShipInventory.GetItems, item.Type, spaceLeft, max, true, maxSlots);
                ShipInventory.RedrawSlots();
                WarehouseInventory.RedrawSlots();
            }
        }
    }

    /// <summary>
    /// Pays out the slot's item as the per-item gold from ItemStats times amount. Each value is
    /// cast to int before multiplying, so 2.7 gold times 3.9 gives 2 * 3 = 6. The slot is reset
    /// before the payout. Without ItemStats it only logs.
    /// </summary>
    public void ConvertItemToCurrency(InventorySlot item, float amount)
    {
        if (ItemStats == null)
        {
            Debug.Log("InventroyTransfer: assign GlobalStats to ItemStats");
            return;
        }

        float amountOfGold = ItemStats.GetItemGoldStats(item.Type);
        item.ResetSlot();
        Account.Instance.HardCurrencyProperty.AddCurrency((int)amountOfGold * (int)amount, TransferScreen.transform.position);
    }

    /// <summary>
    /// Currency effects appear at the transfer screen's position.
    /// </summary>
    public void AddCurrency(int amount)
    {
        Account.Instance.HardCurrencyProperty.AddCurrency(amount, TransferScreen.transform.position);
    }

    void EventManager_OnRequestTranferScreen()
    {
        ShowTransferScreen = true;

        TransferScreen.SetActive(true);


        TransferScreenUpdate();
    }

    public void CloseTransferScreen()
    {
        ShowTransferScreen = false;

        TransferScreen.SetActive(false);
    }

    /// <summary>
    /// Starts a ship-to-warehouse move. remainingAmount is the smaller of the stack and the
    /// warehouse's free room for this type: 30 in the slot with room for 12 gives 12. The dialog
    /// opens even when that is 0, unlike the warehouse handler, and the throw-overboard panel is
    /// shown unless it is disabled.
    /// </summary>
    void ShipInventory_OnSlotClicked(InventorySlot slot)
    {
        // Empty slots and zero stacks do not open the dialog.
        if (slot.Type == ItemType.None || slot.CurrentAmount <= 0) return;

        TitleText.text = ScriptLocalization.Get("Inventory/TRANSFER TO WAREHOUSE");

        toWarehouse = true;
        transferSlot = slot;
        TransferItem = transferSlot.CurrentItem;

        SourceInventory = ShipInventory;
        DestinationInventory = WarehouseInventory;

        remainingAmount = transferSlot.CurrentAmount;
        int maxSpace = DestinationInventory.GetAvailableSpaceLeft(TransferItem.Type);

        if (maxSpace < remainingAmount)
        {
            remainingAmount = maxSpace;
        }

        if (!disableThrowOverboard)
        {
            ThrowOverboardScreen.SetActive(true);
        }

        SetInventory();
    }

    /// <summary>
    /// Starts a warehouse-to-ship move with the same cap, this time from the ship's free room.
    /// Hiding the throw-overboard panel means ThrowOverboard is only reachable after a ship slot
    /// click. Nothing opens when the ship has no room for the type.
    /// </summary>
    void WarehouseInventory_OnSlotClicked(InventorySlot slot)
    {
        if (slot.Type == ItemType.None || slot.CurrentAmount <= 0) return;

        TitleText.text = ScriptLocalization.Get("Inventory/TRANSFER TO SHIP");

        toWarehouse = false;
        transferSlot = slot;
        TransferItem = transferSlot.CurrentItem;

        SourceInventory = WarehouseInventory;
        DestinationInventory = ShipInventory;

        remainingAmount = transferSlot.CurrentAmount;
        int maxSpace = DestinationInventory.GetAvailableSpaceLeft(TransferItem.Type);

        if (maxSpace < remainingAmount)
        {
            remainingAmount = maxSpace;
        }

        ThrowOverboardScreen.SetActive(false);

        if (remainingAmount <= 0) return;

        SetInventory();
    }

    /// <summary>
    /// Moves everything that fits from ship to warehouse without the dialog. An inventory that has
    /// not registered is fetched through MissionMapEvents.
    /// </summary>
    void OnTransferAllToWarehouse()
    {
        if (ShipInventory == null)
        {
            ShipInventory = MissionMap.MissionMapEvents.RequestShipInventory();
        }

        if (WarehouseInventory == null)
        {
            WarehouseInventory = MissionMap.MissionMapEvents.RequestWarehouseInventory();
        }

        SourceInventory = ShipInventory;

        DestinationInventory = WarehouseInventory;

        List<InventoryItem> items = new List<InventoryItem>(SourceInventory.GetItems);

        int count = items.Count;
        int max = SourceInventory.MaxWeight;
        int maxSlots = SourceInventory.GetMaxSlotsCount();
        for (int i = 0; i < count; i++)
        {
            InventoryItem item = items[i];

            int spaceLeft = DestinationInventory.GetAvailableSpaceLeft(item.Type);

            if (spaceLeft > item.Amount)
            {
                spaceLeft = (int)item.Amount;
            }

            if (spaceLeft > 0)
            {
                // Deducts before receiving; the amount is already capped by GetAvailableSpaceLeft.
                SourceInventory.DeductAmount(item, spaceLeft);

                bool success;
                int amountBack;
                DestinationInventory.ReceiveItem(item.Type, spaceLeft, out success, out amountBack);

                SourceInventory.RedrawSlots();
                DestinationInventory.RedrawSlots();

                // Account data and change events are updated for each moved entry. OnChanged fires
                // once after the loop, even when nothing moved.
                WarehouseInventory.SetAccountData();
                ShipInventory.SetAccountData();

                HubEvents.ItemAmountChanged(InventoryType.HubInventory, item.Type);
                HubEvents.ItemAmountChanged(InventoryType.ShipInventory, item.Type);
            }
        }

        if (Account.Instance.OnChanged != null)
        {
            Account.Instance.OnChanged();
        }
    }

    /// <summary>
    /// Shared tail of both slot handlers: it clears the chosen amount, refreshes the label and
    /// header, then shows the dialog.
    /// </summary>
    void SetInventory()
    {
        TransferAmount = 0;
        SetTransferAmountLabel();

        TransferScreenUpdate();

        EventManager_OnRequestTranferScreen();
    }

    void SetTransferAmountLabel()
    {
        Amount.text = "x" + TransferAmount;
    }


    /// <summary>
    /// Removes the chosen amount straight from the source's items. ThrowOverboardScreen is only
    /// activated by ship slot clicks, so the source is the ship here, and only the ship side is
    /// announced.
    /// </summary>
    public void ThrowOverboard()
    {
        InventoryBehaviour.DeductInventoryItem(SourceInventory.GetItems, TransferItem.Type, TransferAmount, true);
        SourceInventory.RedrawSlots();
        SourceInventory.SetAccountData();
        HubEvents.ItemAmountChanged(InventoryType.ShipInventory, TransferItem.Type);
        if (Account.Instance.OnChanged != null)
        {
            Account.Instance.OnChanged();
        }
        CloseTransferScreen();
    }

    /// <summary>
    /// All takes the capped remainingAmount, not necessarily the whole stack.
    /// </summary>
    public void OnAllClick()
    {
        TransferAmount = remainingAmount;
        SetTransferAmountLabel();
    }

    public void OnNoneClick()
    {
        TransferAmount = 0;
        SetTransferAmountLabel();
    }

    public void OnArrowClick(int amount)
    {
        TransferAmount = Mathf.Clamp(TransferAmount + amount, 0, remainingAmount);
        SetTransferAmountLabel();
    }

    /// <summary>
    /// Holding an arrow repeats its step until OnArrowUp. The coroutine is started and stopped by
    /// name, so both calls must keep the same string.
    /// </summary>
    public void OnArrowDown(int amount)
    {
        targetAmount = amount;
        arrowDown = true;

        StartCoroutine("AddAmount");
    }

    /// <summary>
    /// The first repeat comes after 0.25 s of unscaled time, and each later wait is divided by 1.3
    /// down to a floor of 0.01 s: 0.25, 0.192, 0.148 and so on, reaching the floor after 13
    /// repeats. Unscaled time keeps it running while timeScale is 0.
    /// </summary>
    IEnumerator AddAmount()
    {
        float wait = 0.25f;
        while (true)
        {
            yield return new WaitForSecondsRealtime(wait);

            TransferAmount = Mathf.Clamp(TransferAmount + targetAmount, 0, remainingAmount);

            wait = Mathf.Max(wait / 1.3f, 0.01f);

            SetTransferAmountLabel();
        }
    }

    public void OnArrowUp(int amount)
    {
        arrowDown = false;
        targetAmount = 0;

        StopCoroutine("AddAmount");
    }

    /// <summary>
    /// Loads the icon and localized name for TransferItem from the Database. The icon is hidden
    /// when the entry has no sprite.
    /// </summary>
    void SetTransferImage()
    {
        Database.Item itemDb = Singleton<Database>.Instance.GetItem(TransferItem.Type);

        CurrentSelectedIcon.sprite = itemDb.Icon;
        CurrentSelectedIcon.enabled = CurrentSelectedIcon.sprite != null;

        CurrentSelectedName.text = ScriptLocalization.Get("Resources/" + itemDb.Name);

        selectedItem = TransferItem.Type;
    }

    /// <summary>
    /// The title key is rebuilt from toWarehouse so it matches the keys that the two slot handlers
    /// set.
    /// </summary>
    void OnLanguageChanged()
    {
        if (TransferItem != null)
        {
            Database.Item itemDb = Singleton<Database>.Instance.GetItem(TransferItem.Type);
            CurrentSelectedName.text = ScriptLocalization.Get("Resources/" + itemDb.Name);
        }

        TitleText.text = ScriptLocalization.Get("Inventory/TRANSFER TO " + (toWarehouse ? "WAREHOUSE" : "SHIP"));
    }

    int amountOfSteps;

    /// <summary>
    /// The most the current dialog may move: the smaller of the slot amount and the destination's
    /// room.
    /// </summary>
    int remainingAmount;

    int targetAmount;

    bool arrowDown = false;

    int dir;

    /// <summary>
    /// Set by the slot handlers; true for a ship-to-warehouse move.
    /// </summary>
    bool toWarehouse;
}
