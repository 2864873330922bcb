/*
 * Accumulates session statistics: cash and gold from pickups, destruction rewards from ships
 * killed, and damage taken by the player. Handlers are attached in Awake and detached in
 * OnDestroy, so counting continues while the component is disabled.
 */
using UnityEngine;

public class GameStats : MonoBehaviour
{

    public float TotalPickedUpCash;
    public float TotalPickedUpGold;
    public int UnitsDestroyed;
    [HideInInspector]
    public Player player;

    public static GameStats Instance;

    public int DamageCost
    {
        get
        {
            // Damage is start health minus current health, rounded. For example 100 - 63.4 gives
            // 37. It is 0 without a registered player or Health component.
            if (player == null)
                return 0;
            Health playerHealth = player.GetComponent<Health>();
            if (playerHealth != null)
                return Mathf.RoundToInt(playerHealth.StartHealth - playerHealth.CurrentHealth);
            return 0;
        }
    }

    void Awake()
    {
        Instance = this;

		EventManager.OnPickup += OnPickup;
        EventManager.OnRegisterPlayer += RegisterPlayer;
        EventManager.OnEnemyKilled += OnEnemyKilledCounter;
        // Ally deaths use the same counter, so they add to UnitsDestroyed as well.
        EventManager.OnAllyKilled += OnEnemyKilledCounter;
    }

    void RegisterPlayer(Transform trans)
    {
        player = trans.GetComponent<Player>();
    }

    void OnDestroy()
    {
        EventManager.OnPickup -= OnPickup;
        EventManager.OnEnemyKilled -= OnEnemyKilledCounter;
        EventManager.OnAllyKilled -= OnEnemyKilledCounter;
        EventManager.OnRegisterPlayer -= RegisterPlayer;
    }

    void OnEnemyKilledCounter(Transform trans)
    {
        CharacterShip characterShip = trans.GetComponent<CharacterShip>();

        // Only ships whose Data is EnemyShipData count, and each adds its DestructionReward rather
        // than 1.
        if (characterShip != null && characterShip.Data as EnemyShipData != null)
        {
            EnemyShipData enemyShipData = (EnemyShipData)characterShip.Data;
            if (enemyShipData != null)
            {
                UnitsDestroyed += enemyShipData.DestructionReward;
            }
        }
    }

    void OnPickup(PickupType pickupType, float value)
    {
        // Pickup types other than Gold and Cash are ignored.
        switch (pickupType)
        {
            case PickupType.Gold:
                TotalPickedUpGold += value;
                break;

            case PickupType.Cash:
                TotalPickedUpCash += value;
                break;
        }
    }
}
