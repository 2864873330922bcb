using System;

/// <summary>
/// Global scale of one ship stat (also the top of its bar) and how much a first mate's boost of
/// that stat is worth.
/// </summary>
[Serializable]
public class ShipStatistics
{
    public UpgradeSlotType Type;
    public float Value;
    public float CommanderBoost;
}
