/// <summary>
/// None is 0, followed by four abilities numbered 1 to 4.
/// </summary>
[System.Serializable]
public enum EquipmentAbility { None, Ramming, Speed, Damage, AutoGetLoot }
