/*
 * Warehouse inventory built from five tier panels whose slots are joined into one list. Its stack
 * limit comes from Account. Item edits go through InventoryBehaviour with false and 0, where the
 * ship passes true and its slot count.
 */
using UnityEngine;

public class WarehouseInventory : Inventory
{
	[SerializeField]
	GameObject	WarehouseTierPrefab;

	[SerializeField]
	RectTransform	TierParent;

	const int TOTAL_TIERS = 5;

	bool uiInit;

	protected override void OnEnable()
	{
		base.OnEnable();

		WarehouseEvents.RegisterWarehouseInventory(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		WarehouseEvents.UnregisterWarehouseInventory(this);     
	}

	/// <summary>
	/// The tier UI is built only once. Slots are appended tier by tier in each tier's own order, so
	/// with 4 slots per tier, tier 2 starts at index 4.
	/// </summary>
	public override void Initialize(InventoryItem[] items)
	{
		if(uiInit == false)
		{
			InventorySlots.Clear();

			maxWeight = Account.Instance.WarehouseStackSize.Property;

			for (int i = 0; i < TOTAL_TIERS; i++)
			{
				WarehouseTierUI tier = Instantiate(WarehouseTierPrefab, TierParent, false).GetComponent<WarehouseTierUI>();
                tier.TierText.text = I2.Loc.ScriptLocalization.Get("General/Tier") + " " + (i + 1);
				
				tier.TierNumber = i + 1;
				for (int t = 0; t < tier.InventorySlots.Length; t++)
				{
					InventorySlots.Add(tier.InventorySlots[t]);
				}
			}

			uiInit = true;
		}

		base.Initialize(items);
	}

	public override void ReceiveItem(ItemType item, int amount, out bool success, out int amountBack)
	{
		InventoryBehaviour.AddInventoryItem (curItems, item, amount, maxWeight, false, 0, out success, out amountBack);

		if(success || amountBack < amount)
		{
			RedrawSlots ();
		}
	}

	public override void DeductAmount(InventoryItem type, int amount)
	{
		InventoryBehaviour.DeductInventoryItem(curItems, type.Type, amount, false);
		RedrawSlots ();
	}

	/// <summary>
	/// Same as the other overload; the slot argument is not used.
	/// </summary>
	public override void DeductAmount(InventoryItem type, InventorySlot slot, int amount)
	{
		InventoryBehaviour.DeductInventoryItem(curItems, type.Type, amount, false);
		RedrawSlots ();
	}

	public override int GetAvailableSpaceLeft(ItemType item)
	{
		return InventoryBehaviour.GetAvailableSpaceLeft (curItems, item, false, maxWeight, 0);
	}

	public override void SetAccountData()
	{
		Account.Instance.HubInventory.Property = this.curItems;
	}
}
