using System;

/// <summary>
/// A bonus to one ship stat.
/// </summary>
[Serializable]
public class Boost
{
    public UpgradeSlotType Type;
    public float Value;

    /// <summary>
    /// Mean value of the bonuses (0 without any).
    /// </summary>
    public static float Average(Boost[] boosts)
    {
        if (boosts == null || boosts.Length == 0)
        {
            return 0f;
        }

        float total = 0f;
        for (int i = 0; i < boosts.Length; i++)
        {
            total += boosts[i].Value;
        }
        return total / boosts.Length;
    }
}
