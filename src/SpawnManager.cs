/*
 * Routes EventManager spawn and despawn requests to the PoolManager pools named "Projectiles" and
 * "Ships". Pools are looked up in Start and again lazily when a field is still null, so requests
 * arriving before Start also reach a pool.
 */
using UnityEngine;

using PathologicalGames;
using WelbeVel;

public class SpawnManager : MonoBehaviour
{
    private SpawnPool projectilePool;
    private SpawnPool ShipsPool;

    void OnEnable()
	{
		EventManager.OnRequestSpawnProjectile += EventManager_OnRequestSpawnProjectile;
		EventManager.OnDespawnProjectile += EventManager_OnDespawnProjectile;
        EventManager.OnRequestEnemy += EventManager_OnRequestEnemy;
        EventManager.OnShipRecycle += EventManager_OnEnemyRecycle;
	}

	void OnDisable()
	{
		EventManager.OnRequestSpawnProjectile -= EventManager_OnRequestSpawnProjectile;
		EventManager.OnDespawnProjectile -= EventManager_OnDespawnProjectile;
        EventManager.OnRequestEnemy -= EventManager_OnRequestEnemy;
        EventManager.OnShipRecycle -= EventManager_OnEnemyRecycle;
    }

    void Start()
    {
        projectilePool = PoolManager.Pools["Projectiles"];
        ShipsPool = PoolManager.Pools["Ships"];
    }

    GameObject EventManager_OnRequestEnemy(GameObject item)
    {
        if (ShipsPool == null)
            ShipsPool = PoolManager.Pools["Ships"];

        // Returns the GameObject of the pooled instance rather than the prefab passed in.
        return ShipsPool.Spawn(item).gameObject;
    }

    void EventManager_OnEnemyRecycle(Transform item)
    {
        // Null items are ignored.
        if (item == null)
            return;
        if (ShipsPool == null)
            ShipsPool = PoolManager.Pools["Ships"];
		if (ShipsPool != null)
		{
			// The ship is reparented under this manager before it goes back to the pool.
			item.SetParent (transform);
			ShipsPool.Despawn(item.transform);
		}
    }

	GameObject EventManager_OnRequestSpawnProjectile(GameObject item)
	{
        if (projectilePool == null)
            projectilePool = PoolManager.Pools["Projectiles"];

        return projectilePool.Spawn(item).gameObject;
	}

	void EventManager_OnDespawnProjectile(GameObject item)
	{
        if (projectilePool == null)
            projectilePool = PoolManager.Pools["Projectiles"];
        // Only items the pool reports as spawned are despawned; any other object is left alone.
        if (projectilePool != null && projectilePool.IsSpawned(item.transform))
		{
			projectilePool.Despawn(item.transform);
        }
	}
}
