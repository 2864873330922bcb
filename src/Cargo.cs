/*
 * Serializable pair of an item type and an unsigned amount of that item.
 */
using UnityEngine;

[System.Serializable]
public class Cargo
{
    public ItemType CargoType;
    public uint CargoAmount;
}
