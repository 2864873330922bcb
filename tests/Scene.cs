using System;
using System.Reflection;
using UnityEngine;
using WelbeVel.UI;

/// <summary>
/// Scene-building and Inspector helpers shared by the test files.
/// </summary>
static class Scene
{
    static GameObject s_Assets;

    /// <summary>The inactive holder prefabs are kept under, so they never wake; their clones do.</summary>
    public static Transform Assets()
    {
        if (s_Assets == null)
        {
            s_Assets = new GameObject("Assets");
            s_Assets.SetActive(false);
        }
        return s_Assets.transform;
    }

    /// <summary>A prefab: an object (a UI one with a RectTransform when asked) kept under the inactive holder.</summary>
    public static GameObject Prefab(string name, bool rect = false)
    {
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(Assets(), false);
        return go;
    }

    /// <summary>An inactive GameObject, parented (still inactive) when a parent is given.</summary>
    public static GameObject Inactive(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>A plain GameObject under the given parent.</summary>
    public static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A battle scene's player spawn point at the given place, not yet woken, with the player
    /// prefab (hull, crew, two fire sounds, banking ship object) it spawns.
    /// </summary>
    public static GameObject PlayerSpawner(Vector3 at)
    {
        GameObject prefab = Prefab("Player");
        prefab.tag = "Player";
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<PlayerHealth>();
        Player p = prefab.AddComponent<Player>();
        p.MainFire = new[] { AudioClip.Create("Fire1", 100, 1, 100, false), AudioClip.Create("Fire2", 100, 1, 100, false) };
        p.ShipObject = Child("Bank", prefab.transform).transform;
        p.BankCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        p.Acceleration = 20f;
        p.RotationSpeed = 30f;

        GameObject spawn = Inactive("PlayerSpawner");
        spawn.transform.position = at;
        spawn.AddComponent<PlayerSpawner>().PlayerPrefab = prefab;
        return spawn;
    }

    /// <summary>A component on a new UI child (with a RectTransform) under the given parent.</summary>
    public static T Child<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>A click on a UIButton.</summary>
    public static void Click(UIButton button)
    {
        button.OnPointerClick(null);
    }

    /// <summary>Sets a (private) [SerializeField] as the Inspector would, looking through the base types.</summary>
    public static void SetField(object target, string name, object value)
    {
        FieldInfo f = null;
        for (Type t = target.GetType(); f == null && t != null; t = t.BaseType)
        {
            f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }
        f.SetValue(target, value);
    }

    /// <summary>A non-public field of a component, read as the Inspector would show it, looking through the base types.</summary>
    public static T Field<T>(object component, string name)
    {
        Type t = component.GetType();
        FieldInfo f = null;
        while (f == null && t != null)
        {
            f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            t = t.BaseType;
        }
        return (T)f.GetValue(component);
    }
}
