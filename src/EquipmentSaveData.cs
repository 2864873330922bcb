using System;

/// <summary>
/// Save form of one piece of ship equipment (see EquipmentData).
/// </summary>
[Serializable]
public class EquipmentSaveData
{
    public string Name;
    public string Guid;
    public EquipmentType Type;
    public bool Equiped;
    public int Damage;
    public int Speed;
    public int Crew;
    public int Defense;
    public int ReloadSpeed;
    public int Handling;
    public int Tier;
    public int Level;
    public int Experience;
    public float Reinforce;
}
