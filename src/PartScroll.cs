/*
 * Drives a pooled, scrolling list of ItemContainer rows and keeps track of which entry is
 * selected. When a row is chosen, OnSelected clears the old row's highlight, stores the new row
 * (prevPart) and its data (curPart), and raises OnPartSelected. SelectItem scrolls the content to
 * the entry's offset and then highlights the matching visible row by Guid. Because rows are
 * recycled as the list scrolls, OnRefresh highlights again whichever visible row now shows
 * curPart.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using WelbeVel.UI;

/// <summary>
/// A non-generic subclass of UnityEvent&lt;ItemContainer&gt;, so the event can be serialized and
/// wired in the inspector.
/// </summary>
[Serializable]
public class PartCallback : UnityEvent<ItemContainer>
{
}

public class PartScroll : PooledScrollRect<ItemContainer, MenuPart<ItemContainer>>
{
  public PartScrollItem Prefab;

  public List<UIKeyAdvanced> items = new List<UIKeyAdvanced>();

  /// <summary>
  /// prevPart is a pooled row widget and may be rebound to other data; curPart is the selected data
  /// itself, so comparisons go by Guid.
  /// </summary>
  private MenuPart<ItemContainer> prevPart;
  protected ItemContainer curPart;
  public PartCallback OnPartSelected;

  /// <summary>
  /// Holds the largest allowed content offset; it stays -1 until the first SelectItem call.
  /// </summary>
  private int maxSize = -1;
  private bool foundItemToSelect;
  private ItemContainer itemToSelect;

  public MenuPart<ItemContainer> CurElement {
    get {
      return prevPart;
    }
  }

  public ItemContainer CurPart {
    get {
      return curPart;
    }
  }

  public override void Initialize()
  {
    base.Initialize();
    Template = Prefab;
  }

  #region Scroll
  public void UpdateElements(List<ItemContainer> newList)
  {
    // The new list replaces the old one; the refresh also removes the rows an emptier list no
    // longer needs.
    _scrollListData = newList;

    RefreshElements();

    ScrollMoved(Vector2.zero);
  }
  #endregion

  #region Part Selection
  public override void OnSelected(MenuPart<ItemContainer> obj)
  {
    // Null before the first selection and after ResetPart.
    if(prevPart != null)
    {
      prevPart.Deselect();
    }
    prevPart = obj;
    curPart = obj.MyPart;
    OnPartSelected.Invoke(curPart);
  }

  public override void OnRefresh()
  {
    if(curPart != null)
    {
      // Select correct part while scrolling with mouse.
      if (prevPart != null && prevPart.MyPart.Guid == CurPart.Guid)
      {
        return;
      }

      // Find returns null when the selected entry is scrolled out of view, so nothing is
      // highlighted until it comes back.
      MenuPart<ItemContainer> elem = ActiveElements.Find(x => x.MyPart.Guid == curPart.Guid);
      if(elem != null && !elem.IsSelected)
      {
        elem.LocalSelect();
        prevPart = elem;
      }
    }
  }

  public void StopMovement()
  {
    _scrollRect.velocity = Vector2.zero;
  }

  public void ResetPart()
  {
    if (prevPart != null)
    {
      prevPart.Deselect();
    }

    prevPart = null;
    curPart = null;
  }

  public void SelectBaseItem(ItemContainer item)
  {
    // Takes the first entry that shares the given item's Set, and passes its position to the
    // index-based overload.
    ItemContainer baseItem = _scrollListData.Find(x => x.Set == item.Set);

    SelectItem(_scrollListData.IndexOf(baseItem));
  }

  public void SelectItem(int index, ItemContainer item = null)
  {
    // maxSize is recalculated on each selection, so the scroll limit follows the element count.
    {
      // Example: 20 entries, 5 visible and ElementSize 100 give (20 - 5) * 100 = 1500. With fewer
      // entries than visible slots the product is negative, and it is clamped to 0.
      maxSize = (int)Mathf.Clamp(((_totalNumElements - numElementsVisibleInScrollArea) * ElementSize), 0, Mathf.Infinity);
    }

    foundItemToSelect = false;
    itemToSelect = item;

    // Move scroll rect ontop of element.
    _scrollRect.content.localPosition = new Vector3(0, Mathf.Clamp(index * ElementSize, 0, maxSize), 0);

    // Without an explicit item, the entry at that index is the one to highlight.
    if (item == null)
    {
      item = _scrollListData[index];
    }

    // Only rows that exist right now are searched; when the target has no row yet, itemToSelect
    // keeps it.
    for (int i = 0; i < ActiveElements.Count; i++)
    {
      MenuPart<ItemContainer> element = ActiveElements[i];

      if (element.MyPart.Guid == item.Guid)
      {
        element.Select();
        foundItemToSelect = true;
        itemToSelect = null;
        break;
      }
    }

    if (!foundItemToSelect)
    {
      itemToSelect = item;
    }
  }

  /// <summary>
  /// Finds the list position by Guid and delegates to the index overload; an item not in the list
  /// is stored in itemToSelect without scrolling.
  /// </summary>
  public void SelectItem(ItemContainer item)
  {
    foundItemToSelect = false;

    for (int i = 0; i < _scrollListData.Count; i++)
    {
      if (_scrollListData[i].Guid == item.Guid)
      {
        SelectItem(i, item);
        foundItemToSelect = true;
        break;
      }
    }

    if(!foundItemToSelect)
    {
      itemToSelect = item;
    }
  }

  #endregion
}
