/*
 * Button handler that adds ten million hard currency and 200 of every inventory item type, except
 * None and COUNT, to the account's hub inventory.
 */
using UnityEngine;
using System;

public class GetLoodCheat : MonoBehaviour 
{
    private const int amountInventoryItem = 200;

	public GetLoodCheat () 
    {
	
	}

    public void OnClick()
    {
        WelbeVel.Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(10000000);

        var items = Enum.GetNames(typeof(ItemType));
        for (int i = 0; i < items.Length; i++)
        {
            var item = new InventoryItem((ItemType)i, amountInventoryItem);

            // The loop index is cast to ItemType, which assumes the enum values run from 0 in
            // declaration order; the two markers are skipped by name.
            if (items[i] == ItemType.None.ToString()) continue;
            if (items[i] == ItemType.COUNT.ToString()) continue;

            InventoryBehaviour.AddInventoryItem(
                WelbeVel.Singleton<Account>.Instance.HubInventory.Property,
                                        (ItemType)i, amountInventoryItem, amountInventoryItem, false, 100);
        };
    }
}
