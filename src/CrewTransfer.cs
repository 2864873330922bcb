/*
 * Drives the boarding crew-transfer screen, where two sliders pick what share of the defeated
 * ship's crew and of the player's crew to move. It waits until both the ship and the warehouse
 * inventories have registered through WarehouseEvents, then reads crew counts and maximums from
 * the two ships' components. Each slider change turns the fractions into whole crew counts, shows
 * them as "count/max" and broadcasts them through WarehouseEvents.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CrewTransfer : MonoBehaviour {

    [Serializable]
    public class CrewTransferScreen
    {
        public Text CrewAmount;
        public Slider CrewSlider;
    }

    public CrewTransferScreen PlayerScreen;
    public CrewTransferScreen EnemyScreen;

    private GameObject PlayerShip;
    private GameObject DefeatedShip;

    /// <summary>
    /// Set by the two registration handlers; Initialize runs only once both are true and both ships
    /// were found.
    /// </summary>
    private bool playerRegisterd;
    private bool enemyRegisterd;

    private float playerCrewAmount;
    private float defeatedShipCrewAmount;

    private int playerCrewTransferAmount;
    private int defeatedCrewTransferAmount;

    private float playerCrewAmountMax;
    private float defeatedShipCrewAmountMax;

    private float playerSliderValue;
    private float defeatedShipSliderValue;

    private int playerFreeCrewSlots;

    private Health playerHealth;
    private Health defeatedShipHealth;

    private GameManager gm;

    private void Initialize()
    {

        playerCrewAmount = playerHealth.CurrentCrew;
        defeatedShipCrewAmount = defeatedShipHealth.CurrentCrew;

        playerCrewAmountMax = PlayerShip.GetComponent<Player>().MaxCrew;
        defeatedShipCrewAmountMax = defeatedShipHealth.StartCrew;

        // Example: a max of 20 and a current crew of 13.5 give floor(6.5) = 6 free slots.
        playerFreeCrewSlots = Mathf.FloorToInt(playerCrewAmountMax - playerCrewAmount);

        // Runs the slider calculation once, so the labels and broadcasts match the freshly read
        // crew counts.
        OnValueChanged();
    }

    private void OnEnable()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        WarehouseEvents.OnRegisterShipInventory += OnRegisterShipInventory;
        WarehouseEvents.OnRegisterWarehouseInventory += OnRegisterWarehouseInventory;
    }

    private void OnDisable()
    {
        WarehouseEvents.OnRegisterShipInventory -= OnRegisterShipInventory;
        WarehouseEvents.OnRegisterWarehouseInventory -= OnRegisterWarehouseInventory;
    }
    
    /// <summary>
    /// Called by slider and events when new value has been set. Updates the transfer amounts
    /// </summary>
    public void OnValueChanged()
    {
        defeatedShipSliderValue = EnemyScreen.CrewSlider.value;
        // The fraction applies to the current crew, not the maximum. For example, slider 0.5 with
        // 7 crew gives floor(3.5) = 3, shown as "3/10" when StartCrew is 10.
        defeatedCrewTransferAmount = Mathf.FloorToInt(defeatedShipSliderValue * defeatedShipCrewAmount);

        playerSliderValue = PlayerScreen.CrewSlider.value;
        playerCrewTransferAmount = Mathf.FloorToInt(playerSliderValue * playerCrewAmount);

        EnemyScreen.CrewAmount.text = defeatedCrewTransferAmount.ToString() + "/" + Mathf.FloorToInt(defeatedShipCrewAmountMax);
        PlayerScreen.CrewAmount.text = playerCrewTransferAmount.ToString() + "/" + Mathf.FloorToInt(playerCrewAmountMax);

        // The defeated ship's maximum is sent along with its transfer amount, truncated to int.
        WarehouseEvents.BoardingDefeatedCrewTransferAmount(defeatedCrewTransferAmount, (int)defeatedShipCrewAmountMax);
        WarehouseEvents.BoardingPlayerCrewTransferAmount(playerCrewTransferAmount);
    }


    private void OnRegisterWarehouseInventory(Inventory item)
    {
        // The defeated ship is taken from the GameManager's current target at the moment the
        // warehouse inventory registers.
        DefeatedShip = gm.Target.gameObject;
        defeatedShipHealth = DefeatedShip.GetComponent<Health>();
        enemyRegisterd = true;

        if (playerRegisterd && PlayerShip != null && enemyRegisterd && DefeatedShip != null)
        {
            Initialize();
        }
    }

    private void OnRegisterShipInventory(Inventory item)
    {
        PlayerShip = gm.Player.gameObject;
        playerHealth = PlayerShip.GetComponent<Health>();
        playerRegisterd = true;

        if (playerRegisterd && PlayerShip != null && enemyRegisterd && DefeatedShip != null)
        {
            Initialize();
        }
    }
}
