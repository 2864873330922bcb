/*
 * Runs a simpler transfer dialog between two inventory panels, Left and Right. Clicking a slot
 * makes that side the source and the other side the destination, caps the movable amount, and
 * opens Window. Transfer applies the chosen amount, and TransferAll moves Right into Left as far
 * as it fits. Nothing is saved to Account here.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class InventoryTransferSimple : MonoBehaviour
{
	public Inventory Left;
	public Inventory Right;
    
	public GameObject Window;

	public Slider Slider;
	
	public Text Amount;

	public Image CurrentSelectedIcon;

	public Text CurrentSelectedAmount;

	public Image CurrentSelectedCapacitySlider;

	public Text CurrentSelectedName;

    public Text TitleText;
    
	int curAmount;

	int remainingAmount;

	int targetAmount;

	bool arrowDown = false;

	int dir;

	Inventory source;
	Inventory destination;
	
	InventoryItem curItem;

	void Awake()
	{
		EventManager.OnLanguageChanged += OnLanguageChanged;
	}

	private void OnDestroy()
	{
		EventManager.OnLanguageChanged -= OnLanguageChanged;
	}

	/// <summary>
	/// Left and Right must be assigned before the object is enabled. The click hooks exist only
	/// while it is enabled.
	/// </summary>
	void OnEnable()
	{
		Left.OnSlotClicked += Left_OnSlotClicked;
		Right.OnSlotClicked += Right_OnSlotClicked;
	}

    void OnDisable()
	{ 
		Left.OnSlotClicked -= Left_OnSlotClicked;
		Right.OnSlotClicked -= Right_OnSlotClicked;
	}
	
	void Left_OnSlotClicked(InventorySlot item)
	{
		source = Left;
		destination = Right;
		SlotClicked(item);
	}
	
	void Right_OnSlotClicked(InventorySlot item)
	{
		source = Right;
		destination = Left;
		
		SlotClicked(item);
	}

	/// <summary>
	/// Slots without an item are ignored. remainingAmount becomes the smaller of the stack and the
	/// destination's room: 8 in the slot with room for 20 gives 8.
	/// </summary>
	void SlotClicked(InventorySlot item)
	{
		if(item.CurrentItem == null)
		{
			return;
		}

		curItem = item.CurrentItem;
		curAmount = 0;
		SetTransferAmountLabel();

		remainingAmount = item.CurrentAmount;
		int maxSpace = destination.GetAvailableSpaceLeft(curItem.Type);

		if(maxSpace < remainingAmount)
		{
			remainingAmount = maxSpace;
		}

		CurrentSelectedAmount.text = item.CurrentAmount.ToString();
		CurrentSelectedCapacitySlider.fillAmount = item.CapacitySlider.fillAmount;

		SetTransferImage();
		Window.SetActive(true);
	}
	
	/// <summary>
	/// Receives first, then deducts only the accepted part. Asking for 10 with no success and
	/// amountBack 4 deducts 6.
	/// </summary>
	public void Transfer()
	{
		bool success;
		int amountBack;

		destination.ReceiveItem(curItem.Type, curAmount, out success, out amountBack);

		if(!success)
		{
			curAmount = curAmount -= amountBack;
		}

		source.DeductAmount(curItem, curAmount);

		Window.SetActive(false);
	}

	/// <summary>
	/// Always moves Right to Left, overwriting any direction left by a click. Each entry is clamped
	/// to the room left on Left and to its own amount.
	/// </summary>
	public void TransferAll()
	{
		source = Right;
		destination = Left;
		
		// Iterates a snapshot, so deductions do not shift the loop.
		System.Collections.Generic.List<InventoryItem> items = new System.Collections.Generic.List<InventoryItem>(source.GetItems);
		
		int count = items.Count;
		bool success;
		int amountBack;
		for(int i = 0; i < count; i++)
		{
			InventoryItem item = items[i];
			
			int spaceLeft = destination.GetAvailableSpaceLeft(item.Type);
			
			if(spaceLeft > item.Amount)
			{
				spaceLeft = (int)item.Amount;
			}

			if(spaceLeft > 0)
			{
				source.DeductAmount(item, spaceLeft);

				destination.ReceiveItem(item.Type, spaceLeft, out success, out amountBack);

				source.RedrawSlots();

				destination.RedrawSlots();
			}
		}
	}
	
	void SetTransferAmountLabel()
	{
		Amount.text = "x" + curAmount;
	}

	public void OnAllClick()
	{
		curAmount = remainingAmount;
		SetTransferAmountLabel();
	}

	public void OnNoneClick()
	{
		curAmount = 0;
		SetTransferAmountLabel();
	}

	/// <summary>
	/// Steps are clamped to 0..remainingAmount, so a +5 at 7 with a cap of 10 gives 10.
	/// </summary>
	public void OnArrowClick(int amount)
	{
		curAmount = Mathf.Clamp(curAmount + amount, 0, remainingAmount);
		SetTransferAmountLabel();
	}
	
	public void OnArrowDown(int amount)
	{
		targetAmount = amount;
		arrowDown = true;

		StartCoroutine("AddAmount");
	}

	/// <summary>
	/// Repeats after 0.25 s, then divides each wait by 1.3 down to 0.01 s, all in unscaled time.
	/// </summary>
	IEnumerator AddAmount()
	{
		float wait = 0.25f;
		while(true)
		{
			yield return new WaitForSecondsRealtime(wait);

			curAmount = Mathf.Clamp(curAmount + targetAmount, 0, remainingAmount);

			wait = Mathf.Max(wait/1.3f, 0.01f);

			SetTransferAmountLabel(); 
		}
	}
	
	public void OnArrowUp(int amount)
	{
		arrowDown = false;
		targetAmount = 0;

		StopCoroutine("AddAmount");
	}

	void SetTransferImage()
	{
		Database.Item itemDb = WelbeVel.Singleton<Database>.Instance.GetItem(curItem.Type);
		CurrentSelectedIcon.sprite = itemDb.Icon;
		CurrentSelectedIcon.enabled = CurrentSelectedIcon.sprite != null;

		CurrentSelectedName.text = ScriptLocalization.Get("Resources/" + itemDb.Name);
	}

	void OnLanguageChanged()
	{
		if (curItem != null)
		{
			Database.Item itemDb = WelbeVel.Singleton<Database>.Instance.GetItem(curItem.Type);
			CurrentSelectedName.text = ScriptLocalization.Get("Resources/" + itemDb.Name);
		}
	}
}
