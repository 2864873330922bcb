using System;
using System.Collections.Generic;

using UnityEngine;
using WelbeVel.UI;

public static class SlotAndKeyUtility
{
  public static UIKeyBasic[] UIKeysInScenes;

  /// ////////////////////////////////////
  // property drawer methods.
  /// ///////////////////////////////////

  public static string[] PropertyDrawerKeys(string _name)
  {
    // If game is playing got keys are not public.
    if (Application.isPlaying)
      return null;

    // Drops the " (Type)" suffix from the displayed name; e.g. "Hull (WelbeVel.UI.UISlotBasic)"
    // becomes "Hull".
    _name = _name.Replace(" (WelbeVel.UI.UISlotAdvanced)", string.Empty);
    _name = _name.Replace(" (WelbeVel.UI.UISlotClickControls)", string.Empty);
    _name = _name.Replace(" (WelbeVel.UI.UISlotBasic)", string.Empty);
    
    // if the name belongs to a generic slot gets all keyclasses.
    if (_name.Contains("UISlotAdvanced") || _name.Contains("UISlotClickControls") || _name.Contains("UISlotBasic"))
    {
      return GetAllKeyStrings();
    }

    // Turns a slot name into a key suffix: "UISlotWeapon" becomes "Weapon", which is then tried as
    // "UIKeyWeapon".
    _name = _name.Replace("UI", string.Empty);
    _name = _name.Replace("Slot", string.Empty);

    _name = PropertyDrawersHelper.StringCharacterRemover(_name);

    // the name is just a key. gets all partial keys.
    if (_name == string.Empty)
    {
      _name = "UIKeyBasic";
    }

    var retStrings = PropertyDrawersHelper.GetAllBaseClassStrings(_name);
    if (retStrings == null)
    {
      retStrings = PropertyDrawersHelper.GetAllBaseClassStrings("UIKey" + _name);
    }

    if (retStrings == null)
    {
      return null;
    }

    return retStrings;
  }

  /// <summary>
  /// Get UIKeyBasic and all classes derived from it.
  /// </summary>
  public static Type[] GetAllKeys()
  {
    Type _type = typeof(UIKeyBasic);

    List<Type> dictKeys = new List<Type>();

    AppDomain appDomain = AppDomain.CurrentDomain;
    System.Reflection.Assembly[] assemblies = appDomain.GetAssemblies();

    foreach (System.Reflection.Assembly assembly in assemblies)
    {
      Type[] types = assembly.GetTypes();
      foreach (Type type in types)
      {
        if (type.IsSubclassOf(_type) || type == _type)
        {
          dictKeys.Add(type);
        }
      }
    }

    return dictKeys.ToArray();
  }

  /// <summary>
  /// Get all types whose name contains UIKey.
  /// </summary>
  public static Type[] GetBasicKeys()
  {
    Type _type = typeof(UIKeyBasic);

    List<Type> dictKeys = new List<Type>();

    AppDomain appDomain = AppDomain.CurrentDomain;
    System.Reflection.Assembly[] assemblies = appDomain.GetAssemblies();

    foreach (System.Reflection.Assembly assembly in assemblies)
    {
      Type[] types = assembly.GetTypes();
      foreach (Type type in types)
      {
        if (type.ToString().Contains("UIKey"))
        {
          dictKeys.Add(type);
        }
      }
    }

    return dictKeys.ToArray();
  }

  /// <summary>
  /// Get all classes derived from the given type.
  /// </summary>
  public static Type[] GetAllKeysBaseClass(Type _type)
  {
    List<Type> dictKeys = new List<Type>();

    AppDomain appDomain = AppDomain.CurrentDomain;
    System.Reflection.Assembly[] assemblies = appDomain.GetAssemblies();

    foreach (System.Reflection.Assembly assembly in assemblies)
    {
      // Assembly.GetTypes throws ReflectionTypeLoadException if any type in an assembly fails to
      // load.
      Type[] types = assembly.GetTypes();
      foreach (Type type in types)
      {
        if (type.IsSubclassOf(_type))
        {
          dictKeys.Add(type);
        }
      }
    }

    return dictKeys.ToArray();
  }

  /// <summary>
  /// Get all classes derived from the type with the given name.
  /// </summary>
  public static Type[] GetAllKeysBaseClass(string _typeString)
  {
    List<Type> dictKeys = new List<Type>();
    Type _type;

    var baseString = "WelbeVel.UI.";

    if (_typeString.Contains(baseString))
    {
      _type = Type.GetType(_typeString);
    }
    else
    {
      _type = Type.GetType(baseString + _typeString);
      if (_type == null)
      {
        _type = Type.GetType(_typeString);
        if (_type == null)
        {
          Debug.LogError(_typeString + " has not been found.");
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
        if (type.IsSubclassOf(_type))
        {
          dictKeys.Add(type);
        }
      }
    }

    return dictKeys.ToArray();
  }

  /// <summary>
  /// Get the names of UIKeyBasic and all classes derived from it.
  /// </summary>
  public static string[] GetAllKeyStrings()
  {
    Type _type = typeof(UIKeyBasic);

    List<string> dictKeys = new List<string>();

    AppDomain appDomain = AppDomain.CurrentDomain;
    System.Reflection.Assembly[] assemblies = appDomain.GetAssemblies();

    foreach (System.Reflection.Assembly assembly in assemblies)
    {
      Type[] types = assembly.GetTypes();
      foreach (Type type in types)
      {
        if (type.IsSubclassOf(_type) || type == _type)
        {
          dictKeys.Add(type.ToString());
        }
      }
    }

    return dictKeys.ToArray();
  }

  /// <summary>
  /// Get the names of all types whose name contains UIKey.
  /// </summary>
  public static string[] GetBasicKeyStrings()
  {
    Type _type = typeof(UIKeyBasic);

    List<string> dictKeys = new List<string>();

    AppDomain appDomain = AppDomain.CurrentDomain;
    System.Reflection.Assembly[] assemblies = appDomain.GetAssemblies();

    foreach (System.Reflection.Assembly assembly in assemblies)
    {
      Type[] types = assembly.GetTypes();
      foreach (Type type in types)
      {
        if (type.ToString().Contains("UIKey"))
        {
          dictKeys.Add(type.ToString());
        }
      }
    }

    return dictKeys.ToArray();
  }
}
