/*
 * In the editor, builds a static table of key categories. Each direct subclass of UIKeyAdvanced
 * becomes a row: its type name comes first, followed by the names of all its subclasses. Setting
 * refresh in the inspector copies that table into the two inspector lists on the next Update, and
 * refresh is then cleared.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using WelbeVel.UI;

[ExecuteInEditMode]
public class ShipEquipmentHandler : MonoBehaviour
{
  public static List<List<string>> Items;

  public List<string> ItemCategories;
  public List<string> ItemsWithinCategories;
  public bool refresh = false;

  private void OnEnable()
  {
    if (Application.isEditor)
    {
      // The table is rebuilt when it is null or non-empty; an existing empty table is kept.
      if (Items == null) GetPossibleKeys();
      else if (Items.Count != 0) GetPossibleKeys();
    }
  }

  private void GetPossibleKeys()
  {
    Items = new List<List<string>>();

    Type baseType = typeof(UIKeyBasic);
    Type[] keysAdvanced = SlotAndKeyUtility.GetAllKeysBaseClass(baseType);

    foreach (Type key in keysAdvanced)
    {
      // Each key type needs a public parameterless constructor and must not be abstract, because
      // CreateInstance throws otherwise; the instance is used only to read its base type.
      object instance = Activator.CreateInstance(key);

      string derivedFrom = ((UIKeyBasic)instance).GetType().BaseType.ToString();
      string targetBaseString = "WelbeVel.UI.UIKeyAdvanced";
      // Only direct children of UIKeyAdvanced start a category; deeper descendants are listed
      // inside their category instead.
      if (derivedFrom == targetBaseString)
      {
        string categoryString = key.ToString();
        Type[] keysBasic = SlotAndKeyUtility.GetAllKeysBaseClass(categoryString);
        int arrayCount = keysBasic.Length;

        Items.Add(new List<string>());
        List<string> currList = Items[Items.Count - 1];       
        currList.Add(categoryString);

        for (int i = 0; i < arrayCount; i++)
        {
          string itemString = keysBasic[i].ToString();

          currList.Add(itemString);
        }
      }
    }
  }

  private void Update()
  {
    if (Application.isEditor)
      UpdateInspectorElements();
  }

  private void UpdateInspectorElements()
  {
    if (refresh)
    {
      ItemCategories = new List<string>();
      ItemsWithinCategories = new List<string>();

      foreach (List<string> l in Items)
      {
        // Example: the row ["A", "A1", "A2"] adds "A" to ItemCategories and adds "A1" and "A2" to
        // ItemsWithinCategories.
        ItemCategories.Add(l[0]);

        for (int i = 1; i < l.Count; i++)
        {
          ItemsWithinCategories.Add(l[i]);
        }

        // This is cleared inside the loop, so with an empty table refresh stays set and both lists
        // are rebuilt, empty, every frame.
        refresh = false;
      }
    }
  }
}
