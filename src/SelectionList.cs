/*
 * SelectionList is an attribute that only marks fields. SelectionListSync also runs in edit mode,
 * and when enabled it scans the active MonoBehaviours for public instance fields of type
 * List<string> that carry the mark and logs their names.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class SelectionList : System.Attribute
{
}

[ExecuteInEditMode]
public class SelectionListSync : MonoBehaviour
{
  private void OnEnable()
  {
    MonoBehaviour[] monos = FindObjectsOfType<MonoBehaviour>();

    foreach (var mono in monos)
    {
      System.Reflection.FieldInfo[] fields = mono.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

      for (int i = 0; i < fields.Length; i++)
      {
        var field = fields[i];

        SelectionList fieldAtt = (SelectionList)System.Attribute.GetCustomAttribute(fields[i], typeof(SelectionList));

        // A marked field of any other type is ignored.
        if (fieldAtt != null && field.FieldType == typeof(List<string>))
        {
          Debug.Log(fields[i].Name);
        }
      }
    }
  }
}
