/*
 * Runs an ambush. OnEnable makes every listed enemy wait, and from Start a coroutine turns a
 * random living enemy hostile every 20 seconds, dropping any null or dead one it draws. Kill
 * events remove enemies from the list. When the list empties, Final becomes hostile, or in
 * kill-remaining mode the objective completes, and the coroutine is stopped.
 * StartKillRemainingEnemies switches to that mode, or completes after one second if no living
 * enemy is left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SequentialAttack : MonoBehaviour
{
	public List<StoryEnemy> Enemies = new List<StoryEnemy>();
    public StoryEnemy Final;
	
	bool objectiveIsKillRemaining;
	
	void OnEnable()
	{
		for (int count = Enemies.Count, i = 0; i < count; i++)
		{
			Enemies[i].Wait();
		}

        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
	}

    void OnDisable()
    {
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
    }

    private void EventManager_OnEnemyKilled(Transform enemy)
    {
        // A kill of an object that is not in the list only leads to the empty-list check.
        StoryEnemy storyEnemy = enemy.GetComponent<StoryEnemy>();
        if (Enemies.Contains(storyEnemy))
        {
            Enemies.Remove(storyEnemy);
        }

        if (Enemies.Count == 0)
        {
            if (objectiveIsKillRemaining)
            {
                CompleteObjective();
            }
            else
            {
                Final.BecomeHostile();
            }
            // Stopped by name, matching the string-based StartCoroutine call.
            StopCoroutine("SendEnemies");
        }
    }

    void Start () 
    {
        StartCoroutine("SendEnemies");
        MissionEvents.ForceObjectiveText("SM2 Objective 1", "Survive the Ambush");
    }
    
    IEnumerator SendEnemies()
    {
        WaitForSeconds wfs = new WaitForSeconds(20.0f);

        while (Enemies.Count > 0)
        {
            int random = -1;
            // Draws until a living enemy is found or the list runs out; a drawn enemy may already
            // be hostile, and it stays in the list.
            while (random == -1 && Enemies.Count > 0)
            {
                random = Random.Range(0, Enemies.Count);
                if (Enemies[random] != null && Enemies[random].Health.IsAlive())
                {
                    Enemies[random].BecomeHostile();
                }
                else
                {
                    Enemies.RemoveAt(random);
                    random = -1;
                }
            }

            yield return wfs;
        }

        // Reached when the list empties inside the coroutine.
        Final.BecomeHostile();
    }

    void CompleteObjective()
    {
        MissionEvents.ClearEnableGameObjectsCondition();
    }

    public void OnFinalKilled()
    {
        CompleteObjective();
    }

    public void StartKillRemainingEnemies()
    {
        bool enemyFound = false;
        for (int i = 0, numOfEnemies = Enemies.Count; i < numOfEnemies; i++)
        {
            if (Enemies[i] != null && Enemies[i].Health.IsAlive())
            {
                enemyFound = true;
                break;
            }
        }

        if (!enemyFound)
        {
            // Invoke calls CompleteObjective by name after one second.
            Invoke("CompleteObjective", 1.0f);
        }
        else
        {
            MissionEvents.ForceObjectiveText("SM7 Objective 2", "Kill the remaining Pirates");
            objectiveIsKillRemaining = true;
        }
    }
}
