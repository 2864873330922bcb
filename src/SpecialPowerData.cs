using System;
using UnityEngine;

/// <summary>
/// A special power as the shop sells it. Price is a fraction of GlobalStats.AmmoMaxPrice.
/// </summary>
[Serializable]
public class SpecialPowerData
{
    public SpecialType Type;
    public Sprite AmmoIcon;
    public string Name;
    public string Description;
    public int ShopLvlRequired;
    public float Price;
}
