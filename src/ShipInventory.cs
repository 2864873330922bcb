/*
 * Ship cargo inventory built from instantiated slots, with the visible slot count and the weight
 * cap taken from the player's Account upgrades. It announces itself through WarehouseEvents when
 * enabled. Its item edits go through InventoryBehaviour with the ship's slot count as a limit and
 * redraw after each change. SetAccountData writes the item list back to Account.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipInventory : Inventory
{
    [SerializeField]
    GameObject SlotPrefab;

    [SerializeField]
    RectTransform SlotParent;

    bool uiInit;

    /// <summary>
    /// Empty slots collected after Initialize; FindSlot hands them out one at a time.
    /// </summary>
    protected List<InventorySlot> FreeSlots = new List<InventorySlot>();

    InventorySlot lastSlot;

    protected int shipInventorySpace;
    protected override void OnEnable()
    {
        base.OnEnable();

        WarehouseEvents.RegisterShipInventory(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        WarehouseEvents.UnregisterShipInventory(this);     
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// The weight cap is the cargo upgrade rounded up, so 12.2 gives 13. Only the slots missing up
    /// to the global maximum are instantiated, so repeated calls add no duplicates.
    /// </summary>
    public override void Initialize(InventoryItem[] items)
    {
        int weight = Mathf.CeilToInt(WelbeVel.Singleton<Account>.Instance.GetShipUpgradeStats(UpgradeSlotType.Cargo));
        shipInventorySpace = WelbeVel.Singleton<Account>.Instance.GetShipInventorySpace();

        maxWeight = weight;

        for (int i = InventorySlots.Count; i < WelbeVel.Singleton<Database>.Instance.GlobalStats.ShipInventorySpace.Max; i++)
        {
            GameObject slot = Instantiate(SlotPrefab, SlotParent, false);
            InventorySlots.Add(slot.GetComponent<InventorySlot>());
        }

        SetActiveSlots();
        
        base.Initialize(items);

        FreeSlots = InventorySlots.FindAll(x => x.Type == ItemType.None);

        for (int i = 0, count = FreeSlots.Count; i < count; i++)
        {
            FreeSlots[i].ResetSlot();
        }
    }

    /// <summary>
    /// Slot i is active only when i is below the account's space, so a space of 6 shows slots 0 to
    /// 5.
    /// </summary>
    void SetActiveSlots()
    {
        int spacesCount = WelbeVel.Singleton<Account>.Instance.GetShipInventorySpace();

        for (int i = 0; i < InventorySlots.Count; i++)
        {
            if (InventorySlots[i] != null)
            {
                InventorySlots[i].gameObject.SetActive(i < spacesCount);
            }
        }
    }

    /// <summary>
    /// Redraws whenever anything went in: on full success, or when amountBack is below the
    /// requested amount.
    /// </summary>
    public override void ReceiveItem(ItemType item, int amount, out bool success, out int amountBack)
    {
        InventoryBehaviour.AddInventoryItem(curItems, item, amount, maxWeight, true, shipInventorySpace, out success, out amountBack);

        if(success || amountBack < amount)
        {
            RedrawSlots();
        }
    }

    public override void DeductAmount(InventoryItem type, int amount)
    {
        InventorySlot slot = FindSlot(type.Type);
        DeductAmount(type, slot, amount);
    }

    /// <summary>
    /// Works on the item list by type; the slot argument is not used.
    /// </summary>
    public override void DeductAmount(InventoryItem type, InventorySlot slot, int amount)
    {
        InventoryBehaviour.DeductInventoryItem(curItems, type.Type, amount, true);
        RedrawSlots();
    }

    public override void OnSlotClick(InventorySlot slot)
    {
        base.OnSlotClick(slot);
    }

    /// <summary>
    /// Returns the base slot for the type unless it is missing or full. In that case the first free
    /// slot is taken out of FreeSlots, or null is returned when none are left.
    /// </summary>
    protected override InventorySlot FindSlot(ItemType item)
    {
        InventorySlot slot = base.FindSlot(item);

        if (slot == null || slot.CurrentAmount == slot.MaxAmount)
        {
            if (FreeSlots.Count > 0)
            {
                InventorySlot ret = FreeSlots[0];
                FreeSlots.Remove(ret);

                return ret;
            }
            else
            {
                slot = null;
            }
        }

        return slot;
    }

    public override int GetAvailableSpaceLeft(ItemType item)
    {
        return InventoryBehaviour.GetAvailableSpaceLeft(curItems, item, true, maxWeight, shipInventorySpace);
    }

    public override int GetMaxSlotsCount()
    {
        return shipInventorySpace;
    }

    public override void SetAccountData()
    {
        WelbeVel.Singleton<Account>.Instance.ShipInventory.Property = this.curItems;
    }

}
