using System;

/// <summary>
/// One step of the main questline: the level it needs, the enemy ship fought at its location and
/// what it pays.
/// </summary>
[Serializable]
public class MainQuestProperties
{
    public MainQuestID ID;
    public int LevelRequired;
    public ShipType Enemy;
    public int Experience;
    public int Reward;
    public LocationID MissionLocation;
}
