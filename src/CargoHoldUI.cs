/*
 * Fills a pooled grid of inventory slots under Content from the current ship's inventory. OnEnable
 * subscribes to item-amount changes and current-ship changes, then redraws at once. Each redraw
 * hands out slots in order through GetHubResourceItem, which reuses or creates them. It then pads
 * with empty slots up to the ship's inventory space and hides any pooled slots left over.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Utility;

public class CargoHoldUI : MonoBehaviour
{
    public Transform Content;

    public InventorySlot InventorySlot;

    /// <summary>
    /// Pool of every slot created so far, in the order they were added. Unneeded slots are hidden
    /// rather than destroyed, so later redraws can reuse them.
    /// </summary>
    protected List<InventorySlot> _inventorySlot = new List<InventorySlot>();

    #region Class Functions
    /// <summary>
    /// Returns the pooled slot at index, or creates a new one under Content and appends it when the
    /// pool is too short. The slot is reset and shown in both cases.
    /// </summary>
    protected InventorySlot GetHubResourceItem(int index)
    {
        InventorySlot item = null;

        if (index < this._inventorySlot.Count)
        {
            item = this._inventorySlot[index];
        }
        else
        {
            item = Instantiate<InventorySlot>(this.InventorySlot, this.Content);
            UtilityFunctions.ResetLocalRectTransform((RectTransform)item.transform);
            this._inventorySlot.Add(item);
        }

        item.ResetSlot();
        item.gameObject.SetActive(true);

        return item;
    }

    protected virtual void OnEnable()
    {
        HubEvents.OnItemAmountChanged += HubEvents_OnItemAmountChanged;
        WelbeVel.Singleton<Account>.Instance.CurrentShipId.OnChanged += OnChanged;
        OnChanged();
    }

    protected virtual void OnDisable()
    {
        HubEvents.OnItemAmountChanged -= HubEvents_OnItemAmountChanged;
        WelbeVel.Singleton<Account>.Instance.CurrentShipId.OnChanged -= OnChanged;
    }

    private void HubEvents_OnItemAmountChanged(InventoryType item1, ItemType item2)
    {
        OnChanged();
    }

    protected virtual void OnChanged()
    {
        List<InventoryItem> allItems = WelbeVel.Singleton<Account>.Instance.ShipInventory.Property;
        // The cargo upgrade stat is rounded up, so 12.2 becomes 13. It becomes the MaxAmount of
        // every slot that holds a real item.
        int maxAmount = UnityEngine.Mathf.CeilToInt(WelbeVel.Singleton<Account>.Instance.GetShipUpgradeStats(UpgradeSlotType.Cargo));
        int index = 0;
        for (int count = 0; count < allItems.Count; count++)
        {
            InventoryItem item = allItems[count];

            // Placeholder types get no slot and do not advance index.
            if (item.Type == ItemType.COUNT || item.Type == ItemType.None)
            {
                continue;
            }

            InventorySlot cockpit = this.GetHubResourceItem(index);
            index++;

            cockpit.MaxAmount = maxAmount;
            cockpit.Initialize(item);
        }

        InventoryItem emptyItem = new InventoryItem();
        if (allItems.Count == 0)
        {
            InventorySlot cockpit = this.GetHubResourceItem(0);
            cockpit.Initialize(emptyItem);
        }

        // Example: 3 real items and 5 spaces leave index at 3, so slots 3 and 4 get the empty item
        // and any pooled slot from 5 up is hidden below.
        int maxSpace = WelbeVel.Singleton<Account>.Instance.GetShipInventorySpace();
        for (int cur = index; cur < maxSpace; cur++)
        {
            InventorySlot cockpit = this.GetHubResourceItem(index);
            index++;
            cockpit.Initialize(emptyItem);
        }

        for (int i = index; i < this._inventorySlot.Count; i++)
        {
            InventorySlot slot = this._inventorySlot[i];
            slot.gameObject.SetActive(false);
        }
    }
    #endregion
}
