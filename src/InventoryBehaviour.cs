/*
 * List extension helpers that keep an item list consistent under two storage models. In one model
 * each item type has a single entry capped at maxAmount. In the other, overflow stacks let a type
 * span several entries, with at most maxSlots entries in total. Most helpers first strip null
 * entries, then find entries by Type, and the overflow paths re-sort the list by type and then by
 * descending amount. Other helpers total the amounts per type, measure free capacity, rebuild
 * stacks after a cap change and build lists with a zero entry per type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class InventoryBehaviour
{
    /// <summary>
    /// Overload that discards the success flag and the leftover amount.
    /// </summary>
    public static void AddInventoryItem(this List<InventoryItem> items, ItemType type, int amount,
        int maxAmount, bool overflow, int maxSlots)
    {
        bool success;
        int amountLeft;
        AddInventoryItem(items, type, amount, maxAmount, overflow, maxSlots, out success, out amountLeft);
    }

    public static void AddInventoryItem(this List<InventoryItem> items, ItemType type, int amount,
        int maxAmount, bool overflow, int maxSlots, out bool success, out int amountLeft)
    {
        items.RemoveAll(x => x == null);
        if (!overflow)
        {
            InventoryItem curItem = items.Find(x => x != null && x.Type == type);
            if (curItem == null)
            {
                curItem = new InventoryItem(type);
                items.Add(curItem);
            }
            if (curItem.Amount + amount > maxAmount)
            {
                success = false;
                // Leftover is what did not fit: with Amount 8, maxAmount 10 and amount 5,
                // amountLeft is 5 - 2 = 3 and Amount becomes 10.
                amountLeft = amount - (maxAmount - (int)curItem.Amount);
                curItem.Amount = maxAmount;
            }
            else
            {
                curItem.Amount += amount;
                success = true;
                amountLeft = 0;
            }
        }
        else
        {
            // Overflow mode: first tops up existing stacks of this type in list order, skipping
            // full ones.
            var curItems = items.FindAll(x => x != null && x.Type == type);
            int curItemsCount = curItems.Count;

            amountLeft = amount;
            for (int i = 0; i < curItemsCount; i++)
            {
                InventoryItem CurItem = curItems[i];
                if (CurItem.Amount == maxAmount) continue;

                if (CurItem.Amount + amountLeft > maxAmount)
                {
                    amountLeft -= maxAmount - (int)CurItem.Amount;
                    CurItem.Amount = maxAmount;
                }
                else
                {
                    CurItem.Amount += amountLeft;
                    amountLeft = 0;
                    break;
                }
            }

            // The bound is fixed before the loop at free slots counted across all types; e.g.
            // maxSlots 5, 3 entries, cap 10 and 25 left adds two stacks of 10, leaving 5 unplaced
            // and success false.
            for (int i = maxSlots - items.Count; amountLeft > 0 && i > 0; i--)
            {
                InventoryItem newItem = new InventoryItem();
                newItem.Type = type;
                if (amountLeft <= maxAmount)
                {
                    newItem.Amount = amountLeft;
                    amountLeft = 0;
                }
                else
                {
                    newItem.Amount = maxAmount;
                    amountLeft -= maxAmount;
                }
                items.Add(newItem);
            }
            success = amountLeft == 0;

            //sort list
            items.Sort((x, y) =>
            {
                if (x == null) return 1;
                if (y == null) return -1;

                int value = x.Type.CompareTo(y.Type);
                if (value == 0)
                    value = x.Amount.CompareTo(y.Amount) * -1;
                return value;
            });
        }
    }

    public static void DeductInventoryItem(this List<InventoryItem> items, ItemType type, int amount, bool overflow = false)
    {
        items.RemoveAll(x => x == null);
        if (!overflow)
        {
            // Single-entry mode clamps at zero and keeps the entry; a type with no entry is
            // ignored.
            InventoryItem curItem = items.Find(x => x != null && x.Type == type);
            if (curItem != null)
            {
                curItem.Amount = Mathf.Max(curItem.Amount - amount, 0);
            }
        }
        else
        {
            var curItems = items.FindAll(x => x != null && x.Type == type);
            // Overflow mode drains the smallest stacks first, and a stack whose whole amount is
            // used up is removed from the list.
            curItems.Sort((x, y) =>
            {
                if (x == null) return 1;
                if (y == null) return -1;

                return x.Amount.CompareTo(y.Amount);
            });

            int curItemsCount = curItems.Count;
            int curAmount = amount;

            for (int i = 0; i < curItemsCount; i++)
            {
                InventoryItem CurItem = curItems[i];
                // Stacks 3 and 10 with 5 to deduct: the 3 stack is removed, leaving 2, then the 10
                // stack drops to 8; if every stack is used up, the rest is ignored.
                if (CurItem.Amount <= curAmount)
                {
                    curAmount -= (int)CurItem.Amount;
                    items.Remove(CurItem);
                    continue;
                }
                else
                {
                    CurItem.Amount -= curAmount;
                    curAmount = 0;
                    break;
                }
            }

            items.Sort((x, y) =>
            {
                if (x == null) return 1;
                if (y == null) return -1;

                int value = x.Type.CompareTo(y.Type);
                if (value == 0)
                    value = x.Amount.CompareTo(y.Amount) * -1;
                return value;
            });
        }
    }

    public static int GetAvailableSpaceLeft(this List<InventoryItem> items, ItemType type, bool overflow, int maxAmount, int maxSlots)
    {
        items.RemoveAll(x => x == null);
        if (!overflow)
        {
            InventoryItem curItem = items.Find(x => x != null && x.Type == type);
            // Free room is the cap minus the single entry's amount.
            return (int)(maxAmount - curItem.Amount);
        }
        else
        {
            // Counts the unused room in partly filled stacks of this type plus a full cap for each
            // unused slot; with cap 10, maxSlots 5, 3 entries and one stack at 4, the result is 2
            // * 10 + 6 = 26.
            var curItems = items.FindAll(x => x != null && x.Type == type && x.Amount < maxAmount);
            float availableAmount = 0;
            int curItemsCount = curItems.Count;
            //free space of slots not yet created
            availableAmount += (maxSlots - items.Count) * maxAmount;
            for (int i = 0; i < curItemsCount; i++)
            {
                InventoryItem CurItem = curItems[i];
                availableAmount += (maxAmount - CurItem.Amount);
            }
            return (int)availableAmount;
        }
    }

    public static List<InventoryItem> EmptyHubInventory()
    {
        List<InventoryItem> items = new List<InventoryItem>();
        // Starts at 1, so type value 0 gets no entry; each entry starts at amount 0.
        for (int i = 1, j = (int)ItemType.COUNT; i < j; i++)
        {
            items.Add(new InventoryItem((ItemType)i, 0));
        }
        return items;
    }

    public static List<InventoryItem> RepairWarehouseInventory(this List<InventoryItem> inventory)
    {
        //Verify all items in the warehouse, because new items were added
        for (int i = 0, j = (int)ItemType.COUNT; i < j; i++)
        {
            if (i == 0) continue;
            if (inventory.FindIndex(x => (int)x.Type == i) == -1)
            {
                inventory.Add(new InventoryItem((ItemType)i, 0));
            }
        }
        inventory.Sort((x, y) =>
        {
            if (x == null) return 1;
            if (y == null) return -1;

            int value = x.Type.CompareTo(y.Type);
            if (value == 0)
                value = x.Amount.CompareTo(y.Amount) * -1;
            return value;
        });
        return inventory;
    }

    public static float GetInventoryAmount(this List<InventoryItem> inventory, ItemType itemType)
    {
        inventory.RemoveAll(x => x == null);
        List<InventoryItem> curItems = inventory.FindAll(a => a != null && a.Type == itemType);
        if (curItems != null && curItems.Count > 0)
        {
            // Several stacks of one type are summed into a single total.
            if (curItems.Count == 1)
            {
                return curItems[0].Amount;
            }
            else
            {
                int curItemsCount = curItems.Count;
                float curAmount = 0;
                for (int i = 0; i < curItemsCount; i++)
                {
                    curAmount += curItems[i].Amount;
                }
                return curAmount;
            }
        }
        else
        {
            return 0;
        }
    }

    public static void HandleWeightChange(this List<InventoryItem> inventory, int maxAmount, bool overflow, int maxSlots)
    {
        inventory.RemoveAll(x => x == null);
        // Copies the entries, empties the list and re-adds each amount so stacks are rebuilt under
        // the new cap; whatever no longer fits is dropped.
        List<InventoryItem> oldItems = new List<InventoryItem>(inventory);
        inventory.Clear();

        int j = oldItems.Count;
        for (int i = 0; i < j; i++)
        {
            InventoryItem curItem = oldItems[i];
            AddInventoryItem(inventory, curItem.Type, (int)curItem.Amount, maxAmount, overflow, maxSlots);
        }
    }

    /// <summary>
    /// Merges stacks into one new entry per type holding their summed amount; the input entries are
    /// not changed.
    /// </summary>
    public static List<InventoryItem> GetItemValues(this List<InventoryItem> inventory)
    {
        inventory.RemoveAll(x => x == null);
        List<InventoryItem> itemValues = new List<InventoryItem>();
        int j = inventory.Count;
        for (int i = 0; i < j; i++)
        {
            InventoryItem curItem = inventory[i];
            InventoryItem existingItem = itemValues.Find(x => x != null && x.Type == curItem.Type);
            if (existingItem == null)
            {
                existingItem = new InventoryItem(curItem.Type, curItem.Amount);
                itemValues.Add(existingItem);
            }
            else
            {
                existingItem.Amount += curItem.Amount;
            }
        }
        return itemValues;
    }

    /// <summary>
    /// Counts the stacks needed as the ceiling of each amount over stackSize; 25 with stackSize 10
    /// needs 3, and an amount of 0 needs none.
    /// </summary>
    public static int GetSlotCountNeeded(List<InventoryItem> items, float stackSize)
    {
        items.RemoveAll(x => x == null);
        int slotCount = 0;

        int itemsCount = items.Count;
        float curitemSide = 0;

        for (int i = 0; i < itemsCount; i++)
        {
            InventoryItem curItem = items[i];
            curitemSide = curItem.Amount;
            while (curitemSide > 0)
            {
                slotCount++;
                curitemSide -= stackSize;
            }
        }
        return slotCount;
    }
}
