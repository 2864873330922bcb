using UnityEngine;

/// <summary>
/// Hull data of an enemy ship with the gold its destruction pays.
/// </summary>
[CreateAssetMenu(fileName = "EnemyShipData", menuName = "Warships/EnemyShipData", order = 1)]
public class EnemyShipData : ShipDataObject
{
    public int DestructionReward;
}
