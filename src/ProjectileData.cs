using System;
using UnityEngine;

/// <summary>
/// An ammo type: the shell it fires and how the blacksmith sells it. Price is a fraction of
/// GlobalStats.AmmoMaxPrice.
/// </summary>
[Serializable]
public class ProjectileData
{
    public ProjectileType Type;
    public GameObject Shell;
    public Sprite AmmoIcon;
    public string Name;
    public string Description;
    public int ShopLvlRequired;
    public float Price;
    /// <summary>
    /// Never runs out and isn't sold.
    /// </summary>
    public bool IsUnlimitedAmmo;
}
