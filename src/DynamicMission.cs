/*
 * Sets up a mission around one enemy ship and optional add ships placed on a node network. Awake
 * reads the current enemy data and picks the prefab from the Database. Start fills in default data
 * if none exists and puts the player on a random node. It spawns the main enemy at a connected
 * node and one add per Adds entry around it, then gives them to DynamicDestructibles. It also sets
 * the last DestroyTargets condition it finds to require all of them before base.Start runs.
 * SpawnEnemy and SpawnAdds work out level, damage, health and speed from the enemy data and the
 * dynamic difficulty.
 */
using UnityEngine;
using System;
using WelbeVel;
using System.Collections.Generic;

public class DynamicMission : Mission
{
    /// <summary>
    /// Optional; when null, the spawned ships are not registered and no objective count is changed.
    /// </summary>
    public MissionDestructibles DynamicDestructibles; // makes code more flexible

    public NodeNetwork spawnNetwork;
    public Transform PlayerSpawner;
    public Transform SpawnParent;

    GameObject spawnPrefab;
    MissionMap.EnemyShipData enemyShipData;

    /// <summary>
    /// Index of the next Adds entry that SpawnAdds uses; it goes up by one per add.
    /// </summary>
    int addCounter;
    /// <summary>
    /// Level shared by all adds; -1 means it is not computed yet, so the first SpawnAdds call sets
    /// it and later calls reuse it.
    /// </summary>
    int addLevel = -1;

    public DynamicMission()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected void Awake()
    {
        // hardcodes test unit
        enemyShipData = PlayerData.CurrentEnemy;

        // The flag picks which Database enemy entry supplies the prefab for both the main ship and
        // the adds, and it also sets the logged text.
        bool hardcode_Wanderer = true;
        string withWarning = hardcode_Wanderer ? "<color=green>Wanderer</color>." : "<color=orange>Test Unit</color>. Test unit is added to the Database, be carefull... Click here to edit spawn";

        Debug.LogError("<color=red>Hardcoded:</color> Currently spawning the " + withWarning + " -Robin");

        if (hardcode_Wanderer)
            spawnPrefab = WelbeVel.Singleton<Database>.Instance.GetEnemy("Wanderer").Prefab;
        else
            spawnPrefab = WelbeVel.Singleton<Database>.Instance.GetEnemy("Test").Prefab;


    }

    protected override void Start()
    {
        // SpawnEnemy and SpawnAdds read DynamicDifficulty from PlayerData.CurrentEnemy, so the
        // fallback data is stored there as well as in the field.
        if (enemyShipData == null)
        {
            Debug.LogError("Enemy ship data is null, creating new one");
            enemyShipData = new MissionMap.EnemyShipData(WelbeVel.Singleton<Account>.Instance.Level);
            PlayerData.CurrentEnemy = enemyShipData;
        }

        // hack for spawning enemies
        spawnNetwork = FindObjectOfType<NodeNetwork>();
        // Random.Range with int bounds leaves out the upper bound, so any index from 0 to Length-1
        // can be picked.
        NodeNetwork.Node randomNode = spawnNetwork.Nodes[UnityEngine.Random.Range(0, spawnNetwork.Nodes.Length)];
	
		PlayerSpawner.position =  randomNode.myTransform.position;

        Debug.Log("<color=yellow>Todo:</color> Set random enemies here");

        // our own position is some point that is connected to our nodes
        Transform spawn = randomNode.NodeConnections[UnityEngine.Random.Range(0, randomNode.NodeConnections.Length)];

        // The main enemy is placed exactly on the connected node, and SpawnAdds scatters the adds
        // around that same node.
        List<Transform> enemies = new List<Transform>();
        enemies.Add(SpawnEnemy(spawnPrefab, spawn.position));

        if (enemyShipData.Adds != null)
        {
            int addLength = enemyShipData.Adds.Length;
            if (addLength > 0)
            {
                for (int i = 0; i < addLength; i++)
                {
                    enemies.Add(SpawnAdds(spawnPrefab, spawn));
                }
            }
        }

        if (DynamicDestructibles != null) // makes code more flexible
            DynamicDestructibles.SetDestructibles(enemies);

		// Turns the player spawner to face the enemy spawn point.
		PlayerSpawner.LookAt(spawn.position);

        // Set amount dynamically for the objective completing
        ObjectiveConditionData comparer = null;
        // Every objective is scanned, and a later DestroyTargets condition replaces an earlier
        // match.
        for(int j = 0; j < Objectives.Count; j++)
        {
            for(int i = 0; i < Objectives[j].ObjectiveConditionData.Count; i++)
            {                
				if(Objectives[j].ObjectiveConditionData[i].ConditionType == ConditionType.DestroyTargets)
				{
					comparer = Objectives[j].ObjectiveConditionData[i];
				}
            }
        }
		if(comparer != null && DynamicDestructibles != null) // makes code more flexible
		{
			// The required kills equal the number of items DynamicDestructibles holds, and the
			// condition then tracks only that group.
			comparer.RequiredTargets = (uint)DynamicDestructibles.DestructibleItems.Length;
            comparer.Destructibles = new MissionDestructibles[]{DynamicDestructibles};
		}

		// The base start runs last, after the condition data has been changed.
		base.Start();
    }

    private Transform SpawnEnemy(GameObject prefab, Vector3 position)
    {
        var spawnedEnemy = GameObject.Instantiate(prefab, position, Quaternion.identity);

        Enemy enemy = spawnedEnemy.GetComponent<Enemy>();
        EnemyHealth health = spawnedEnemy.GetComponent<EnemyHealth>();

        // If there are any adds, the main ship's level drops to 75 percent; for example, level 20
        // with adds gives (int)15, then clamped to 1..100.
        float masterMod = (enemyShipData.Adds != null && enemyShipData.Adds.Length > 0) ? .75f : 1f;

        int level = Mathf.Clamp((int)(enemyShipData.Level * masterMod), 1, 100);

        enemy.Level = level;
        enemy.Name = enemyShipData.Name;
        enemy.ShipType = enemyShipData.ShipType;
        enemy.Faction = enemyShipData.Faction;

        Debug.Log($"Combat level is: {level}");
        Debug.Log($"Dynamic difficulty is: {PlayerData.CurrentEnemy.DynamicDifficulty}");

        // Example: level 15 with DynamicDifficulty 2 gives combat level 17, damage 8 + 85 = 93 and
        // speed 20 + 3.4 = 23.4, capped at 50.
        float combatLevel = level + PlayerData.CurrentEnemy.DynamicDifficulty;
        float damage = 8f + 5f * combatLevel;

        // Health ignores difficulty: level 15 gives 8 + (3 + 1.5) * 15 = 75.5, and sail integrity
        // is a quarter of that.
        float startHealth = 8 + (3f + 0.1f * level) * level;

		float speed = Mathf.Min(20f + 0.2f * combatLevel, 50f);

        enemy.Damage = damage;
        health.StartHealth = startHealth;
        health.StartSailIntegrity = startHealth / 4f;
        enemy.Speed = speed;
		
		return spawnedEnemy.transform;
    }

    private Transform SpawnAdds(GameObject prefab, Transform spawn)
    {
        // Adds land at a random point within 100 units of the spawn on the horizontal plane, with
        // the circle's Y used as world Z.
        var randomCirclePosition = UnityEngine.Random.insideUnitCircle * 100f;
        Vector3 position = spawn.position + new Vector3(randomCirclePosition.x, 0f, randomCirclePosition.y);
        var spawned = GameObject.Instantiate(prefab, position, Quaternion.identity);

        Enemy enemy = spawned.GetComponent<Enemy>();
        EnemyHealth health = spawned.GetComponent<EnemyHealth>();

        // Start calls this once per Adds entry, so addCounter walks through Adds in order and
        // stays in range.
        ShipType addType = enemyShipData.Adds[addCounter];
        addCounter++;

        if (addLevel == -1)
        {
            // Adds use 40 percent of the enemy level, so level 20 gives 8.
            addLevel = Mathf.Clamp((int)(enemyShipData.Level * .4f), 1, 100);
        }


        enemy.Level = addLevel;
        enemy.Name = string.Empty;
        enemy.ShipType = addType;

        float combatLevel = addLevel + PlayerData.CurrentEnemy.DynamicDifficulty;
        float damage = 10f + 5f * combatLevel;

        // Adds get larger base numbers than the main ship: level 8 gives health 11 + (4 + 0.8) * 8
        // = 49.4.
        float startHealth = 11 + (4f + 0.1f * addLevel) * addLevel;

        float speed = Mathf.Min(20f + 0.2f * combatLevel, 50f);

        enemy.Damage = damage;
        health.StartHealth = startHealth;
        health.StartSailIntegrity = startHealth / 4f;
        enemy.Speed = speed;

        PlayerData.CurrentEnemy = enemyShipData;

		return spawned.transform;
    }
}
