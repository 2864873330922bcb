using System;
using UnityEngine;

/// <summary>
/// A treasure hunt: its name, the scenes of its map and battle, its pictures and what it pays
/// (an entry of type None is gold).
/// </summary>
[Serializable]
public class TreasureData
{
    public string TreasureName;
    public string MapScene;
    public string TreasureScene;
    public Sprite TreasureLocationSprite;
    public Sprite RewardSprite;
    public Sprite HiddenSprite;
    public InventoryItem[] Rewards = new InventoryItem[0];
}
