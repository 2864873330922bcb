/*
 * ItemContainer holds the data for one list entry: a Guid that identifies it, a Set used for
 * grouping, display data and equipment properties. PartScrollItem is the row that shows an entry.
 * When it is bound to different data it drops any highlight first, and its list-aware binding
 * marks a row as a duplicate when the same Guid appears earlier in the list.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using WelbeVel.UI;

[System.Serializable]
public class ItemContainer
{
	public string Guid { get; set; }
  public string Set { get; set; }
  public Graphic Graphic { get; set; }
  public string Name { get; set; }

  public float Reinforce;

  public ShipEquipment Properties { get; set; }

  public bool Owned { get; set;}
}

public class PartScrollItem : MenuPart<ItemContainer>
{
  public UIKeyBasic item;
  public bool CategoryItem;

  public bool UniquesOnly;

	public GameObject EquippedIcon;
  
  public Text Name;

  private bool isDuplicate = false;

  public override void Awake()
  {
    base.Awake();
  }

  public override void SetPart(ItemContainer part)
  {
    // Pooled rows are rebound while scrolling, so the highlight is dropped when the new data is a
    // different reference.
    if(isSelected && myPart != part)
    {
      this.Deselect();
    }
    base.SetPart(part);

		if (!string.IsNullOrEmpty(myPart.Name))
    {
      RefreshLabels();
    }
  }
  public override void SetPart(ItemContainer part, List<ItemContainer> allData, int placement)
  {
    if (isSelected && myPart != part)
    {
      this.Deselect();
    }
    base.SetPart(part, allData, placement);

    // Check if item is already equipped.
    ItemContainer dupl = allData.Find(x => x.Guid == part.Guid);
    // Example: if entries 2 and 5 share a Guid, Find returns entry 2, so placement 5 is flagged as
    // a duplicate and placement 2 is not.
    isDuplicate = !(allData.IndexOf(dupl) == placement);
  }

  public override void RefreshLabels()
  {
    // Unity's bool conversion is false for an unassigned or destroyed object, so rows without an
    // icon or label are skipped.
    if (EquippedIcon)
    {
			EquippedIcon.SetActive(false);
    }
    
    if (Name)
    {
      Name.text = myPart.Name;
    }
  }
}
