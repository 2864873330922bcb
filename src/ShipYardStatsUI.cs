/*
 * Holds an upgrade slot type and a garage player field; Start and Update are empty.
 */
using UnityEngine;
using WelbeVel.Garage;

public class ShipYardStatsUI : MonoBehaviour
{
    public UpgradeSlotType SlotType;

    protected GaragePlayer _garagePlayer;

    void Start()
    {
    }

    void Update()
    {
    }
}
