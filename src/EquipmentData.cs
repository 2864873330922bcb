/*
 * Converts an owned equipment card to and from its serializable save form. LoadSaveData builds a
 * fresh ShipEquipment instance from an EquipmentSaveData, and CreateSaveData copies the same
 * fields back. The two methods must therefore list the same fields, or a value is lost on the
 * round trip.
 */
using UnityEngine;

/// <summary>
/// A piece of ship equipment the player owns, as a live ShipEquipment card, with its save form.
/// </summary>
public class EquipmentData
{
    public ShipEquipment Equipment;

    public EquipmentData()
    {
    }

    /// <summary>
    /// Rebuilds the card from its save form.
    /// </summary>
    public void LoadSaveData(EquipmentSaveData data)
    {
        if (data == null)
        {
            Equipment = null;
            return;
        }

        // Each load creates a new instance rather than reusing the old one.
        Equipment = ScriptableObject.CreateInstance<ShipEquipment>();
        Equipment.Name = data.Name;
        Equipment.Guid = data.Guid;
        // Owned is not part of the save form, so every loaded card is marked owned.
        Equipment.Owned = true;
        Equipment.Type = data.Type;
        Equipment.Equiped = data.Equiped;
        Equipment.Damage = data.Damage;
        Equipment.Speed = data.Speed;
        Equipment.Crew = data.Crew;
        Equipment.Defense = data.Defense;
        Equipment.ReloadSpeed = data.ReloadSpeed;
        Equipment.Handling = data.Handling;
        Equipment.Tier = data.Tier;
        Equipment.Level = data.Level;
        Equipment.Experience = data.Experience;
        Equipment.Reinforce = data.Reinforce;
    }

    public EquipmentSaveData CreateSaveData()
    {
        EquipmentSaveData data = new EquipmentSaveData();
        // Without a card the record keeps its defaults: null name and guid, zero stats,
        // unequipped.
        if (Equipment == null)
        {
            return data;
        }

        data.Name = Equipment.Name;
        data.Guid = Equipment.Guid;
        data.Type = Equipment.Type;
        data.Equiped = Equipment.Equiped;
        data.Damage = Equipment.Damage;
        data.Speed = Equipment.Speed;
        data.Crew = Equipment.Crew;
        data.Defense = Equipment.Defense;
        data.ReloadSpeed = Equipment.ReloadSpeed;
        data.Handling = Equipment.Handling;
        data.Tier = Equipment.Tier;
        data.Level = Equipment.Level;
        data.Experience = Equipment.Experience;
        data.Reinforce = Equipment.Reinforce;
        return data;
    }
}
