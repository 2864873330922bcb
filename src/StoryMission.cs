/*
 * Sets up a story quest mission. Awake takes the current enemy data; if it is still missing,
 * OnEnable builds it from the quest's required level and stores it back. OnEnable also scales the
 * mission's destructible targets by that level and a per-quest difficulty. Start points the last
 * DestroyTargets condition at those destructibles before the base mission starts.
 */
using UnityEngine;
using WelbeVel.Utility;

public class StoryMission : Mission
{
    public MissionDestructibles DynamicDestructibles;
    public NodeNetwork spawnNetwork;
    public Transform PlayerSpawner;
    public Transform SpawnParent;
    private GameObject spawnPrefab;
    private MissionMap.EnemyShipData enemyShipData;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (enemyShipData == null)
        {
            Debug.LogError("Enemy ship data is null, creating new one");
            // Uses the current quest's LevelRequired and writes the new data back to
            // PlayerData.CurrentEnemy so that other readers see it.
            enemyShipData = new MissionMap.EnemyShipData(WelbeVel.Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[WelbeVel.Singleton<Account>.Instance.CurrentStoryQuestIndex].LevelRequired);
            PlayerData.CurrentEnemy = enemyShipData;
        }

        if (DynamicDestructibles != null)
        {
            // SetDestructibles runs first; SetEnemyValues then scales whatever DestructibleItems
            // holds.
            DynamicDestructibles.SetDestructibles();
            this.SetEnemyValues(DynamicDestructibles.DestructibleItems);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected void Awake()
    {
        enemyShipData = PlayerData.CurrentEnemy;
    }

    protected override void Start()
    {
        ObjectiveConditionData objCondData = null;
        // Scans every condition of every objective; if several are DestroyTargets, the last one
        // found is used.
        for (int tObjective = 0; tObjective < this.Objectives.Count; tObjective++)
        {
            for (int tCondition = 0; tCondition < this.Objectives[tObjective].ObjectiveConditionData.Count; tCondition++)
            {
                if (this.Objectives[tObjective].ObjectiveConditionData[tCondition].ConditionType == ConditionType.DestroyTargets)
                {
                    objCondData = this.Objectives[tObjective].ObjectiveConditionData[tCondition];
                }
            }
        }

        if (objCondData != null && this.DynamicDestructibles != null)
        {
            // The required target count equals the number of destructible items, set before
            // base.Start reads the objectives.
            objCondData.RequiredTargets = (uint)(this.DynamicDestructibles.DestructibleItems.Length);
            objCondData.Destructibles = new MissionDestructibles[] { this.DynamicDestructibles };
        }
        base.Start();
    }
    
    
    public void SetEnemyValues(Transform[] enemies)
    {
        Enemy enemy;
        GroundEnemy groundEnemy;
        Health health;

        int count = enemies.Length;
        // Quests not listed below keep a difficulty of 1.
        float diffuculty = 1f;
        
        StoryQuestID storyID = WelbeVel.Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[WelbeVel.Singleton<Account>.Instance.CurrentStoryQuestIndex].ID;
        if (storyID == StoryQuestID.StoryQuest2) { diffuculty = 0.25f; }
        if (storyID == StoryQuestID.StoryQuest3) { diffuculty = 0.25f; }
        if (storyID == StoryQuestID.StoryQuest5) { diffuculty = 0.4f; }
        if (storyID == StoryQuestID.StoryQuest6) { diffuculty = 0.55f; }
        if (storyID == StoryQuestID.StoryQuest7) { diffuculty = 0.5f; }
        if (storyID == StoryQuestID.StoryQuest8) { diffuculty = 0.5f; }
        if (storyID == StoryQuestID.StoryQuest9) { diffuculty = 0.75f; }


        
        float maxIncreaseValue = 0.5f;
        // The level is half the enemy data level, truncated and clamped to 1–100, e.g. Level 9
        // gives 4 and Level 1 gives 1.
        int level = Mathf.Clamp((int) (this.enemyShipData.Level * maxIncreaseValue), 1, 100);

        // With level 4 and difficulty 0.5, damage is (10+20)*0.5 = 15, health is (11+(4+0.4)*4)*1
        // = 28.6 and speed is 20.8.
        float damage = (10 + (5 * level)) * diffuculty;
        float health_itself = (11f + (((4f + (0.1f * level)) * level))) * (diffuculty * 2f);
        float speed = 20f + (0.2f * level);
        for (int i = 0; i < count; i++)
        {
            enemy = enemies[i].GetComponent<Enemy>();
            health = enemies[i].GetComponent<Health>();

            // Every item needs a Health component; GetComponent returns null otherwise and this
            // assignment throws.
            health.StartHealth = health_itself;
            health.StartSailIntegrity = health_itself / 4f;

            // Enemy takes precedence over GroundEnemy; an item with neither gets only its health
            // values.
            if (enemy != null)
            {
                enemy.Level = level;
                enemy.Damage = damage;
                enemy.Speed = speed;
            }
            else
            {
                groundEnemy = enemies[i].GetComponent<GroundEnemy>();
                if (groundEnemy != null)
                {
                    groundEnemy.Level = level;
                    groundEnemy.Damage = damage;
                    groundEnemy.Speed = speed;
                }
            }
        }
    }
}
