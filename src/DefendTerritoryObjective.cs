/*
 * Runs a defend-the-territory objective. Enemies spawn at child spawn points on a difficulty-based
 * timer, as long as their total weight stays under a cap, and the mission fails if any territory
 * trigger stays occupied longer than the time limit. Awake adds TriggerObject components to the
 * spawn and territory children, OnEnable subscribes to their callbacks and to the global kill and
 * objective-complete events, and Update polls the occupation timer and spawning. Each spawned
 * enemy is recorded with its weight so that kills lower currentWeight. Once the objective
 * completes, spawning and the occupation check stop, and the enable-objects condition is cleared
 * when the remaining spawned weight reaches zero.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class DefendTerritoryObjective : MonoBehaviour
{
    /// <summary>
    /// Spawnable ship types with their weights; UpdateSpawns only chooses among the heaviest
    /// entries that still fit under MaxWeight.
    /// </summary>
    [SerializeField]
    private EnemySpawnType[] EnemySpawns;
    /// <summary>
    /// Public, but Awake overwrites it with 3, 4 or 5 for Easy, Normal and Hard.
    /// </summary>
    public int MaxWeight;
    /// <summary>
    /// True while at least one territory trigger holds a collider; EnterTerritory sets it and
    /// ExitTerritory clears it.
    /// </summary>
    private bool territoryOccupied;
    /// <summary>
    /// Seconds of continuous occupation after which UpdateTerritory fails the mission.
    /// </summary>
    public float EnemyOccupyTimelimit = 15.0f;
    /// <summary>
    /// Set at the end of Awake and cleared when the mission is failed, which stops Update.
    /// </summary>
    private bool active = false;
    private float occupyStartTime;
    public GameObject EnemyPrefab;
    public string EnemyName;
    private bool defendComplete;

    /// <summary>
    /// One entry per enemy this component spawned, holding the weight it added so that
    /// OnEnemyKilled can subtract exactly that amount.
    /// </summary>
    private List<SpawnedEnemyData> spawnedEnemyData = new List<SpawnedEnemyData>(0);

    /// <summary>
    /// Enemy component on the prefab asset itself; SpawnEnemy writes the chosen ShipType on it
    /// right before instantiating.
    /// </summary>
    private Enemy enemy;

    /// <summary>
    /// Radius given to each spawn point's sphere trigger; a point counts as free only while nothing
    /// is inside it.
    /// </summary>
    private const float SPAWN_TRIGGER_RADIUS = 8.0f;
    private const string ENEMY_SPAWNER_TAG = "VehicleTrigger";
    private const string ENEMY_DETECTION_TAG = "EnemyDetection";
    
    /// <summary>
    /// Sum of SpawnWeight over spawnedEnemyData, compared against MaxWeight to cap how much enemy
    /// weight is out at once.
    /// </summary>
    private float currentWeight = 0.0f;
    private static TweenCallback ctb;

    /// <summary>
    /// Minimum seconds between spawns for each difficulty; harder difficulties spawn more often.
    /// </summary>
    private const float SPAWN_RATE_EASY = 12.0f;
    private const float SPAWN_RATE_NORMAL = 10.0f;
    private const float SPAWN_RATE_HARD = 6.0f;

    private const int MAX_WEIGHT_EASY = 3;
    private const int MAX_WEIGHT_NORMAL = 4;
    private const int MAX_WEIGHT_HARD = 5;

    /// <summary>
    /// Chosen in Awake from the SPAWN_RATE constants and compared with Time.time - lastSpawnTime.
    /// </summary>
    private float enemySpawnRate;

    public Transform TerritoryTriggersParent;
    private TriggerObject[] territoryTriggers;

    public Transform SpawnLocationsParent;
    private SpawnPoint[] spawnLocations;

    public Transform EnemyTargetPositionsParent;
    private List<Transform> enemyTargetPositions = new List<Transform>(0);
    private List<SpawnPoint> emptySpawnPoints;

    /// <summary>
    /// Gains one entry per territory enter event, so the same enemy can appear several times.
    /// </summary>
    private List<Transform> allOccupyingEnemies = new List<Transform>(0);
    /// <summary>
    /// Holds each entering root transform at most once.
    /// </summary>
    private List<Transform> uniqueOccupyingEnemies = new List<Transform>(0);

    private string destroyText = "DESTROY";
    private string occupyingEnemiesText = "OCCUPYING ENEMIES";

    /// <summary>
    /// Time.time of the latest spawn, or of a kill that came after the spawn interval had already
    /// passed.
    /// </summary>
    private float lastSpawnTime;

    /// <summary>
    /// Inspector entry pairing a ship type with the weight it costs, limited to 0..4 in the
    /// inspector.
    /// </summary>
    [Serializable]
    private class EnemySpawnType
    {
        public ShipType EnemyType;
        [Range(0, 4)]
        public int SpawnWeight = 1;
    }

    private class SpawnedEnemyData
    {
        public Transform EnemyTransform;
        public int EnemyWeight;

        public SpawnedEnemyData(Transform _enemyTransform, int _enemyWeight)
        {
            EnemyTransform = _enemyTransform;
            EnemyWeight = _enemyWeight;
        }
    }

    /// <summary>
    /// Spawn transform plus the TriggerObject added to it in Awake, which tells whether the point
    /// is blocked.
    /// </summary>
    private class SpawnPoint 
    {
        public Transform SpawnLocation;
        public TriggerObject SpawnTrigger;

        public SpawnPoint(Transform _spawnLocation)
        {
            SpawnLocation = _spawnLocation;
        } 
    }

    private void Awake() 
    {
        // A difficulty without a case leaves enemySpawnRate at 0 and MaxWeight at its inspector
        // value.
        switch (LoadInScenes.Instance.Difficulty)
        {
            case Difficulty.Easy:
                enemySpawnRate = SPAWN_RATE_EASY;
                MaxWeight = MAX_WEIGHT_EASY;
                break;
            case Difficulty.Normal:
                enemySpawnRate = SPAWN_RATE_NORMAL;
                MaxWeight = MAX_WEIGHT_NORMAL;
                break;
            case Difficulty.Hard:
                enemySpawnRate = SPAWN_RATE_HARD;
                MaxWeight = MAX_WEIGHT_HARD;
                break;
        }

        enemy = EnemyPrefab.GetComponent<Enemy>();
       
        // Every direct child of SpawnLocationsParent becomes a spawn point. TriggerObject.Awake
        // adds a sphere collider to a child that has none, and SetRadius then sets its radius.
        spawnLocations = new SpawnPoint[SpawnLocationsParent.childCount];
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            spawnLocations[i] = new SpawnPoint(SpawnLocationsParent.GetChild(i));
            spawnLocations[i].SpawnTrigger = spawnLocations[i].SpawnLocation.gameObject.AddComponent<TriggerObject>();
            spawnLocations[i].SpawnTrigger.SetRadius(SPAWN_TRIGGER_RADIUS);
        }

        if (TerritoryTriggersParent != null)
        {
            territoryTriggers = new TriggerObject[TerritoryTriggersParent.childCount];
            for (int i = 0; i < territoryTriggers.Length; i++)
            {
                territoryTriggers[i] = TerritoryTriggersParent.GetChild(i).gameObject.AddComponent<TriggerObject>();
                // Territory triggers go on the EnemyDetection layer, so the physics layer settings
                // for that layer decide which colliders can occupy them.
                territoryTriggers[i].SetLayer(LayerMask.NameToLayer(ENEMY_DETECTION_TAG));
            }
        }

        if (EnemyTargetPositionsParent != null)
        {
            enemyTargetPositions = new List<Transform>(0);
            for (int i = 0; i < EnemyTargetPositionsParent.childCount; i++)
            {
                enemyTargetPositions.Add(EnemyTargetPositionsParent.GetChild(i));
            }

            // Publishes the target positions as the BehaviorDesigner global variable
            // ObjectivePositions, converted to a SharedTransformList, for behaviour trees to read.
            GlobalVariables.Instance.SetVariable("ObjectivePositions", (SharedVariable)(SharedTransformList)enemyTargetPositions);
        }

        // Update does nothing until this setup has finished.
        active = true;
    }

    private void OnEnable()
    {
        // Unity runs Awake before OnEnable, so spawnLocations and territoryTriggers exist when
        // these subscriptions are made.
        MissionEvents.OnObjectiveComplete += OnObjectiveComplete;

        // Rebuilt from the spawned list, so re-enabling keeps the weight of enemies spawned
        // earlier.
        currentWeight = 0.0f;
        for (int i = 0; i < spawnedEnemyData.Count; i++)
        {
            currentWeight += spawnedEnemyData[i].EnemyWeight;
        }
        EventManager.OnEnemyKilled += OnEnemyKilled;

        for (int i = 0; i < spawnLocations.Length; i++)
        {
             // A spawn point becoming empty may free a place for the next spawn, so a spawn is
             // tried at once instead of waiting for Update.
             spawnLocations[i].SpawnTrigger.OnTriggerEmptyEvent += UpdateSpawns;
        }

        if (territoryTriggers != null)
        {
            for (int i = 0; i < territoryTriggers.Length; i++)
            {
                // Both the enter and the empty callbacks rerun CheckTerritory, which rescans every
                // trigger, so several triggers act as one territory.
                territoryTriggers[i].OnTriggerEnterEvent += CheckTerritory;
                territoryTriggers[i].OnTriggerEmptyEvent += CheckTerritory;

                territoryTriggers[i].OnTransformEnterEvent += EnterTransform;
                territoryTriggers[i].OnTriggerExitEvent += ExitTrigger;
            }
        }

        // Tries a spawn as soon as the component is enabled; the rate check still applies.
        UpdateSpawns();
    }

    private void OnDisable()
    {
        // Removes exactly the handlers OnEnable added, so repeated enable and disable cycles do
        // not stack them.
        MissionEvents.OnObjectiveComplete -= OnObjectiveComplete;
        EventManager.OnEnemyKilled -= OnEnemyKilled;

        for (int i = 0; i < spawnLocations.Length; i++)
        {
            spawnLocations[i].SpawnTrigger.OnTriggerEmptyEvent -= UpdateSpawns;
        }

        if (territoryTriggers != null)
        {
            for (int i = 0; i < territoryTriggers.Length; i++)
            {
                territoryTriggers[i].OnTriggerEnterEvent -= CheckTerritory;
                territoryTriggers[i].OnTriggerEmptyEvent -= CheckTerritory;

                territoryTriggers[i].OnTransformEnterEvent -= EnterTransform;
                territoryTriggers[i].OnTriggerExitEvent -= ExitTrigger;
            }
        }
    }

    void Start()
    {
        // Replaces the default English labels with localized text.
        destroyText = ScriptLocalization.Get("Objectives/Destroy Text");
        occupyingEnemiesText = ScriptLocalization.Get("Objectives/Occupying Enemies Text");
    }

    void Update()
    {
        if (!active) return;
        if (!defendComplete)
        {
            UpdateTerritory();
            UpdateSpawns();
        }
    }

    private void OnObjectiveComplete()
    {
        // Stops spawning and the occupation timer; ExitTerritory keeps a running occupation from
        // failing the mission.
        defendComplete = true;
        ExitTerritory();
        
        // With no spawned weight left, the condition is cleared after a one-second DOTween delay;
        // otherwise OnEnemyKilled clears it when the last spawned enemy dies.
        if(currentWeight == 0)
        {
            DOVirtual.DelayedCall(1.0f, MissionEvents.ClearEnableGameObjectsCondition);
        }
    }

    private void OnEnemyKilled(Transform enemy)
    {
        // Only enemies spawned here are handled, and the loop returns after the first match.
        for (int i = 0; i < spawnedEnemyData.Count; i++)
        {
            if (spawnedEnemyData[i].EnemyTransform == enemy)
            {
                currentWeight -= spawnedEnemyData[i].EnemyWeight;
                spawnedEnemyData.RemoveAt(i);

                // If the spawn interval had already passed when the kill happened, the timer
                // restarts so the replacement waits a full interval. Example: with a rate of 10, a
                // spawn at 100 and a kill at 115 moves lastSpawnTime to 115, so the next spawn
                // comes after 125. A kill at 105 leaves it unchanged, and spawning resumes after
                // 110.
                if (Time.time - lastSpawnTime > enemySpawnRate)
                {
                    lastSpawnTime = Time.time;
                }

                if (defendComplete)
                {
                    if(currentWeight == 0)
                    {
                        MissionEvents.ClearEnableGameObjectsCondition();
                    }
                }

                return;
            }
        }
    }

    private void CheckTerritory()
    {
        if (defendComplete) return;

        // The territory counts as occupied if any of its triggers is non-empty.
        bool isOccupied = false;
        for (int i = 0; i < territoryTriggers.Length; i++)
        {
            if (!territoryTriggers[i].IsEmpty)
            {
                isOccupied = true;
            }
        }

        // Only transitions change state, so occupyStartTime is set when occupation begins and is
        // not reset by further entries.
        if (isOccupied && !territoryOccupied)
        {
            EnterTerritory();
        }
        else if (!isOccupied && territoryOccupied)
        {
            ExitTerritory();
        }

        // Checks the time limit right away, since this call may come from a trigger event between
        // frames.
        UpdateTerritory();
    }

    private void EnterTerritory()
    {
        occupyStartTime = Time.time;
        territoryOccupied = true;
    }

    private void ExitTerritory()
    {
        territoryOccupied = false;
    }

    private void UpdateTerritory()
    {
        if (defendComplete || !active || !territoryOccupied) return;
        // Example: with the default 15 s limit, an occupation starting at 40 fails the mission on
        // the first check after 55, unless the triggers empty first.
        if(Time.time - occupyStartTime > EnemyOccupyTimelimit)
        {
            MissionEvents.ExternalFailMission();
            // Clearing active stops Update and this check, so the failure is raised only once.
            active = false;
        }
    }

    private void UpdateSpawns()
    {
        // No spawn after completion, while the weight is at or above the cap, or until
        // enemySpawnRate seconds have passed since lastSpawnTime.
        if (defendComplete || currentWeight >= MaxWeight || Time.time - lastSpawnTime < enemySpawnRate) return;
        int highestSpawnWeight = 0;
        List<int> eligibleEnemies = new List<int>(0);
        bool eligibleFound = false;

        // Keeps the indexes of the heaviest types that fit the remaining room, MaxWeight -
        // currentWeight. Example: weights [1, 2, 2] with MaxWeight 4 and currentWeight 1 give room
        // 3. Index 0 sets the best weight to 1, index 1 replaces it with 2, and index 2 ties, so
        // the result is [1, 2]. A type heavier than the room is skipped without resetting the
        // list.
        for(int i = 0; i < EnemySpawns.Length; i++)
        {
            if(highestSpawnWeight == EnemySpawns[i].SpawnWeight)
            {
                if (EnemySpawns[i].SpawnWeight <= MaxWeight - currentWeight)
                {
                    eligibleEnemies.Add(i);
                }
            }
            else if(highestSpawnWeight < EnemySpawns[i].SpawnWeight)
            {
                if (EnemySpawns[i].SpawnWeight <= MaxWeight - currentWeight)
                {
                    eligibleEnemies = new List<int>(0);
                    highestSpawnWeight = EnemySpawns[i].SpawnWeight;
                    eligibleEnemies.Add(i);
                    eligibleFound = true;
                }
            }  
        }

        // After a successful spawn it tries again. With the difficulty spawn rates, the retry
        // stops at the rate check, because SpawnEnemy has just set lastSpawnTime to the current
        // time.
        if (eligibleFound == true && SpawnEnemy(eligibleEnemies))
        {
            UpdateSpawns();
        }       
    }

    void EnterTransform(Transform transform)
    {
        // Receives the root of whatever entered a territory trigger.
        allOccupyingEnemies.Add(transform);
        if (!uniqueOccupyingEnemies.Contains(transform))
        {
            uniqueOccupyingEnemies.Add(transform);        
        }
    }

    void ExitTrigger()
    {
        // Walks backwards so that RemoveAt does not skip the next entry. Entries that are
        // destroyed or whose Health reports dead are removed from both lists, including every
        // duplicate in allOccupyingEnemies.
        for (int i = uniqueOccupyingEnemies.Count - 1; i >= 0; i--)
        {
            if (uniqueOccupyingEnemies[i] == null)
            {
                allOccupyingEnemies.RemoveAll(x => uniqueOccupyingEnemies[i] == x);
                uniqueOccupyingEnemies.RemoveAt(i);
                continue;
            }

            Health health = uniqueOccupyingEnemies[i].GetComponent<Health>();
            if (health != null && !health.IsAlive())
            {
                allOccupyingEnemies.RemoveAll(x => uniqueOccupyingEnemies[i] == x);
                uniqueOccupyingEnemies.RemoveAt(i);
            }
        }
    }

    private bool SpawnEnemy(List<int> enemyIndexes)
    {
        // Only spawn points whose trigger is empty are candidates; with none free the call returns
        // false and UpdateSpawns stops recursing.
        emptySpawnPoints = new List<SpawnPoint>();
        for(int i = 0; i < spawnLocations.Length; i++)
        {
            if (spawnLocations[i].SpawnTrigger.IsEmpty)
            {
                emptySpawnPoints.Add(spawnLocations[i]);
            }
        }

        if (emptySpawnPoints.Count == 0)
        {
            return false;
        }

        // The spawn point and the ship type among the eligible heaviest ones are both picked
        // uniformly at random.
        int spawnIndex = UnityEngine.Random.Range(0, emptySpawnPoints.Count);
        int enemyIndex = enemyIndexes[UnityEngine.Random.Range(0, enemyIndexes.Count)];
        
        // The chosen ShipType is written on the prefab's Enemy component just before Instantiate
        // clones the prefab.
        enemy.ShipType = EnemySpawns[enemyIndex].EnemyType;
        // Created at the spawn point's position and rotation under it, then detached to the scene
        // root.
        GameObject newEnemy = Instantiate(EnemyPrefab, emptySpawnPoints[spawnIndex].SpawnLocation.position, emptySpawnPoints[spawnIndex].SpawnLocation.rotation, emptySpawnPoints[spawnIndex].SpawnLocation);
        newEnemy.transform.SetParent(null);

        spawnedEnemyData.Add(new SpawnedEnemyData(newEnemy.transform, EnemySpawns[enemyIndex].SpawnWeight));
        currentWeight += EnemySpawns[enemyIndex].SpawnWeight;

        // Marks the point occupied at once, before physics reports the new enemy inside its
        // trigger, so the same point is not chosen again in the meantime.
        emptySpawnPoints[spawnIndex].SpawnTrigger.IsEmpty = false;

        lastSpawnTime = Time.time;

        return true;
    }
}
