/*
 * Base UI component for a scrollable inventory that shows a list of items in a fixed set of slot
 * components, matched one item per slot by index. Initialize gives each slot its callback, index
 * and capacity and stores the item list. RedrawSlots repaints the same slots from that stored
 * list, so Initialize must run first. Incoming items and deductions are passed to individual
 * slots, and slot clicks are raised again through OnSlotClicked. Subclasses fill InventorySlots
 * and maxWeight and implement SetAccountData.
 */
using GameSparks.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class Inventory : MonoBehaviour
{
    public event EventManager.GenericDelegate<InventorySlot> OnSlotClicked;
    protected List<InventorySlot> InventorySlots = new List<InventorySlot>();
    protected ScrollRect scrollRect;
    public InventoryType InventoryType;
    protected int maxWeight;
    [HideInInspector]
    public InventorySlot receivingSlot;

    /// <summary>
    /// Returns the live list, not a copy, so changes made through it affect this inventory.
    /// </summary>
    public List<InventorySlot> InventorySlotsClone { get { return InventorySlots; } }
    public int MaxWeight { get { return maxWeight; } }

    /// <summary>
    /// The same list that Initialize stores and RedrawSlots reads.
    /// </summary>
    public List<InventoryItem> GetItems { get { return curItems; } }

    protected List<InventoryItem> curItems;

    public abstract void SetAccountData();

    protected virtual void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    protected virtual void OnEnable()
    {

    }

    protected virtual void OnDisable()
    {
        // Scrolls back to the top so the view opens at the first slot next time.
        scrollRect.verticalNormalizedPosition = 1;
    }

    public virtual void Initialize(InventoryItem[] items)
    {
        int itemCount = items.Length;
        //loop trough slots
        for (int i = 0, j = InventorySlots.Count; i < j; i++)
        {
            InventorySlot curSlot = InventorySlots[i];
            curSlot.Callback = OnSlotClick;
            curSlot.IndexNum = i;
            curSlot.MaxAmount = maxWeight;
            if (i < itemCount)
            {
                curSlot.Initialize(items[i]);
            }
            else
            {
                curSlot.ResetSlot();
            }
        }

        // Copied into a new list, so later changes to curItems leave the caller's array untouched.
        curItems = items.ToList();
    }

    public virtual void RedrawSlots()
    {
        int j = InventorySlots.Count;
        int itemCount = curItems.Count;
        //loop trough slots
        for (int i = 0; i < j; i++)
        {
            InventorySlot curSlot = InventorySlots[i];
            if (i < itemCount)
            {
                curSlot.Initialize(curItems[i]);
            }
            else
            {
                curSlot.ResetSlot();
            }
        }
    }

    public virtual void ReceiveItem(ItemType item, int amount, out bool success, out int amountBack)
    {
        // Only the first slot whose Type matches is used; with none, the whole amount is returned
        // and success is false.
        receivingSlot = FindSlot(item);
        if (receivingSlot != null)
        {
            receivingSlot.ReceiveAmount(amount, out success, out amountBack);
        }
        else
        {
            success = false;
            amountBack = amount;
        }
    }

    public virtual void DeductAmount(InventoryItem type, int amount)
    {

    }

    public virtual void DeductAmount(InventoryItem type, InventorySlot slot, int amount)
    {
        bool empty = false;
        int allempty;
        // The slot's empty flag and remaining amount are not used here.
        slot.DeductAmount(amount, out empty, out allempty);
        slot.SetCapacity();
    }

    public virtual void OnSlotClick(InventorySlot inventorySlot)
    {
        if (OnSlotClicked != null)
            OnSlotClicked(inventorySlot);
    }

    public virtual int GetAvailableSpaceLeft(ItemType item)
    {
        // Logs and returns zero, so callers see no free space unless a subclass overrides this.
        Debug.LogError("This should be overridden");
        return 0;
    }

    protected virtual InventorySlot FindSlot(ItemType item)
    {
        return InventorySlots.Find(x => x.Type == item);
    }

    public virtual int GetMaxSlotsCount()
    {
        return 0;
    }
}
