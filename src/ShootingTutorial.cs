/*
 * Runs the shooting tutorial as a chain of steps. Each player action turns the page with Next and
 * swaps its handler for the one for the next step: fire, then change target, then one kill, then
 * three uses of specials, then a repair, and after four seconds the last page and an external
 * mission completion. While the tutorial runs, an empty special-power stock is raised to one
 * charge and every use is refilled. On destroy or quit the stocks go back to their starting values
 * plus any pickups collected. Update keeps health from staying below half.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using WelbeVel;

public class ShootingTutorial : UIPageSequence
{
    private Player player;

    /// <summary>
    /// One counter serves two steps: it counts kills, then special uses, and goes back to zero
    /// between them.
    /// </summary>
    private int TargetCount = 0;

    private bool IsMovingScreen = false;
    private float ScreenTimer = 0;

    /// <summary>
    /// The values written back to the account. They keep the default of 1 when the stock started
    /// empty, because that is the single charge the tutorial grants.
    /// </summary>
    private int torpedoCount = 1;
    private int repairCount = 1;
    private int airCount = 1;

    /// <summary>
    /// Marks that the tutorial granted the charge, so the restore starts from 0 instead of the
    /// count.
    /// </summary>
    private bool torpedoWasEmpty = false;
    private bool RepairWasEmtpy = false;
    private bool AirWasEmtpy = false;

    /// <summary>
    /// Pickups collected during the tutorial, added to every restore so the player keeps them.
    /// </summary>
    private int pickupTorpedo =0;
    private int pickupAir = 0;
    private int pickupRepair = 0;

    private Health h;
    Transform target;

    private void Start()
    {
        DOVirtual.DelayedCall(.1f,() => 
        {
            GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GameCamera>().yaw = 160f;
        });


        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        h = player.GetComponent<Health>();

        // Hides HUD parts the tutorial has not reached yet; later steps turn some of them back on.
        GUIInputController.Instance.TurnOffByName("MissionObjectives");
        GUIInputController.Instance.TurnOffByName("Status");
        GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups");
        GUIInputController.Instance.TurnOffByName("NewControls/Pauze");
        GUIInputController.Instance.TurnOffByName("NewControls/Targetting/MissionTimeBG");
        EventManager.OnPickup  += OnPickUp;
        EventManager.OnFireInput += OnFired;

        int v = Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo];

        // Example: 0 torpedoes in stock gives the account 1, sets torpedoWasEmpty and leaves
        // torpedoCount at 1; a stock of 3 keeps 3 and stores torpedoCount = 3.
        if (v <= 0)
        {
            Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = 1;
            torpedoWasEmpty = true;
        }
        else
        {
            torpedoCount = Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo];
        }


        int r = Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair];

        if (r <= 0)
        {
            Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair] = 1;
            RepairWasEmtpy = true;
        }
        else
        {
            repairCount = Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair];
        }


        int a = Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike];

        if (a <= 0)
        {
            Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = 1;
            AirWasEmtpy = true;
        }
        else
        {
            airCount = Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike];
        }
    }

    void OnPickUp(PickupType item1, float item2)
    {
        switch(item1)
        {
            case PickupType.Airstrike:
            pickupAir++;
            break;

            case PickupType.Repair:
            pickupRepair++;
            break;

            case PickupType.Torpedo:
            pickupTorpedo++;
            break;
        }

        Debug.Log(item1);
    }

    private void OnFired()
    {
        // The handler removes itself after the first shot, so any further shots do not turn more
        // pages.
        Next();

        Debug.Log("Gun Fire!");

        EventManager.OnFireInput -= OnFired;
        EventManager.OnTargetChanged += OnTargetChanged;
    }

    private void OnTargetChanged(Transform item)
    {
        Next();

        Debug.Log("Targeted something!");

        EventManager.OnTargetChanged -= OnTargetChanged;
        EventManager.OnEnemyKilled += OnEnemyKilled;
    }

    private void OnEnemyKilled(Transform item)
    {
        TargetCount++;
        Debug.Log("Enemy Killed, total: " + TargetCount);

        // With a threshold of 1, the first kill ends this step.
        if(TargetCount >= 1)
        {
            Next();
            ShowPoweRups();
            EventManager.OnEnemyKilled -= OnEnemyKilled;
            TargetCount = 0;
            Debug.Log("All targets killed");
        }
    }

    /// <summary>
    /// Repair and Fire are hidden so only the other specials can be used in this step.
    /// </summary>
    void ShowPoweRups()
    {
        TargetCount = 0;
        GUIInputController.Instance.TurnOnByName("NewControls/Power-Ups");
        GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups/Repair");
        GUIInputController.Instance.TurnOffByName("NewControls/Fire");

        EventManager.OnSpecialUsed += OnSpecial;
        // ResetCount stays subscribed until OnDestroy, so the repair used later is refilled as
        // well.
        EventManager.OnSpecialUsed += ResetCount;

        EventManager.OnTargetChanged += OnCheckTarget;
    }

    void OnCheckTarget(Transform item)
    {
        target = item;
    }

    /// <summary>
    /// Writes the stock back so uses cost nothing. Example: torpedoCount 3 and one torpedo pickup
    /// set the stock to 4 after each torpedo use.
    /// </summary>
    void ResetCount(SpecialType item1, int item2)
    {
        switch(item1)
        {
            case SpecialType.Torpedo:
            Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = torpedoCount+pickupTorpedo;
            break;

            case SpecialType.Repair:
            Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair] = repairCount+pickupRepair;
            break;

            case SpecialType.Airstrike:
            Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = airCount+pickupAir;
            break;
        }
    }

    void OnSpecial(SpecialType item1, int item2)
    {
        TargetCount++;

        // Any three uses of a special end the step, whatever their type.
        if(TargetCount >=3)
        {
            Next();
            EventManager.OnSpecialUsed -= OnSpecial;
            EventManager.OnTargetChanged -= OnCheckTarget;
            ShowHealth();
        }
        
    }

    void ShowHealth()
    {
        GUIInputController.Instance.TurnOnByName("NewControls/Fire");
        GUIInputController.Instance.TurnOnByName("Status");
        GUIInputController.Instance.TurnOnByName("NewControls/Power-Ups/Repair");

        // Health is halved so the repair step has something to heal.
        h.SetHealth(h.StartHealth * 0.5f);
        
        EventManager.OnSpecialUsed += OnRepair;
    }

    void OnRepair(SpecialType item1, int item2)
    {
        // Other specials are ignored here; ResetCount still refills them.
        if(item1 == SpecialType.Repair)
        {
            EventManager.OnSpecialUsed -= OnRepair;
            Next();

            // CallFinish runs four seconds later; ExternalCompleteMission makes Mission complete
            // all its remaining objectives.
            DOVirtual.DelayedCall(4f, CallFinish);
        }
    }

    void CallFinish()
    {
        Next();
        MissionEvents.ExternalCompleteMission();
    }

    void Update()
    {
        if (h != null)
        {
            // Checked every frame, so as soon as health falls below half, half the start health is
            // recovered.
            if (h.CurrentHealth < h.StartHealth * 0.5f)
            {
                h.RecoverHealth(h.StartHealth * 0.5f);
            }
        }
    }
    
    /// <summary>
    /// Removing a handler that is not attached does nothing in C#, so every handler is removed
    /// whatever step was reached.
    /// </summary>
    void OnDestroy()
    {
        EventManager.OnSpecialUsed -= OnRepair;

        EventManager.OnSpecialUsed -= OnSpecial;
        EventManager.OnSpecialUsed -= ResetCount;

        EventManager.OnTargetChanged -= OnCheckTarget;

        EventManager.OnTargetChanged -= OnTargetChanged;
        EventManager.OnEnemyKilled -= OnEnemyKilled;

        EventManager.OnPickup -= OnPickUp;
        EventManager.OnFireInput -= OnFired;


        // Example: a torpedo stock that started at 0, plus one torpedo pickup, is restored as 0 +
        // 1 = 1.
        Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = (AirWasEmtpy ? 0 : airCount) + pickupAir;
        Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = (torpedoWasEmpty ? 0 : torpedoCount)+pickupTorpedo;
        Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair] = (RepairWasEmtpy ? 0 : repairCount)+pickupRepair;
    }

    void OnApplicationQuit()
    {
        // Writes the same values as OnDestroy.
        Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = (AirWasEmtpy ? 0 : airCount) + pickupAir;
        Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = (torpedoWasEmpty ? 0 : torpedoCount) + pickupTorpedo;
        Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair] = (RepairWasEmtpy ? 0 : repairCount) + pickupRepair;
    }
}
