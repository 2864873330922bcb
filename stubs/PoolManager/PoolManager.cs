// Stand-in for Pool Manager's PathologicalGames.PoolManager and SpawnPool: named pools that spawn clones and reuse despawned ones.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Keeps named pools of prefab clones in a static dictionary that is emptied on each
    /// EngineHost.OnReset. Spawn reuses a clone that Despawn deactivated and filed under its
    /// prefab, or else instantiates a new one. In this stub, reading Pools with an unknown name
    /// creates that pool, whereas Pool Manager throws KeyNotFoundException.
    /// </summary>
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

        static PoolManager()
        {
            EngineHost.OnReset += Pools.Clear;
        }
    }

    /// <summary>The pools by name; asking for a name not yet there makes that pool.</summary>
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!pools.TryGetValue(poolName, out pool))
                {
                    pool = new SpawnPool(poolName);
                    pools[poolName] = pool;
                }
                return pool;
            }
        }

        internal void Clear()
        {
            pools.Clear();
        }
    }

    /// <summary>
    /// Spawn hands out an inactive (despawned) clone of the prefab, reactivated, or a new clone;
    /// Despawn deactivates a spawned instance and keeps it for reuse.
    /// </summary>
    public class SpawnPool
    {
        public readonly string poolName;

        readonly List<Transform> spawned = new List<Transform>();
        readonly Dictionary<GameObject, List<Transform>> despawned = new Dictionary<GameObject, List<Transform>>();
        readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();

        public SpawnPool(string poolName)
        {
            this.poolName = poolName;
        }

        public Transform Spawn(GameObject prefab)
        {
            List<Transform> free;
            if (despawned.TryGetValue(prefab, out free))
            {
                while (free.Count > 0)
                {
                    Transform reused = free[free.Count - 1];
                    free.RemoveAt(free.Count - 1);
                    if (reused == null)
                    {
                        prefabOf.Remove(reused);
                        continue;
                    }
                    spawned.Add(reused);
                    reused.gameObject.SetActive(true);
                    return reused;
                }
            }
            GameObject clone = Object.Instantiate(prefab);
            clone.name = prefab.name + "(Clone)";
            Transform instance = clone.transform;
            prefabOf[instance] = prefab;
            spawned.Add(instance);
            if (!clone.activeSelf)
            {
                clone.SetActive(true);
            }
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (instance == null || !spawned.Remove(instance))
            {
                return;
            }
            instance.gameObject.SetActive(false);
            GameObject prefab;
            if (prefabOf.TryGetValue(instance, out prefab))
            {
                List<Transform> free;
                if (!despawned.TryGetValue(prefab, out free))
                {
                    free = new List<Transform>();
                    despawned[prefab] = free;
                }
                free.Add(instance);
            }
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && spawned.Contains(instance);
        }
    }
}
