using UnityEngine;
using WelbeVel.UI.SK;

/// <summary>
/// An equipment card for ships (cannon, sail, hull ...): its stats, tier and level. Two cards can
/// be combined into one; the cards of the slot-and-key screens carry it.
/// </summary>
[CreateAssetMenu(fileName = "ShipEquipment", menuName = "Warships/ShipEquipment", order = 1)]
public class ShipEquipment : DragItemAbstract
{
    public EquipmentType Type;
    public bool Equiped;

    [Header("Stats")]
    public int Damage;
    public int Speed;
    public int Crew;
    public int Defense;
    public int ReloadSpeed;
    public int Handling;

    [Header("Progress")]
    public int Tier;
    public int Level;
    public int Experience;

    public int TotalStats
    {
        get { return Damage + Speed + Crew + Defense + ReloadSpeed + Handling; }
    }

    /// <summary>
    /// Merges the other card into this one and returns this one. AddStats adds the other's stats,
    /// AddStatsPercentage adds Reinforce percent of them, AddStatsFixed adds Reinforce to every
    /// stat. The other card's experience is added in every case.
    /// </summary>
    public ShipEquipment CombineWith(CombineMethod method, ShipEquipment other)
    {
        if (other == null)
        {
            return this;
        }

        switch (method)
        {
            case CombineMethod.AddStats:
                Damage += other.Damage;
                Speed += other.Speed;
                Crew += other.Crew;
                Defense += other.Defense;
                ReloadSpeed += other.ReloadSpeed;
                Handling += other.Handling;
                break;
            case CombineMethod.AddStatsPercentage:
                float part = Reinforce / 100f;
                Damage += Mathf.RoundToInt(other.Damage * part);
                Speed += Mathf.RoundToInt(other.Speed * part);
                Crew += Mathf.RoundToInt(other.Crew * part);
                Defense += Mathf.RoundToInt(other.Defense * part);
                ReloadSpeed += Mathf.RoundToInt(other.ReloadSpeed * part);
                Handling += Mathf.RoundToInt(other.Handling * part);
                break;
            case CombineMethod.AddStatsFixed:
                int fixedAmount = Mathf.RoundToInt(Reinforce);
                Damage += fixedAmount;
                Speed += fixedAmount;
                Crew += fixedAmount;
                Defense += fixedAmount;
                ReloadSpeed += fixedAmount;
                Handling += fixedAmount;
                break;
        }

        Experience += other.Experience;
        return this;
    }
}
