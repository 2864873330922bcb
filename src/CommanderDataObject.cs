using System;
using UnityEngine;

/// <summary>
/// A first mate the tavern hires out: portrait, rank, stat bonuses and price (a factor of
/// GlobalStats.CommanderPrice).
/// </summary>
[CreateAssetMenu(fileName = "Commander", menuName = "Warships/Commander", order = 1)]
public class CommanderDataObject : ScriptableObject
{
    public string Name;
    public string Description;
    public Sprite Avatar;
    public Sprite AvatarBW;
    public int Rank;

    [Header("Shop")]
    public int ShopLvlRequired;
    /// <summary>
    /// Must be bought before it can be picked.
    /// </summary>
    public bool Locked = true;
    public float Price;
    public Boost[] Boost = new Boost[0];

    /// <summary>
    /// Mean value of the bonuses (0 without any).
    /// </summary>
    public float GetAverageBoosts()
    {
        return global::Boost.Average(Boost);
    }

    /// <summary>
    /// The bonus to one stat; a zero bonus when the first mate gives none.
    /// </summary>
    public Boost GetBoost(UpgradeSlotType type)
    {
        Boost boost = Boost == null ? null : Array.Find(Boost, x => x.Type == type);
        if (boost == null)
        {
            boost = new Boost { Type = type, Value = 0f };
        }
        return boost;
    }
}
