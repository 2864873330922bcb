/// <summary>
/// Four rarities, numbered from Common at 0 to Legendary at 3.
/// </summary>
[System.Serializable]
public enum EquipmentRarity { Common, Rare, Epic, Legendary}
