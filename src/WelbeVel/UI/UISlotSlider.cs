/*
 * A slot that serves as a recycled row in a scrolling list of KeyItems. InitialSetup sizes the row
 * through its LayoutElement and instantiates a key from the given prefab for the entry at the
 * placement. Setup later rebinds the same slot to another entry, reusing that key or creating one
 * from the stored prefab. Awake must run first so that layoutElement is set; RequireComponent
 * ensures the component exists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
  [RequireComponent(typeof(LayoutElement))]
  public class UISlotSlider : UISlotAdvanced
  {
    public int Index { get; set; }

    [Space]
    [Header("Slider Functionality")]
    protected SlotAndKeyOwner owner;

    protected UIKeySlider equipedKey;

    private UIKeySlider keyPrefab;

    protected LayoutElement layoutElement;

    private Action<UISlotSlider> onSelected;

    /// <summary>
    /// Runs the base setup (collider, colour, selection entry) first.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      layoutElement = GetComponent<LayoutElement>();
    }

    public void InitialSetup(int p_placement, List<KeyItem> p_scrollListData, UIKeySlider p_key, float p_elementSize, ScrollRect p_holder)
    {
      // A rejected placement leaves the size, key and Index unchanged.
      if (p_placement >= p_scrollListData.Count)
      {
        Debug.LogError("Placement exceeds scrolllistdata.");
        return;
      }

      // One size sets both minimums, so each row is square.
      layoutElement.minHeight = p_elementSize;
      layoutElement.minWidth = p_elementSize;

      SetKey(p_placement, p_scrollListData, p_key, p_holder);

      Index = p_placement;
    }

    /// <summary>
    /// Rebinds a pooled slot to another list entry; a key is created only if InitialSetup did not
    /// create one.
    /// </summary>
    public void Setup(int p_placement, List<KeyItem> p_scrollListData, float p_elementSize)
    {
      if (p_placement >= p_scrollListData.Count)
      {
        Debug.LogError("Placement exceeds scrolllistdata.");
        return;
      }

      layoutElement.minHeight = p_elementSize;
      layoutElement.minWidth = p_elementSize;

      SetKey(p_placement, p_scrollListData);

      Index = p_placement;
    }

    protected void SetKey(int p_placement, List<KeyItem> p_scrollListData, UIKeySlider p_key, ScrollRect p_holder)
    {
      // The prefab is stored even when the entry is null, so Setup can create the key later.
      keyPrefab = p_key;
      KeyItem keyItem = p_scrollListData[p_placement];

      if (keyItem != null)
      {
        // Each call creates a new key, so a second InitialSetup leaves equipedKey pointing to the
        // newest one. Passing false to SetParent keeps the prefab's local layout rather than its
        // world position.
        equipedKey = Instantiate(p_key);
        equipedKey.transform.SetParent(transform, false);
        equipedKey.keyItem = p_scrollListData[p_placement];
      }
      else
      {
        
      }
    }

    protected void SetKey(int p_placement, List<KeyItem> p_scrollListData)
    {
      KeyItem keyItem = p_scrollListData[p_placement];

      if (keyItem != null)
      {
        // The existing key is reused, and only its data is swapped.
        if (equipedKey == null)
        {
          equipedKey = Instantiate(keyPrefab);
          equipedKey.transform.SetParent(transform, false);
        }
        equipedKey.keyItem = p_scrollListData[p_placement];
      }
      else
      {
        Debug.Log("No item has been added.");
      }
    }

    /// <summary>
    /// A new callback replaces any earlier one.
    /// </summary>
    public void SetCallback(Action<UISlotSlider> cb)
    {
      onSelected = cb;
    }

    public int GetIndex()
    {
      return Index;
    }
  }
}
