using System;
using System.Xml.Serialization;

/// <summary>
/// Upgrade level of one stat of a ship, 0 to MaxLevel.
/// </summary>
[Serializable]
public class UpgradeSlotInfo
{
    public const int MaxLevel = 4;

    public UpgradeSlotType Type { get; set; }
    public int Level { get; set; }

    /// <summary>
    /// The level as 0..1.
    /// </summary>
    [XmlIgnore]
    public float Level01
    {
        get { return Level / (float)MaxLevel; }
    }

    public UpgradeSlotInfo()
    {
    }

    public UpgradeSlotInfo(UpgradeSlotType type, int level)
    {
        Type = type;
        Level = level;
    }
}
