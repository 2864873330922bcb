/*
 * Static hub of events linking inventory components, transfer screens and boarding actions. Each
 * raise method invokes its event only when it has subscribers, so raising with none attached does
 * nothing. Because the events are static, a subscriber stays referenced until it removes its
 * handler explicitly.
 */
using UnityEngine;


public class WarehouseEvents
{
	public static event EventManager.GenericDelegate<Inventory> OnRegisterWarehouseInventory;
	public static void RegisterWarehouseInventory(Inventory inventory)
	{
		if (OnRegisterWarehouseInventory != null)
		{
			OnRegisterWarehouseInventory(inventory);
		}
	}

	public static event EventManager.GenericDelegate<Inventory> OnRegisterShipInventory;
	public static void RegisterShipInventory(Inventory inventory)
	{
		if (OnRegisterShipInventory != null)
		{
			OnRegisterShipInventory(inventory);
		}
	}

	public static event EventManager.GenericDelegate<Inventory> OnUnregisterWarehouseInventory;
	public static void UnregisterWarehouseInventory(Inventory inventory)
	{
		if (OnUnregisterWarehouseInventory != null)
		{
			OnUnregisterWarehouseInventory(inventory);
		}
	}

	public static event EventManager.GenericDelegate<Inventory> OnUnregisterShipInventory;
	public static void UnregisterShipInventory(Inventory inventory)
	{
		if (OnUnregisterShipInventory != null)
		{
			OnUnregisterShipInventory(inventory);
		}
	}

	/// <summary>
	/// Carries two counts, crew and maxCrew, in that order.
	/// </summary>
	public static event EventManager.GenericDoubleDelegate<int, int> OnBoardingDefeatedCrewTransferAmount;
	public static void BoardingDefeatedCrewTransferAmount(int crew, int maxCrew)
	{
		if (OnBoardingDefeatedCrewTransferAmount != null)
		{
			OnBoardingDefeatedCrewTransferAmount(crew, maxCrew);
		}
	}

	public static event EventManager.GenericDelegate<int> OnBoardingPlayerCrewTransferAmount;
	public static void BoardingPlayerCrewTransferAmount(int crew)
	{
		if (OnBoardingPlayerCrewTransferAmount != null)
		{
			OnBoardingPlayerCrewTransferAmount(crew);
		}
	}

	public static event EventManager.Event OnBoardingTakeAll;
	public static void BoardingTakeAll()
	{
		if (OnBoardingTakeAll != null)
		{
			OnBoardingTakeAll();
		}
	}

	public static event EventManager.Event OnBoardingLeave;
	public static void BoardingLeave()
	{
		if (OnBoardingLeave != null)
		{
			OnBoardingLeave();
		}
	}

	public static event EventManager.Event OnBoardingSendToDock;
	public static void BoardingSendToDock()
	{
		if (OnBoardingSendToDock != null)
		{
			OnBoardingSendToDock();
		}
	}

    /// <summary>
    /// Raised to move the whole ship hold into the warehouse without a dialog.
    /// </summary>
    public static event EventManager.Event OnTransferAllToWarehouse;
    public static void TransferAllToWarehouse()
    {
        if(OnTransferAllToWarehouse != null)
        {
            OnTransferAllToWarehouse();
        }
    }
}
