using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelbeVel.UI
{
  public class UISlotClickControls : UISlotBasic
  {
    /// <summary>
    /// Maps each RegistrationID group to its one selected slot, or to null when none is selected.
    /// </summary>
    public static Dictionary<string, UISlotClickControls> S_dicCurSelectedSlot = new Dictionary<string, UISlotClickControls>();

    protected int _curClicks;

    protected bool _slotSelected;

    private float lastClick = 0;

    [Space]
    [Header("Click Functionality")]
    public bool UseClickControls = true;
    public bool TwoWaySelection = true;
    public int ClicksNeededToSelect = 1;
    public float MaxTimeBetweenClicks = 0.5f;

    protected override void Awake()
    {
      base.Awake();

      // The other methods read this dictionary with the indexer, which throws for an ID that was
      // never registered here.
      if (!S_dicCurSelectedSlot.ContainsKey(RegistrationID))
      {
        S_dicCurSelectedSlot.Add(RegistrationID, null);
      }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
      base.OnPointerDown(eventData);

      CheckForClickInputs();
    }

    protected virtual void CheckForClickInputs()
    {
      // Example: with MaxTimeBetweenClicks 0.5 and ClicksNeededToSelect 2, clicks at 1.0 s and 1.3
      // s reach 2 and resolve; clicks at 1.0 s and 1.7 s reset the count, leaving it at 1.
      if (Time.realtimeSinceStartup > lastClick + MaxTimeBetweenClicks)
      {
        _curClicks = 0;
      }
      // A press on the slot that is already selected deselects it and is not counted.
      if (S_dicCurSelectedSlot[RegistrationID] == this)
      {
        Deselect();
        return;
      }

      _curClicks += 1;
      lastClick = Time.realtimeSinceStartup;

      if (_curClicks >= ClicksNeededToSelect)
      {
        // If no key list exists for this group, reaching the click count does nothing and
        // _curClicks keeps rising.
        if (UIKeyClick.S_dicCurSelectedKeys.ContainsKey(RegistrationID))
        {
          List<UIKeyClick> l = UIKeyClick.S_dicCurSelectedKeys[RegistrationID];
          // The last entry is the most recently added key; an empty list passes null.
          SolveSelection(l.Count > 0 ? l[l.Count - 1] : null);
        }
      }
    } 

    public virtual void SolveSelection(UIKeyClick p_uiKeyClick = null)
    {
      _curClicks = 0;

      if (S_dicCurSelectedSlot[RegistrationID] == this)
      {
        Deselect();
        return;
      }

      if (p_uiKeyClick == null)
      {
        if (TwoWaySelection)
        {
          Select();
        }
        return;
      }

      // Any other selected slot in the group is released before the key is handled.
      if (S_dicCurSelectedSlot[RegistrationID] != null)
      {
        S_dicCurSelectedSlot[RegistrationID].Deselect();
      }

      // Deselect current slot because the same key has been clicked twice.
      if (p_uiKeyClick.CurSlot != null && p_uiKeyClick.CurSlot == this)
      {
        Deselect();
        return;
      }

      var forceSelectSlotSwitch = false;

      var p_uiKeyAdv = p_uiKeyClick as UIKeyAdvanced;
      if (p_uiKeyAdv != null)
      {
        forceSelectSlotSwitch = p_uiKeyAdv.ForceSelectSlotSwitch;
      }

      // Drops the item, reset the key.
      if (p_uiKeyClick.GetSlotInteraction(this, forceSelectSlotSwitch) == KeyInteraction.Reset)
      {
        Deselect();
        return;
      }

      // Whether or not the key attaches, the slot ends up deselected.
      p_uiKeyClick.SolveAttachmentToSlot(this);

      Deselect();
    }

    public virtual void Select(bool p_useDefaultColoring = true)
    {
      // At most one slot per group stays selected: selecting this slot releases the previous one,
      // and red marks the selection.
      if (S_dicCurSelectedSlot[RegistrationID] != null)
      {
        S_dicCurSelectedSlot[RegistrationID].Deselect();
      }
      S_dicCurSelectedSlot[RegistrationID] = this;

      _slotSelected = true;
      if (p_useDefaultColoring)
      {
        ApplyColor(Color.red);
      }
    }

    public virtual void Deselect(bool p_useDefaultColoring = true)
    {
      // This guard stops a slot that is not selected from clearing another slot's entry in the
      // shared dictionary.
      if (!_slotSelected)
      {
        return;
      }
      _slotSelected = false;

      S_dicCurSelectedSlot[RegistrationID] = null;

      if (p_useDefaultColoring)
      {
        ApplyColor(defaultColor);
      }
    }
  }
}
