using System;

/// <summary>
/// A bonus to one ship stat.
/// </summary>
[Serializable]
public class Boost
{
    public UpgradeSlotType Type;
    public float Value;
}
