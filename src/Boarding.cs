/*
 * Runs the boarding fight between the registered player ship and the enemy from
 * OnBoardingTriggered. While active, FixedUpdate pins a fading window and two crew frames above
 * the ships on screen. InitiateCombat snapshots both crews, and a coroutine then plays out one-man
 * losses, applying each to the real Health and refreshing the labels. The outcome goes to
 * BoardingComplete, after which the end-screen actions leave, take loot or send the prize to a
 * dock, each closing the UI.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;
using WelbeVel.UI;

/// <summary>
/// Controls battle sequence between player and enemy ship.
/// </summary>
public class Boarding : MonoBehaviour
{
    [System.Serializable]
    public class Stats
    {
        public RectTransform Frame;
        public Text Crew;
    }

    /// <summary>
    /// Index 0 shows the player's crew, index 1 the enemy's.
    /// </summary>
    public Stats[] StatWindows;
    public RectTransform Window;
    public RectTransform EndScreen;
    public UIButton SendToDockButton;

    private Health curEnemy;
    /// <summary>
    /// Set on player registration; it must exist before a boarding starts, as Initialize reads its
    /// crew at once.
    /// </summary>
    private Health player;
    private Transform _enemy;
    private Transform _player;
    private Camera mainCam;
    private bool active = false;
    private CanvasGroup canvasGroup;
    private float screenHeight;

    private Vector3 up;
    private Vector3 upMultiplied;
    private Vector3 middle;
    private Vector3 screenPoint;
    private Vector3 playerDir;
    private Vector3 enemyDir;
    private float pcrew;
    private float ecrew;

    #region Monos
    private void OnEnable()
    {
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
        EventManager.OnBoardingTriggered += EventManager_OnBoardingTriggered;
        EventManager.OnBoardingIsOver += EventManager_OnBoardingIsOver;
        WarehouseEvents.OnBoardingDefeatedCrewTransferAmount += WarehouseEvents_OnBoardingDefeatedCrewTransferAmount;
    }

    private void OnDisable()
    {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
        EventManager.OnBoardingTriggered -= EventManager_OnBoardingTriggered;
        EventManager.OnBoardingIsOver -= EventManager_OnBoardingIsOver;
        WarehouseEvents.OnBoardingDefeatedCrewTransferAmount -= WarehouseEvents_OnBoardingDefeatedCrewTransferAmount;
    }

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        // Read once here. Example: a 1080-pixel-high screen gives about 327, so upMultiplied
        // becomes (0, 327, 0).
        screenHeight = Screen.height / 3.3f;
        up = Vector3.up;
        upMultiplied = up;
        upMultiplied.y = up.y * screenHeight;
    }

    private void Start()
    {
        Window.gameObject.SetActive(false);
    }
    #endregion

    #region On Event Handling
    private void EventManager_OnRegisterPlayer(Transform item)
    {
        _player = item;
        player = item.GetComponent<Health>();
    }

    private void EventManager_OnBoardingTriggered(bool state, Health enemy)
    {
        if (state)
        {
            curEnemy = enemy;
            _enemy = enemy.transform;

            Initialize();
        }
        else
        {
            // A false trigger only fades the window out; active stays true, so FixedUpdate keeps
            // moving the frames.
            ToggleWindow(false);
        }
    }
    #endregion

    private void Initialize()
    {
        mainCam = Camera.main;
        active = true;
        SetCrewLabels(true, true);
        ToggleWindow(true);
    }

    private void FixedUpdate()
    {
        if (active)
        {
            // Point a quarter of the way from player to enemy.
            middle = _player.position + ((_enemy.position - _player.position) / 4f);
            screenPoint = mainCam.WorldToScreenPoint(middle);
            // Move dialog to screenPoint + offset.
            Window.transform.position = new Vector3(screenPoint.x, screenPoint.y + screenHeight, 0);
            // Get directions for both the player and enemy.
            playerDir = (screenPoint - mainCam.WorldToScreenPoint(_player.position)).normalized;
            enemyDir = (screenPoint - mainCam.WorldToScreenPoint(_enemy.position)).normalized;

            // Scale.
            playerDir.x *= 100f;
            playerDir.y *= 100f;
            playerDir.z *= 100f;
            enemyDir.x *= 100f;
            enemyDir.y *= 100f;
            enemyDir.z *= 100f;

            // Go to position.
            StatWindows[0].Frame.position = screenPoint + enemyDir + upMultiplied;
            StatWindows[1].Frame.position = screenPoint + playerDir + upMultiplied;
        }
    }

    private void SetCrewLabels(bool updatePlayer, bool updateEnemy)
    {
        // Both labels are rebuilt from the live Health values, not from the fight's working
        // copies.
        var builder = new StringBuilder();
        builder.Append("Crew <color=green>");
        builder.Append(player.CurrentCrew);
        builder.Append("</color>/");
        builder.Append(player.StartCrew);
        StatWindows[0].Crew.text = builder.ToString();

        builder = new StringBuilder();
        builder.Append("Crew <color=red>");
        builder.Append(curEnemy.CurrentCrew);
        builder.Append("</color>/");
        builder.Append(curEnemy.StartCrew);
        StatWindows[1].Crew.text = builder.ToString();
    }

    private void ToggleWindow(bool state)
    {
        float duration = 0.3f;

        // Hiding deactivates Window only when the fade ends, so the fade stays visible.
        if (state)
        {
            Window.gameObject.SetActive(state);
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, duration);
        }
        else
        {
            canvasGroup.DOFade(0, duration).OnComplete(() => Window.gameObject.SetActive(state));
        }
    }

    #region UI
    public void InitiateCombat()
    {
        // Get crew health at start of battle.
        pcrew = player.CurrentCrew;
        ecrew = curEnemy.CurrentCrew;

        // Started by name, so StopCoroutine("PlayRisk") can stop it. Calling this again while a
        // fight is running replaces the running loop.
        StopCoroutine("PlayRisk");
        StartCoroutine("PlayRisk");
    }
    #endregion

    private IEnumerator PlayRisk()
    {
        // Enemy surrenders after losing 10% of its crew in a row.
        var surrender = false;
        // Example: a starting crew of 60 gives 6. The streak start is recorded after the first
        // loss (59), so surrender comes at 53, the seventh loss in a row; any player loss clears
        // the streak.
        var surrenderLimit = ecrew / 10f;

        // The tick is fixed at the start: crews of 60 + 40 give 0.1 seconds.
        var wait = new WaitForSeconds((ecrew + pcrew) / 1000f);
        var lastEnemyCrew = -1f;

        while (!surrender && pcrew > 0 && ecrew > 0)
        {
            yield return wait;

            var playerKillRate = ecrew / pcrew;
            var enemyKillRate = pcrew / ecrew;

            var sum = playerKillRate + enemyKillRate;

            // The two ratios are reciprocals, so sum is at least 2. kill is one of (int)(sum*10)
            // equally likely tenths from 0. Example: player 40, enemy 60 gives 0.67 and 1.5, so 21
            // values, of which 0.0–0.6 hit the enemy: a one-in-three chance.
            var kill = (float)Random.Range(0, (int)(sum * 10)) / 10;

            if (kill <= enemyKillRate)
            {
                curEnemy.TakeDamage(1, ProjectileType.Scatter);
                ecrew--;

                // Register start value
                if (lastEnemyCrew == -1)
                {
                    lastEnemyCrew = ecrew;
                }

                // Check total loss of crew in this battle so far.
                if (lastEnemyCrew - ecrew >= surrenderLimit)
                    surrender = true;

                SetCrewLabels(false, true);
            }
            else
            {
                player.TakeDamage(1, ProjectileType.Scatter);
                pcrew--;
                lastEnemyCrew = -1f;
                SetCrewLabels(true, false);
            }
        }

        // If either crew starts at zero, the loop is skipped and ecrew alone decides.
        var won = surrender || ecrew <= 0;

        BoardingComplete(won);

        yield return null;
    }

    private void EventManager_OnBoardingIsOver()
    {
        MissionEvents.ObjectiveComplete();
    }

    public void BoardingComplete(bool state)
    {
        // On a loss Window stays open; the player's death is started instead.
        EventManager.BoardingComplete(state);

        if (state)
        {
            Window.gameObject.SetActive(false);
            EndScreen.gameObject.SetActive(true);
        }
        else
        {
            EventManager.PreKillPlayer();
        }
    }

    /// <summary>
    /// Sailing away from the battle.
    /// </summary>
    public void LeaveShip()
    {
        WarehouseEvents.BoardingLeave();

        // Deals the enemy's whole current health as cannonball damage before closing.
        curEnemy.TakeDamage(curEnemy.CurrentHealth, ProjectileType.Cannonball);
        Close();
    }

    /// <summary>
    /// Transfer crew and treasures.
    /// </summary>
    public void TakeAll()
    {
        WarehouseEvents.BoardingTakeAll();
    }

    private void WarehouseEvents_OnBoardingDefeatedCrewTransferAmount(int curCrew, int maxCrew)
    {
        if (curEnemy == null) { return; }

        // Enables sending to dock only when the reported crew is at or below a threshold derived
        // from the enemy's starting crew.
        float startCrew = 100 / curEnemy.StartCrew * (curEnemy.StartCrew/3);

        if (curCrew <= startCrew)
            SendToDockButton.Interactable = true;
        else
            SendToDockButton.Interactable = false;
    }

    /// <summary>
    /// Send a value of booty to a dock.
    /// </summary>
    public void SendToDock()
    {
        WarehouseEvents.BoardingSendToDock();

        // Unregisters the enemy before destroying it, and reports mission completion only after
        // the UI is closed.
        EventManager.UnregisterEnemy(_enemy);
        Destroy(curEnemy.gameObject); // This is to make sure no references remain further up stack.

        Close();

        MissionEvents.MissionComplete();
    }

    private void Close()
    {
        Window.gameObject.SetActive(false);
        EndScreen.gameObject.SetActive(false);
        // Clears the target for listeners and stops the FixedUpdate positioning.
        EventManager.TargetChanged(null);
        active = false;
    }
}
