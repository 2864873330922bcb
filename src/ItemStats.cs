using System;

/// <summary>
/// Market data of one trade good: its tier and its prices in gold.
/// </summary>
[Serializable]
public class ItemStats
{
    public ItemType ItemType;
    public int TierNumber;
    /// <summary>
    /// Market price of one unit.
    /// </summary>
    public float BuyPrice;
    /// <summary>
    /// Worth of one unit in rewards and when sold off.
    /// </summary>
    public int BasePrice;

    /// <summary>
    /// Same as TierNumber.
    /// </summary>
    public int Tier
    {
        get { return TierNumber; }
    }
}
