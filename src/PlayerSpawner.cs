/*
 * Spawns the player prefab at this object's position and rotation in Start, registers it with
 * EventManager and detaches it to the scene root.
 */
using UnityEngine;

public class PlayerSpawner : MonoBehaviour
{
	public GameObject PlayerPrefab;
	
	private bool playerSpawned;

    [Header("Only use this to test, turn it off after!!")]
    public bool useShipOverride;
    public ShipType OverrideShip;

    void Start()
	{
        playerSpawned = true;

        if (useShipOverride)
        {
            // Writes the chosen ship's ID as the account's current ship before the player is
            // instantiated.
            Account.Instance.CurrentShipId.Property = Database.Instance.GetShip((int)OverrideShip).ID;
        }

        GameObject player = Instantiate(PlayerPrefab, transform.position, transform.rotation, transform);
		EventManager.RegisterPlayer(player.transform);
        player.transform.SetParent(null);
    }
}
