/*
 * Keeps gameplay state while enabled, by subscribing to EventManager and MissionEvents handlers
 * and answering them. It records the player, allies and enemies, and publishes the ally and enemy
 * lists to Behavior Designer globals. Ship visibility events feed visibleTargets. The
 * CheckTargetsInRange coroutine moves ships between visibleTargets and inRangeTargets. Target
 * selection reads inRangeTargets and announces its choice through EventManager.TargetChanged,
 * which comes back through OnTargetChanged to set curTarget. A running count of live enemies
 * decides when the last kill drops a loot pile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Set in OnEnable, so it refers to the most recently enabled manager.
    /// </summary>
    public static GameManager Instance;
    /// <summary>
    /// Starts at 1 and rises by one per ally registration, giving each ally the next nav agent
    /// priority.
    /// </summary>
    private int allyCounter = 1;
    /// <summary>
    /// OnEnable resets this to 1 before any registration, so enemies get priorities 1, 2, 3 and so
    /// on; the initializer value is overwritten.
    /// </summary>
    private int priorityCounter = 11;
    private List<GameObject> allyTargetsList = new List<GameObject>();
    private List<GameObject> AllEnemysList = new List<GameObject>();

    public GameObject EnemyDestroyedEffect;
    public GameObject LootPilePrefab;
    /// <summary>
    /// Holds only the most recently spawned loot pile, which DestroyLoot removes.
    /// </summary>
    private GameObject loot;
    private Transform player;
    [HideInInspector]
    public Transform Player
    {
        get
        {
            return player;
        }
    }
    /// <summary>
    /// Written only by OnTargetChanged; selection compares against it so an unchanged target is not
    /// announced again.
    /// </summary>
    private Transform curTarget;
    [HideInInspector]
    public Transform Target
    {
        get
        {
            return curTarget;
        }
    }
    /// <summary>
    /// A ship is in visibleTargets while seen but out of range, and in inRangeTargets once within
    /// the range tested in CheckTargetsInRange.
    /// </summary>
    private List<Transform> visibleTargets = new List<Transform>();
    private List<Transform> inRangeTargets = new List<Transform>();
    private PlayMusic playMusic;
    private bool usedRevive;
    private bool _boardingSuccess;

    /// <summary>
    /// Goes up on every enemy registration, including repeats, and down on every kill; reaching 0
    /// triggers the loot check.
    /// </summary>
    private int killCount;

    private bool shipSpottedPlayed;
    public bool TreasureHandled;

    void OnEnable()
    {
        Instance = this;
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
        EventManager.OnRegisterAlly += EventManager_OnRegisterAlly;
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
        EventManager.OnPreKillPlayer += EventManager_OnPreKillPlayer;
        EventManager.OnEmergencyRepairShip += EventManager_OnEmergencyRepairShip;
        EventManager.OnTargetChanged += EventManager_OnTargetChanged;
        EventManager.OnRequestBestVisibleTarget += EventManager_OnRequestBestVisibleTarget;
        EventManager.OnShipBecameVisible += EventManager_OnShipBecameVisible;
        EventManager.OnShipBecameInvisible += EventManager_OnShipBecameInvisible;
        EventManager.OnRequestDifficulty += EventManager_OnRequestDifficulty;
        EventManager.OnFreezeGame += EventManager_OnFreezeGame;
        EventManager.OnBoardingComplete += EventManager_OnBoardingComplete;
        EventManager.OnIsBoardingComplete += EventManager_OnIsBoardingComplete;
        MissionEvents.OnMissionComplete += MissionEvents_OnMissionComplete;
        EventManager.OnRequestTarget += EventManager_OnRequestTarget;

        priorityCounter = 1;

        WelbeVel.Analytics.AnalyticsManager.CreateScreen("Gameplay");
        AnalyticsFacilitator.IAPLocation = "Gameplay";

        WelbeVel.Singleton<LoadInScenes>.Instance.ShowAdvertisement = true;

        // Sets the time scale to 1 on enable, so gameplay starts unfrozen whatever the previous
        // scale was.
        EventManager.ChangeTimeScale(1f, true);
    }
        

    void OnDisable()
    {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
        EventManager.OnRegisterAlly -= EventManager_OnRegisterAlly;
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
        EventManager.OnPreKillPlayer -= EventManager_OnPreKillPlayer;
        EventManager.OnEmergencyRepairShip -= EventManager_OnEmergencyRepairShip;
        EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
        EventManager.OnRequestBestVisibleTarget -= EventManager_OnRequestBestVisibleTarget;
        EventManager.OnShipBecameVisible -= EventManager_OnShipBecameVisible;
        EventManager.OnShipBecameInvisible -= EventManager_OnShipBecameInvisible;
        EventManager.OnRequestDifficulty -= EventManager_OnRequestDifficulty;
        EventManager.OnFreezeGame -= EventManager_OnFreezeGame;
        EventManager.OnBoardingComplete -= EventManager_OnBoardingComplete;
        EventManager.OnIsBoardingComplete -= EventManager_OnIsBoardingComplete;
        MissionEvents.OnMissionComplete -= MissionEvents_OnMissionComplete;
        EventManager.OnRequestTarget -= EventManager_OnRequestTarget;

    }
    void Awake()
    {
        playMusic = GetComponent<PlayMusic>();
    }

    // Use this for initialization
    void Start()
    {
        
        WelbeVel.Singleton<Account>.Instance.LockSave();

        EventManager.SetXAcceleration(Input.acceleration.x);
        EventManager.SetYAcceleration(Input.acceleration.y);
        // The selection method never reads its callback, so passing null is harmless; this picks
        // an initial target from whatever is already in range.
        EventManager_OnRequestBestVisibleTarget(null);
    }



    /// <summary>
    /// Hands curTarget straight to the callback, so callers must pass a non-null callback.
    /// </summary>
    private void EventManager_OnRequestTarget(System.Action<Transform> callback)
    {
        Debug.Log("returning target: " + curTarget);
        callback.Invoke(curTarget);
    }

    private void EventManager_OnBoardingComplete(bool state)
    {
        _boardingSuccess = state;
    }

    /// <summary>
    /// Returns the flag last set by OnBoardingComplete; it stays false until that event fires.
    /// </summary>
    private bool EventManager_OnIsBoardingComplete()
    {
        return _boardingSuccess;
    }

    float EventManager_OnRequestDifficulty()
    {
        Debug.Log("<color=yellow>Todo:</color> Set difficulty here");

        return 1;
    }

	void EventManager_OnPreKillPlayer ()
	{
		EventManager.PlayerKilled();
	}

    void EventManager_OnEmergencyRepairShip()
    {
        // Needs the player to be registered and to carry PlayerHealth. Health is restored to
        // StartHealth and a tenth of StartCrew is recovered.
        PlayerHealth playerHealth = player.GetComponent<PlayerHealth>();

        playerHealth.SetHealth(playerHealth.StartHealth);
        playerHealth.RecoverCrew(playerHealth.StartCrew / 10);
    }

    void EventManager_OnTargetChanged(Transform target)
    {
        curTarget = target;

        if (!shipSpottedPlayed)
        {
            shipSpottedPlayed = true;
        }
    }

    /// <summary>
    /// With no ship in range, the target is cleared only if one is set. With one, that ship is
    /// announced. With several, ships within squared distance 15000 of the player are preferred,
    /// falling back to all of them if none qualify. The winner is the ship whose viewport point
    /// lies nearest the screen centre: for points (0.5,0.6) and (0.8,0.5) the squared offsets are
    /// 0.01 and 0.09, so the first wins.
    /// </summary>
    void EventManager_OnRequestBestVisibleTarget(System.Action<Transform> callback)
    {
        List<Transform> trans = inRangeTargets;
        if (trans.Count == 0)
        {
            if (curTarget != null)
                EventManager.TargetChanged(null);
            return;
        }
        else if (trans.Count == 1)
        {
            if (curTarget != trans[0])
                EventManager.TargetChanged(trans[0]);

            return;
        }
        else
        {
            Transform best = null;
            float bestDistance = 0f;
            Vector2 centre = new Vector2(.5f, .5f);

            Transform[] bestTargets = trans.FindAll(x => (player.position - x.transform.position).sqrMagnitude < 15000f).ToArray();
            if(bestTargets.Length == 0)
                bestTargets = trans.ToArray();
			for (int i = 0; i < bestTargets.Length; i++)
            {
                Transform currentTarget = bestTargets[i];
                Vector2 viewPos = new Vector2();
                viewPos = Camera.main.WorldToViewportPoint(currentTarget.position);
                float distance = (centre - viewPos).sqrMagnitude;
                if (best == null || distance < bestDistance)
                {
                    best = currentTarget;
                    bestDistance = distance;
                }
            }

            // The root transform is announced, so with several candidates the target becomes the
            // top-level object. The single-candidate branch announces the listed transform itself.
            if (curTarget != best.root)
            {
                EventManager.TargetChanged(best.root);
                if (!shipSpottedPlayed)
                {
                    shipSpottedPlayed = true;
                }
            }
            return;
        }
    }

    void EventManager_OnShipBecameVisible(Transform enemy)
    {
        if (!visibleTargets.Contains(enemy))
        {
            visibleTargets.Add(enemy);
        }

        // The coroutine is started only when the first ship becomes visible while nothing is in
        // range. Starting it by string name lets OnShipBecameInvisible stop it the same way.
        if (visibleTargets.Count == 1 && inRangeTargets.Count == 0)
        {
            StartCoroutine("CheckTargetsInRange");
        }
    }

    void EventManager_OnShipBecameInvisible(Transform enemy)
    {
        if (visibleTargets.Contains(enemy))
        {
            visibleTargets.Remove(enemy);
        }

        // A ship leaving view is dropped from both lists. curTarget is not recalculated here.
        if (inRangeTargets.Contains(enemy))
        {
            inRangeTargets.Remove(enemy);
        }

        if (visibleTargets.Count == 0 && inRangeTargets.Count == 0)
        {
            StopCoroutine("CheckTargetsInRange");
        }
    }

    /// <summary>
    /// Each pass moves at most one ship into range and at most one out, because each loop breaks
    /// right after a move. Visible ships are checked with a 0.1 s wait between them, so three
    /// distant visible ships take about 0.3 s plus the 0.1 s wait after the loop. The loop ends
    /// once both lists are empty.
    /// </summary>
    IEnumerator CheckTargetsInRange()
    {
        WaitForSeconds waitTime = new WaitForSeconds(0.1f);
        // Squared distance, so the range is 400 units. It is compared with localPosition, so it
        // only matches world distance when the player and ships share the same parent space.
        float distance = 160000;
        while (visibleTargets.Count > 0 || inRangeTargets.Count > 0)
        {
            for (int i = 0; i < visibleTargets.Count; i++)
            {
                Transform target = visibleTargets[i];
                if ((player.localPosition - target.localPosition).sqrMagnitude <= distance)
                {
                    inRangeTargets.Add(target);
                    // Removing from the list being indexed is why the loop breaks immediately
                    // afterwards.
                    visibleTargets.Remove(target);
                    break;
                }
                yield return waitTime;
            }
            yield return waitTime;

            for (int i = 0; i < inRangeTargets.Count; i++)
            {
                Transform target = inRangeTargets[i];
                if ((player.localPosition - target.localPosition).sqrMagnitude > distance)
                {
                    visibleTargets.Add(target);
                    inRangeTargets.Remove(target);
                    // If the ship that left range was the current target, a new target is chosen
                    // from the ships still in range.
                    if (curTarget == target)
                        EventManager_OnRequestBestVisibleTarget(null);
                    break;
                }
            }
            yield return waitTime;
        }
        yield return null;
    }

    void EventManager_OnFreezeGame(bool state)
    {
        // Freezing sets the time scale to 0 and unfreezing sets it back to 1.
        EventManager.ChangeTimeScale(state ? 0f : 1f, true);
    }

    void EventManager_OnRegisterPlayer(Transform item)
    {
        player = item;
    }

    void EventManager_OnRegisterAlly(Transform item)
    {
        AddAllyTarget(item.gameObject);
        Enemy ally = item.GetComponent<Enemy>();

        if (ally != null)
        {
            // allyCounter still increases when the item has no Enemy component, so the priority
            // numbers can skip.
            ally.SetNavAgentPriority(allyCounter);
        }
        allyCounter += 1;
    }

    private void AddAllyTarget(GameObject item)
    {
        if (!allyTargetsList.Contains(item.gameObject))
        {
            allyTargetsList.Add(item.gameObject);
        }
        // Republishes the whole list to the "AllyList" global on every registration, repeats
        // included, so behavior trees see the current set.
        GlobalVariables.Instance.SetVariable("AllyList", (SharedGameObjectList)allyTargetsList);
    }

    void EventManager_OnRegisterEnemy(Transform item)
    {
        // A repeated registration is not added again, but it still consumes a priority and raises
        // killCount.
        if (!AllEnemysList.Contains(item.gameObject))
        {
            AllEnemysList.Add(item.gameObject);
            GlobalVariables.Instance.SetVariable("EnemyList", (SharedGameObjectList)AllEnemysList);
        }
        Enemy enemy = item.GetComponent<Enemy>();

        if (enemy != null)
        {
            enemy.SetNavAgentPriority(priorityCounter);
        }
        priorityCounter += 1;
        killCount += 1;
    }

	void EventManager_OnEnemyKilled (Transform item)
	{
		// The destruction effect is spawned through the pooled projectile request and placed at
		// the dead ship.
		GameObject effect = EventManager.RequestSpawnProjectile(EnemyDestroyedEffect);
		effect.transform.position = item.transform.position;

        killCount -= 1;

        // A pile is spawned only when the live count reaches exactly 0 and the current enemy has
        // cargo. Its trigger enter and empty callbacks forward to EventManager's loot events.
        if (killCount == 0 && PlayerData.CurrentEnemy != null && PlayerData.CurrentEnemy.Cargo.Length > 0)
        {
            GameObject pile = Instantiate(LootPilePrefab) as GameObject;
            pile.transform.position = item.position;
            TriggerObject trigger = pile.GetComponent<TriggerObject>();
            trigger.OnTriggerEnterEvent = PileEnter;
            trigger.OnTriggerEmptyEvent = PileExit;
            loot = pile;
        }
	}

    void MissionEvents_OnMissionComplete()
    {
        if (playMusic == null)
        {
            playMusic = FindObjectOfType<PlayMusic>();
        }
        if (playMusic != null)
        {
            playMusic.StopMusic();
        }
    }

    public void DestroyLoot()
    {
        Destroy(loot);
    }

    void PileEnter()
    {
        EventManager.PlayerLootEnter();
    }

    void PileExit()
    {
        EventManager.PlayerLootExit();
    }
}
