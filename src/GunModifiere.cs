using System;
using UnityEngine;

/// <summary>
/// A gun or sail upgrade: the stat bonuses it gives and how the shop sells it. Price is a fraction
/// of GlobalStats.GunsMaxUpgradePrice; some need a collected treasure.
/// </summary>
[Serializable]
public class GunModifiere
{
    public string ID;
    public string Name;
    public string Description;
    public Sprite Icon;
    public Boost[] Boost = new Boost[0];

    [Header("Shop")]
    public int ShopLvlRequired;
    public float Price;
    public bool TreasureRequirement;
    public TreasureID TreasureID = TreasureID.None;

    /// <summary>
    /// Mean value of the bonuses (0 without any).
    /// </summary>
    public float GetAverageBoosts()
    {
        return global::Boost.Average(Boost);
    }

    /// <summary>
    /// Bonus to one stat (0 when it gives none).
    /// </summary>
    public float GetBoostValue(UpgradeSlotType type)
    {
        Boost boost = Boost == null ? null : Array.Find(Boost, x => x.Type == type);
        return boost != null ? boost.Value : 0f;
    }
}
