/*
 * Editor helpers that resolve a type name, trying the WelbeVel.UI namespace first, and return the
 * names of that type and all its subclasses across every loaded assembly. They also strip
 * brackets, spaces, underscores and digits from names, so that object names can be matched to type
 * names.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public static class PropertyDrawersHelper
{
  /// ////////////////////////////////////
  // property drawer methods.
  /// ///////////////////////////////////

  public static string[] GetAllBaseClassStrings(string _typeString)
  {
    List<string> dictKeys = new List<string>();
    Type _type;
    var baseString = "WelbeVel.UI.";

    // A name that already contains the namespace prefix is looked up as given.
    if (_typeString.Contains(baseString))
    {
      _type = Type.GetType(_typeString);
    }
    else
    {
      // Tries the WelbeVel.UI namespace first, then the bare name. Type.GetType only searches the
      // calling assembly and mscorlib unless the name is assembly-qualified.
      _type = Type.GetType(baseString + _typeString);
      if (_type == null)
      {
        _type = Type.GetType(_typeString);
        if (_type == null)
        {
          // Returns null rather than an empty array, which lets
          // SlotAndKeyUtility.PropertyDrawerKeys detect failure and retry with a "UIKey" prefix.
          return null;
        }
      }
    }

    AppDomain appDomain = AppDomain.CurrentDomain;
    System.Reflection.Assembly[] assemblies = appDomain.GetAssemblies();

    foreach (System.Reflection.Assembly assembly in assemblies)
    {
      Type[] types = assembly.GetTypes();
      foreach (Type type in types)
      {
        // The type itself is included, and ToString yields the namespace-qualified name.
        if (type.IsSubclassOf(_type) || type == _type)
        {
          dictKeys.Add(type.ToString());
        }
      }
    }

    var stringArr = dictKeys.ToArray();

    return stringArr;
  }

  /// <summary>
  /// Example: "Slot_Hull (2)" loses its brackets, giving "Slot_Hull 2", then its space, giving
  /// "Slot_Hull2", then its underscore, giving "SlotHull2", and finally its digit, giving
  /// "SlotHull".
  /// </summary>
  public static string StringCharacterRemover(string _name)
  {
    _name = _name.Replace("(", string.Empty);
    _name = _name.Replace(")", string.Empty);
    _name = _name.Replace(" ", string.Empty);
    _name = _name.Replace("_", string.Empty);

    _name = _name.Replace("1", string.Empty);
    _name = _name.Replace("2", string.Empty);
    _name = _name.Replace("3", string.Empty);
    _name = _name.Replace("4", string.Empty);
    _name = _name.Replace("5", string.Empty);
    _name = _name.Replace("6", string.Empty);
    _name = _name.Replace("7", string.Empty);
    _name = _name.Replace("8", string.Empty);
    _name = _name.Replace("9", string.Empty);
    _name = _name.Replace("0", string.Empty);

    return _name;
  }
}
