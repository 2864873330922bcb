/*
 * Fills the defeated ship's inventory from the current enemy's cargo and turns any cargo entries
 * of type None into a gold reward, clearing those slots. It registers itself as the warehouse
 * inventory on Start and writes nothing back to account data.
 */
using UnityEngine;

public class DefeatedShipInventory : ShipInventory
{
    /// <summary>
    /// Initialize adds to this value without resetting it, so any inspector value or earlier total
    /// is kept.
    /// </summary>
    public int GoldReward;

    bool succes = false;
    int amount;
    // Use this for initialization
    protected override void Start()
    {
        WarehouseEvents.RegisterWarehouseInventory(this);
    }

    // Registered once from Start, it stays registered while hidden and leaves the registry when
    // destroyed, e.g. when the battle scene is left.
    private void OnDestroy()
    {
        WarehouseEvents.UnregisterWarehouseInventory(this);
    }

    public override void Initialize(InventoryItem[] items)
    {
        // With no current enemy, the items passed in are used unchanged.
        if (PlayerData.CurrentEnemy != null)
        {
            items = PlayerData.CurrentEnemy.Cargo;
        }

        base.Initialize(items);

        for (int i = 0; i < InventorySlots.Count; i++)
        {
            // Slots of type None hold gold; for example, a slot with 25 adds 25 to GoldReward and
            // becomes a free slot.
            if ((int)InventorySlots[i].Type == (int)ItemType.None)
            {
                GoldReward += InventorySlots[i].CurrentAmount;
                InventorySlots[i].ResetSlot();
                FreeSlots.Add(InventorySlots[i]);
            }
        }

        for (int i = 0; i < curItems.Count; i++)
        {
            if ((int)curItems[i].Type == (int)ItemType.None)
            {
                curItems.RemoveAt(i);
                // Stepping back keeps the element that shifted into index i from being skipped
                // after RemoveAt.
                i--;
            }
        }

        RedrawSlots();
    }

    public override int GetAvailableSpaceLeft(ItemType item)
    {
        return InventoryBehaviour.GetAvailableSpaceLeft(curItems, item, true, maxWeight, shipInventorySpace);
    }

    public override void SetAccountData ()
    {
        //do nothing
    }
}
