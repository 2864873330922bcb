/*
 * A serializable pair of item type and amount. The amount is 0 unless given. The int constructor
 * stores it as a float, and the copy constructor copies both fields.
 */
using UnityEngine;

[System.Serializable]
public class InventoryItem
{
    public ItemType Type;
    public float Amount;

    public InventoryItem()
    {

    }

    public InventoryItem(ItemType _type)
    {
        Type = _type;
    }

    public InventoryItem(ItemType _type, int _amount)
    {
        Type = _type;
        Amount = _amount;
    }
    public InventoryItem(ItemType _type, float _amount)
    {
        Type = _type;
        Amount = _amount;
    }

    public InventoryItem(InventoryItem inventoryItem)
    {
        Type = inventoryItem.Type;
        Amount = inventoryItem.Amount;
    }
}
