using System;

/// <summary>
/// Range of one stat of a ship, from upgrade level 0 (Min) to the top level (Max). Min equal to
/// Max means the stat can't be upgraded.
/// </summary>
[Serializable]
public class ShipUpgrade
{
    public UpgradeSlotType Type;
    public float Min;
    public float Max;
}
