/*
 * Drives the item comparison panel for ShipKey selection: ShipKey calls SolveSelection and
 * SolveDeselection, which place items on the right card first, then on the left. MenuState tracks
 * NoCard, OneCard, TwoCards or Combine, and with two cards the switch and combine buttons appear
 * and each card is tinted against the other. The combination menu shrinks both cards and previews
 * a combined item, which is cached in newItem until either card is deselected. SwitchKeys and
 * DisableAll reset the whole panel and deselect both stored keys.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel.UI.SK;


public class ShipItemCardManager : MonoBehaviour
{
	public CardMenuState MenuState;

	public ShipItemCard RightCard;
	public ShipItemCard LeftCard;
	public ShipItemCard CombineCard;
	public ShipItemCard MysteryCombineCard;
	public bool MysteryCombine;

	public string DragMenuID;

	public UIButton SwitchBTN;
	public UIButton CombineBTN;

	private ShipKey rightKey, leftKey;

	private ShipEquipment newItem;

	private void Awake()
	{
		// Starts with every card and button hidden and MenuState at NoCard.
		DisableAll();
	}

	public void SolveSelection(ShipKey p_key, ShipEquipment p_item, string p_dragMenuID)
	{
		// An item already on a card is ignored. A null item also matches an emptied card's null
		// Item.
		if (p_item == RightCard.Item || p_item == LeftCard.Item)
		{
			return;
		}

		DragMenuID = p_dragMenuID;
		if (!RightCard.Used)
		{
			RightCard.Enable(p_item);
			rightKey = p_key;

			if (LeftCard.Used)
			{
				MenuState = CardMenuState.TwoCards;
			}
			else
			{
				MenuState = CardMenuState.OneCard;
			}
		}

		else if (!LeftCard.Used)
		{
			LeftCard.Enable(p_item);
			leftKey = p_key;

			if (RightCard.Used)
			{
				MenuState = CardMenuState.TwoCards;
			}
			else
			{
				MenuState = CardMenuState.OneCard;
			}
		}

		// When both cards were already used, neither branch above changes a card, but this block
		// still runs again.
		if (MenuState == CardMenuState.TwoCards)
		{
			EnableSwitchButton();
			EnableCombineButton();

			LeftCard.Compare(RightCard.Item);
			RightCard.Compare(LeftCard.Item);
		}
	}

	public void SolveDeselection(ShipKey p_key, ShipEquipment p_item, string p_dragMenuID)
	{
		if (RightCard.Item == p_item)
		{
			RightCard.Disable();
			rightKey = null;
			// Any cached combination used this item, so it is rebuilt the next time.
			newItem = null;

			LeftCard.SetTextBackToDefaultColor();
		}
		else if (LeftCard.Item == p_item)
		{
		    Debug.LogError("LEFT DISABLED");
			LeftCard.Disable();
			leftKey = null;
			newItem = null;

			RightCard.SetTextBackToDefaultColor();
		}

		if (MenuState == CardMenuState.TwoCards)
		{
			DisableSwitchButton();
			DisableCombineButton();
		}
		else if (MenuState == CardMenuState.Combine)
		{
			CombineCard.Disable();
			MysteryCombineCard.Disable();

			if (LeftCard.Used)
				LeftCard.Unpause();
			if (RightCard.Used)
				RightCard.Unpause();

			MenuState = CardMenuState.OneCard;
		}
	}

	#region menus

	public void EnableCombinationMenu()
	{
		MenuState = CardMenuState.Combine;
		RightCard.Pause();
		LeftCard.Pause();
		DisableSwitchButton();
		DisableCombineButton();

		if (MysteryCombine)
		{
			MysteryCombineCard.gameObject.SetActive(true);
			MysteryCombineCard.Unpause();
		}
		else
		{
			if (newItem == null)
			{
				// Works on copies made with Instantiate, so CombineWith runs on copies rather than
				// on the items the cards show.
				var testRightItem = Instantiate(RightCard.Item);
				var testLeftItem = Instantiate(LeftCard.Item);

				ShipEquipment newEquipment;

				// The higher tier is the base. On equal tiers the higher TotalStats wins and a tie
				// goes to the left item; for example, both tier 2 with totals of 50 and 50 makes
				// the left item the base.
				if (testRightItem.Tier > testLeftItem.Tier)
				{
					newEquipment = testRightItem.CombineWith(CombineMethod.AddStats, testLeftItem);
				}
				else if (testRightItem.Tier == testLeftItem.Tier)
				{
					if (testRightItem.TotalStats > testLeftItem.TotalStats)
					{
						newEquipment = testRightItem.CombineWith(CombineMethod.AddStats, testLeftItem);
					}
					else
						newEquipment = testLeftItem.CombineWith(CombineMethod.AddStats, testRightItem);
				}
				else
					newEquipment = testLeftItem.CombineWith(CombineMethod.AddStats, testRightItem);
				
				newItem = newEquipment;
			}

			CombineCard.Enable(newItem);
		}
	}

	public void CombineCards()
	{
		var combinedEquipment = newItem;
		
		
	}

	public void SwitchKeys()
	{
		if (rightKey == null || leftKey == null)
			return;

		// Both keys must be set. The right key starts the swap, then the panel resets.
		rightKey.SolveSwitchingWithKey(leftKey);

		DisableAll();
	}

	public void DisableAll()
	{
		DisableCards();
		CombineCard.Disable();
		MysteryCombineCard.Disable();
		DisableSwitchButton();
		DisableCombineButton();

		// Deselecting a ShipKey calls back into SolveDeselection for its item.
		if (rightKey != null)
			rightKey.Deselect();

		if (leftKey != null)
			leftKey.Deselect();

		MenuState = CardMenuState.NoCard;
	}

	public void DisableCards()
	{
		RightCard.Disable();
		LeftCard.Disable();
		MenuState = CardMenuState.NoCard;
	}

	public void DisableCombinationMenu()
	{
		CombineCard.Disable();
		MysteryCombineCard.Disable();
		LeftCard.Unpause();
		RightCard.Unpause();

		EnableSwitchButton();
		EnableCombineButton();
		MenuState = CardMenuState.TwoCards;
	}

	#endregion

	#region Buttons

	private void EnableSwitchButton() 
	{
		SwitchBTN.gameObject.SetActive(true);

		// The switch button is always shown with two cards, but it is only clickable when the left
		// key's slot reports Switch for the right key entering it.
		var occupyingKeyItemsInteraction = leftKey.CurSlot.CheckSlotProperties(rightKey);

		bool switchEnabler = occupyingKeyItemsInteraction == KeyInteraction.Switch;

		SwitchBTN.Interactable = switchEnabler;
	}

	private void DisableSwitchButton()
	{
		SwitchBTN.gameObject.SetActive(false);
	}

	private void EnableCombineButton()
	{
		CombineBTN.gameObject.SetActive(true);
		// Clickable when the two item Type flag sets share at least one bit; for example, 011 and
		// 010 give 010.
		bool combineEnabler = (LeftCard.Item.Type & RightCard.Item.Type) != 0;

		CombineBTN.Interactable = combineEnabler;
	}

	private void DisableCombineButton()
	{
		CombineBTN.gameObject.SetActive(false);
	}

	#endregion
}
