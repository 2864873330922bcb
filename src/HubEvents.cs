using UnityEngine;


/// <summary>
/// Static hub events (buildings, menus, quests, goods, market); each raiser does nothing when no
/// one listens.
/// </summary>
public class HubEvents
{
	public static event EventManager.GenericDoubleDelegate<BuildingType, int> OnBuildingUpdated;
	public static void BuildingUpdated(BuildingType building, int level)
	{
		if (OnBuildingUpdated != null)
		{
			OnBuildingUpdated(building, level);
		}
	}

	public static event EventManager.GenericDoubleDelegate<BuildingType, int> OnBuildingUpgraded;
	public static void BuildingUpgraded(BuildingType building, int level)
	{
		if (OnBuildingUpgraded != null)
		{
			OnBuildingUpgraded(building, level);
		}
	}

	/// <summary>
	/// Raised when the amount of a good changes in the hold or the warehouse.
	/// </summary>
	public static event EventManager.GenericDoubleDelegate<InventoryType, ItemType> OnItemAmountChanged;
	public static void ItemAmountChanged(InventoryType inventory, ItemType item)
	{
		if (OnItemAmountChanged != null)
		{
			OnItemAmountChanged(inventory, item);
		}
	}

	public static event EventManager.Event OnInventoryUpdated;
	public static void InventoryUpdated()
	{
		if (OnInventoryUpdated != null)
		{
			OnInventoryUpdated();
		}
	}

	public static event EventManager.Event OnQuestListUpdated;
	public static void QuestListUpdated()
	{
		if (OnQuestListUpdated != null)
		{
			OnQuestListUpdated();
		}
	}

	public static event EventManager.Event OnMainQuestUpdated;
	public static void MainQuestUpdated()
	{
		if (OnMainQuestUpdated != null)
		{
			OnMainQuestUpdated();
		}
	}

	public static event EventManager.Event OnStoryQuestUpdated;
	public static void StoryQuestUpdated()
	{
		if (OnStoryQuestUpdated != null)
		{
			OnStoryQuestUpdated();
		}
	}

	public static event EventManager.Event OnQuestCompleted;
	public static void QuestCompleted()
	{
		if (OnQuestCompleted != null)
		{
			OnQuestCompleted();
		}
	}

	/// <summary>
	/// Asks the open shop to show its upgrade page.
	/// </summary>
	public static event EventManager.Event OnOpenUpgradePage;
	public static void OpenUpgradePage()
	{
		if (OnOpenUpgradePage != null)
		{
			OnOpenUpgradePage();
		}
	}

	public static event EventManager.GenericDelegate<string> OnMenuOpened;
	public static void MenuOpened(string menuId)
	{
		if (OnMenuOpened != null)
		{
			OnMenuOpened(menuId);
		}
	}

	public static event EventManager.GenericDelegate<string> OnMenuClosed;
	public static void MenuClosed(string menuId)
	{
		if (OnMenuClosed != null)
		{
			OnMenuClosed(menuId);
		}
	}

	/// <summary>
	/// Raised while a market row is being dragged, so the list stops scrolling.
	/// </summary>
	public static event EventManager.Event OnMarketScrollLockActive;
	public static void MarketScrollLockActive()
	{
		if (OnMarketScrollLockActive != null)
		{
			OnMarketScrollLockActive();
		}
	}

	public static event EventManager.Event OnMarketScrollLockUnactive;
	public static void MarketScrollLockUnactive()
	{
		if (OnMarketScrollLockUnactive != null)
		{
			OnMarketScrollLockUnactive();
		}
	}
}
