/*
 * Turns gameplay events into player statistics. While enabled, it subscribes to EventManager and
 * HubEvents, and each handler adds to a counter in PlayerStatsManager; several also report the
 * same key to SocialStatsManager. The stat keys are the static strings declared below. Played time
 * is added by one handler hooked to scene loads, quitting, pausing and focus loss, which adds the
 * whole seconds since its previous run. OnEnable and OnDisable must subscribe and unsubscribe the
 * same set of handlers, so a disabled updater receives no events.
 */
using UnityEngine;
using WelbeVel.SocialPlatforms;


internal class PlayerStatsUpdater : MonoBehaviour
{
    
    /// <summary>
    /// Keys passed to both managers; changing a value changes which stat gets incremented.
    /// </summary>
    public static readonly string Destroyed_Ship = "destroyed_ship";
    public static readonly string Leveled_Up = "leveled_up";
    public static readonly string Loot_Collected = "loot_collected";

    public static readonly string Cannon_Normal = "cannon_normal";
    public static readonly string Cannon_Chain = "cannon_chain";
    public static readonly string Cannon_Scatter = "cannon_scatter";
    public static readonly string Cannon_Fire = "cannon_fire";
    public static readonly string Cannon_Used = "cannon_used";
    public static readonly string Mortar_Used = "mortar_used";

    public static readonly string Mission_Complete = "mission_complete";
    public static readonly string Mission_Failed = "mission_failed";
    public static readonly string Boarding_Success = "boarding_success";
    public static readonly string Boarding_Failed = "boarding_failed";

    public static readonly string Game_Time = "game_time";
    public static readonly string Quest_Completed = "quest_completed";

    private void OnEnable()
    {
        EventManager.OnEnemyKilled += OnEnemyKilled;
        EventManager.OnAmmoUsed += OnAmmoUsed;
        EventManager.OnMissionComplete += OnMissionComplete;
        EventManager.OnMissionFail += OnMissionFail;
        EventManager.OnBoardingComplete += OnBoardingComplete;
        HubEvents.OnQuestCompleted += OnQuestCompleted;

        // Scene loads, pauses and focus loss all reuse the time handler, so played time is added
        // at each of these and not only on quit. Unity also calls a method with this name when the
        // application quits.
        EventManager.OnLoadScene += OnApplicationQuit;
        EventManager.OnApplicationQuit += OnApplicationQuit;
        EventManager.OnApplicationPaused += OnApplicationQuit;
        EventManager.OnApplicationLostFocus += OnApplicationQuit;
    }

    private void OnDisable()
    {
        EventManager.OnEnemyKilled -= OnEnemyKilled;
        EventManager.OnAmmoUsed -= OnAmmoUsed;
        EventManager.OnMissionComplete -= OnMissionComplete;
        EventManager.OnMissionFail -= OnMissionFail;
        EventManager.OnBoardingComplete -= OnBoardingComplete;
        HubEvents.OnQuestCompleted -= OnQuestCompleted;

        EventManager.OnLoadScene -= OnApplicationQuit;
        EventManager.OnApplicationQuit -= OnApplicationQuit;
        EventManager.OnApplicationPaused -= OnApplicationQuit;
        EventManager.OnApplicationLostFocus -= OnApplicationQuit;
    }

    /// <summary>
    /// Whole seconds of unscaled time already added to Game_Time. It starts at zero, so the first
    /// call from this instance counts from the start of the game, as Time.unscaledTime does.
    /// Because it is updated on every call, two calls close together add only the seconds between
    /// them.
    /// </summary>
    private long recordedTime;

    /// <summary>
    /// Adds the whole seconds played since the last time recorded; 125.8 seconds adds 125.
    /// </summary>
    private void OnApplicationQuit()                { PlayerStatsManager.Instance.IncrementStat(Game_Time, (long)Time.unscaledTime - recordedTime); recordedTime = (long)Time.unscaledTime; }
    /// <summary>
    /// Each boarding event raises exactly one of the success or failure keys, on both managers.
    /// </summary>
    private void OnBoardingComplete(bool success)   { PlayerStatsManager.Instance.IncrementStat(success ? Boarding_Success : Boarding_Failed, 1L); SocialStatsManager.Instance.IncrementCollection(success ? Boarding_Success : Boarding_Failed, 1); }
    /// <summary>
    /// Failed missions are recorded only in player stats, not in the social manager.
    /// </summary>
    private void OnMissionFail()                    { PlayerStatsManager.Instance.IncrementStat(Mission_Failed, 1L); }
    private void OnMissionComplete()                { PlayerStatsManager.Instance.IncrementStat(Mission_Complete, 1L); SocialStatsManager.Instance.IncrementCollection(Mission_Complete, 1); }
    private void OnQuestCompleted()                 { PlayerStatsManager.Instance.IncrementStat(Quest_Completed, 1L); SocialStatsManager.Instance.IncrementCollection(Quest_Completed, 1); }

    /// <summary>
    /// The transform argument is not used; every kill counts as one destroyed ship.
    /// </summary>
    private void OnEnemyKilled(Transform t)
    {
        PlayerStatsManager.Instance.IncrementStat(Destroyed_Ship, 1L);
        SocialStatsManager.Instance.IncrementCollection(Destroyed_Ship, 1);
    }

    /// <summary>
    /// count is not used: each event adds one to its type's counter and one to Cannon_Used,
    /// whatever number it carries.
    /// </summary>
    private void OnAmmoUsed(ProjectileType type, int count)
    {
        // A type with no case skips the switch but still reaches the Cannon_Used increments below.
        switch (type)
        {
            // None falls through to the normal counter; normal shots go only to player stats.
            case ProjectileType.None:
            case ProjectileType.Cannonball:
                PlayerStatsManager.Instance.IncrementStat(Cannon_Normal, 1L);
                break;

            case ProjectileType.Chain:
                PlayerStatsManager.Instance.IncrementStat(Cannon_Chain, 1L);
                SocialStatsManager.Instance.IncrementCollection(Cannon_Chain, 1);
                break;

            case ProjectileType.Fireball:
                PlayerStatsManager.Instance.IncrementStat(Cannon_Fire, 1L);
                SocialStatsManager.Instance.IncrementCollection(Cannon_Fire, 1);
                break;

            case ProjectileType.Scatter:
                PlayerStatsManager.Instance.IncrementStat(Cannon_Scatter, 1L);
                SocialStatsManager.Instance.IncrementCollection(Cannon_Scatter, 1);
                break;
        }

        PlayerStatsManager.Instance.IncrementStat(Cannon_Used, 1L);
        // Cannon_Used goes to social progress rather than to a collection, unlike the per-type
        // keys.
        SocialStatsManager.Instance.IncrementProgress(Cannon_Used, 1);
    }
}
