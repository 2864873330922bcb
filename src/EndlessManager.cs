/*
 * Runs an endless mode wave by wave. Each wave turns a growing weight budget into a queue of enemy
 * types and keeps at most five of them spawned at once. Kill events drain the queue until the wave
 * is finished. Player death first offers one repair and after that fails the wave. The per-wave
 * and running reward tallies are updated at either end. Awake sets the scaling state and Start
 * builds the first wave, so the player must already be registered by then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.UI;

public class EndlessManager : MonoBehaviour
{
	/// <summary>
	/// Set in OnEnable, so it refers to the most recently enabled manager.
	/// </summary>
	public static EndlessManager Instance;

    [Serializable]
    public class EndlessEnemy
    {
        public ShipType Type;
        public int StartLevel;
        public int Weight = 1;
    }

    [Serializable]
    public class WaveStats
    {
        public int Kills;
        public int KillRewards;
        public int WaveRewardsSoft;
        public int WaveRewardsHard;
        public float ItemDropsSoft;
        public float ItemDropsHard;
    }

    [Header("Level Stats")]
    public float StartWeight;
    public float WeightIncreasePerLevel;
    public float ExponentialWeightIncrease;
    public int StatsIncreasePerLevel;

    [Header("Editor Testing")]
    public int TestWave;

    [Header("Resources")]
    public GameObject EnemyPrefab;

    [Header("Special Spawns")]
    [Tooltip("A boss will spawn after every X waves")]
    public int BossSpawnInterval;

    public List<EndlessEnemy> Enemies = new List<EndlessEnemy>();

    public List<Transform> Spawns = new List<Transform>();

    List<EndlessEnemy> timeline = new List<EndlessEnemy>();

    List<Transform> usedSpawns = new List<Transform>();


    /// <summary>
    /// The current wave's enemy weight budget. It grows by weightIncrease each wave, and
    /// weightIncrease itself grows by ExponentialWeightIncrease. Example: start 10, increase 2,
    /// exponential 1 gives budgets of 10, 12, 15 and 19.
    /// </summary>
    float curWeight;

    float weightIncrease;

    int wave;

    /// <summary>
    /// The number of spawned enemies not yet reported killed; SpawnEnemies tops it up to 5.
    /// </summary>
    int enemyCounter;

    float statsModifier;

    /// <summary>
    /// The first StartWave spawn reads this, so OnRegisterPlayer must fire before Start.
    /// </summary>
    Player player;

    int nextBossWave;

    bool usedRevive;

    WaveStats currentWaveStats;

    WaveStats totalWaveStats;

    public int CurrentWave
    {
        get
        {
            return wave;
        }
    }

    public WaveStats CurrentWaveStats
    {
        get
        {
            return currentWaveStats;
        }
    }

    public WaveStats TotalWaveStats
    {
        get
        {
            return totalWaveStats;
        }
    }




    void OnEnable()
    {
        Instance = this;

        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;

        EventManager.OnPlayerKilled += EventManager_OnPlayerKilled;
        EventManager.OnWaveClearAnimationFinished += EventManager_OnWaveClearAnimationFinished;
        EventManager.OnWaveFailAnimationFinished += EventManager_OnWaveFailAnimationFinished;
        EventManager.OnEmergencyRepairShip += EventManager_OnEmergencyRepairShip;
    }

    void OnDisable()
	{
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;

        EventManager.OnPlayerKilled -= EventManager_OnPlayerKilled;
        EventManager.OnWaveClearAnimationFinished -= EventManager_OnWaveClearAnimationFinished;
        EventManager.OnWaveFailAnimationFinished -= EventManager_OnWaveFailAnimationFinished;
        EventManager.OnEmergencyRepairShip -= EventManager_OnEmergencyRepairShip;
    }

    void Awake()
    {
        curWeight = StartWeight;
        weightIncrease = WeightIncreasePerLevel;
        statsModifier = 1f;

        if (Application.isEditor)
        {
            // Applies the per-wave growth TestWave times, so scenes played in the editor start
            // with a scaled-up budget.
            wave = TestWave;

            for (int i = 0; i < wave; i++)
            {
                curWeight += weightIncrease;
                weightIncrease += ExponentialWeightIncrease;
                // StatsIncreasePerLevel is a percentage: 15 adds 0.15 per wave.
                statsModifier += StatsIncreasePerLevel / 100f;
            }
        }
        else
        {
            wave = 1;
        }
    
        enemyCounter = 0;
        nextBossWave = BossSpawnInterval;
        usedRevive = false;

        totalWaveStats = new WaveStats();
    }

    void Start()
    {
        StartWave();
    }

    void EventManager_OnEmergencyRepairShip()
    {
        // Restarts the same wave: NextWave is not called, so the budget and wave number stay
        // unchanged.
        LoadInScenes.Instance.ReloadAnimationScenes();
        ResetPlayer();
        ResetProjectiles();
        ClearEnemies();
        StartWave();
    }

    void EventManager_OnWaveClearAnimationFinished()
    {
        MenuManager.Instance.OpenMenu("WaveComplete", false, true);
    }

    void EventManager_OnWaveFailAnimationFinished()
    {
        MenuManager.Instance.OpenMenu("EndofEndless", false, true);
    }

    void EventManager_OnPlayerKilled()
    {
        // usedRevive is cleared only in Awake, so a run allows a single repair.
        if (!usedRevive)
        {
            MenuManager.Instance.OpenMenu("EmergencyRepair", false, true);
            usedRevive = true;
        }
        else
        {
            WaveFailed();
        }
    }

    void EventManager_OnEnemyKilled(Transform item)
    {
        // The Max keeps the counter from going below zero if more kills are reported than were
        // spawned.
        enemyCounter = Mathf.Max(0, enemyCounter - 1);
        currentWaveStats.Kills++;

        if (enemyCounter <= 0 && timeline.Count == 0)
        {
            WaveFinished();
        }
        else
        {
            // Cancelling first merges several quick kills into one refill, 2.5 to 5 seconds after
            // the latest kill.
            CancelInvoke("SpawnEnemies");
            Invoke("SpawnEnemies", UnityEngine.Random.Range(2.5f, 5f));
        }
    }

    void EventManager_OnRegisterPlayer(Transform item)
    {
        player = item.GetComponent<Player>();
    }

	public void LoadNextWave()
	{
        EventManager.ChangeTimeScale(1f, true);
        LoadInScenes.Instance.ReloadAnimationScenes();
        ResetPlayer();
        ResetProjectiles();
        // ClearEnemies empties the queue and counter, so it must run before StartWave. NextWave
        // must also come first, so the new wave uses the raised budget.
        ClearEnemies();
        NextWave();
        StartWave();
    }


    public void NextWave()
	{
		curWeight += weightIncrease;
		weightIncrease += ExponentialWeightIncrease;

        statsModifier += StatsIncreasePerLevel / 100f;

		wave++;
	}

	void StartWave()
	{
        currentWaveStats = new WaveStats();

        timeline.Clear();

        // The cast truncates the budget, so 12.7 gives 12.
        int remainingWeight = (int)curWeight;
        int startEnemy = GetHighestPossibleEnemy();

        int enemy = startEnemy;

        // Fills the queue greedily from the strongest unlocked type downward, wrapping round.
        // Example: weights [1,2,5] with a budget of 12 yield 5,2,1,2,1,1.
        while (remainingWeight > 0)
        {
            if (Enemies[enemy].Weight <= remainingWeight)
            {
                timeline.Add(Enemies[enemy]);
                remainingWeight -= Enemies[enemy].Weight;
            }

            enemy--;

            if (enemy < 0)
            {
                // This stops the loop once even Enemies[0] no longer fits. Enemies must not be
                // empty.
                if (Enemies[0].Weight > remainingWeight)
                {
                    break;
                }

                enemy = startEnemy;
            }
        }


        // On boss waves, the first type not yet unlocked is appended once, after the normal
        // enemies.
        if (wave == nextBossWave)
        {
            nextBossWave += BossSpawnInterval;
            if (startEnemy + 1 < Enemies.Count)
            {
                timeline.Add(Enemies[startEnemy + 1]);
            }
        }
        
        SpawnEnemies();

        EventManager.WaveStart(wave);
	}

	void SpawnEnemies()
	{
		while (enemyCounter < 5)
		{
			if (timeline.Count == 0) 
				break;
			
			Transform spawnPoint = null;
			int attempt = 0;
			while (spawnPoint == null)
			{
				int spawn = UnityEngine.Random.Range(0, Spawns.Count);
				float dist = (Spawns[spawn].position - player.transform.position).sqrMagnitude;
				// && binds before ||. A spawn is accepted when its squared distance lies between
				// 1,000,000 and 5,000,000 (about 1000 to 2236 units). After five misses, the next
				// pick is taken regardless. Spawns must not be empty.
				if (attempt > 4 || dist > 1000 * 1000 && dist < 5000000)
				{
					spawnPoint = Spawns[spawn];
				}
				else
				{
					attempt++;
				}
			}

			GameObject go = Instantiate(EnemyPrefab, spawnPoint.position, spawnPoint.rotation);

			EndlessAI endless = go.GetComponent<EndlessAI>();
			// The flag turns true five waves after a type unlocks, e.g. from wave 8 for StartLevel
			// 3.
			endless.SetEnemy(timeline[0].Type, statsModifier, timeline[0].StartLevel + 5 <= wave);

			timeline.RemoveAt(0);

			enemyCounter++;
		}
	}

	void ClearEnemies()
	{
		var originals = GameObject.FindGameObjectsWithTag("Enemy");

		for (int i = 0; i < originals.Length; i++)
		{
			Destroy(originals[i]);
		}

		timeline.Clear();
		// Resetting the counter lets the next StartWave spawn a full five.
		enemyCounter = 0;
	}

    public void ResetPlayer()
    {
        player.transform.position = GameObject.FindObjectOfType<PlayerSpawner>().transform.position;
        player.ResetSpeed();
        player.ResetFlag();

        EventManager.UpdateSteeringInputChanged(0);
        EventManager.UpdateThrottleInputChanged(0);
    }

    void ResetProjectiles()
    {
        var projectiles = GameObject.FindObjectsOfType<Projectile>();
        for (int i = 0; i < projectiles.Length; i++)
        {
            projectiles[i].DoSelfDestruct();
        }
    }

	void WaveFinished()
	{
		Debug.Log("Finished!");

        FetchStats();

		EventManager.WaveClear(wave);
    }

    void WaveFailed()
    {
        Debug.Log("Failed!");

        FetchStats();

        EventManager.WaveFailed(wave);
    }

    void FetchStats()
    {
        // GameStats holds run-wide counts, so subtracting the totals already credited leaves this
        // wave's share. Example: 30 units destroyed with 22 credited gives 8.
        currentWaveStats.KillRewards = GameStats.Instance.UnitsDestroyed - totalWaveStats.KillRewards;
        currentWaveStats.ItemDropsSoft = GameStats.Instance.TotalPickedUpCash - totalWaveStats.ItemDropsSoft;
        currentWaveStats.ItemDropsHard = GameStats.Instance.TotalPickedUpGold - totalWaveStats.ItemDropsHard;
        // Wave 4 earns 75 + 4 × 25 = 175.
        currentWaveStats.WaveRewardsSoft = 75 + wave * 25;
        currentWaveStats.WaveRewardsHard = 1;

        totalWaveStats.Kills += currentWaveStats.Kills;
        totalWaveStats.KillRewards += currentWaveStats.KillRewards;
        totalWaveStats.WaveRewardsSoft += currentWaveStats.WaveRewardsSoft;
        totalWaveStats.WaveRewardsHard += currentWaveStats.WaveRewardsHard;
        totalWaveStats.ItemDropsSoft += currentWaveStats.ItemDropsSoft;
        totalWaveStats.ItemDropsHard += currentWaveStats.ItemDropsHard;
    }

    int GetHighestPossibleEnemy()
    {
        // Picks the last index whose StartLevel has been reached, so the list is expected in
        // unlock order. Example: start levels [1,1,3,6] at wave 4 give index 2. If none is
        // unlocked, it falls back to 0.
        for (int i = Enemies.Count - 1; i > -1; i--)
        {
            if (Enemies[i].StartLevel <= wave)
            {
                return i;
            }
        }

        return 0;
    }

    public void GetWeightValues(out float startWeight, out float weightIncreasePerLevel, out float exponentialWeightIncrease)
    {
        startWeight = StartWeight;
        weightIncreasePerLevel = WeightIncreasePerLevel;
        exponentialWeightIncrease = ExponentialWeightIncrease;
    }
}
