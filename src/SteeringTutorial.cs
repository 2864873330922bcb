/*
 * Runs the steering tutorial. It hides most of the HUD, then adds up the player's speed times
 * frame time until 300 units have been covered. After that it shows the instruction page for the
 * chosen control type and listens for X or Y acceleration input. Once 3 seconds of frames with
 * input have built up, it shows the target and the radar, turns the page and waits for mission
 * completion to turn the last page.
 */
using UnityEngine;
using WelbeVel;

public class SteeringTutorial : UIPageSequence
{
    private Player player;
    private TouchPanel tp;
    /// <summary>
    /// Distance covered so far, built from speed times frame time; it stops growing past 300.
    /// </summary>
    private float DistanceChecker = 0;

    public GameObject Target;

    /// <summary>
    /// Set by OnTilt whenever there is input; ScreenTimer adds up the seconds of frames that had
    /// input.
    /// </summary>
    private bool IsMovingScreen = false;
    private float ScreenTimer = 0;
    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();

        if (GUIInputController.Instance != null)
        {
            GUIInputController.Instance.TurnOffByName("Radar");
            GUIInputController.Instance.TurnOffByName("MissionObjectives");
            GUIInputController.Instance.TurnOffByName("Status");
            GUIInputController.Instance.TurnOffByName("Targetting");
            GUIInputController.Instance.TurnOffByName("NewControls/Fire");
            GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups");
            GUIInputController.Instance.TurnOffByName("NewControls/Pauze");

            Transform t = GUIInputController.Instance.transform.Find("NewControls/TouchScreen");

            if(t != null)
            {
                tp = t.GetComponent<TouchPanel>();
            }
        }

        // The target stays hidden until the steering step is done.
        Target.SetActive(false);
    }

    void Update()
    {
        //Track if the player has moved enough
        if(player != null)
        {
            // Example: at speed 20 and 60 fps, about 0.33 units are added per frame, so 300 is
            // passed after roughly 15 seconds. After that the < 300 test fails, so Rotation runs
            // only once.
            if (player.CurrentSpeed > 0 && DistanceChecker < 300)
            {
                DistanceChecker += player.CurrentSpeed * Time.deltaTime;
                if (DistanceChecker > 300)
                {
                    Rotation();
                }
            }
        }

        if(IsMovingScreen)
        {
            // The timer grows only in frames where the flag was set, so pauses in input pause the
            // timer without resetting it.
            ScreenTimer += Time.deltaTime;
            // Cleared each frame; OnTilt sets it again while either axis moves.
            IsMovingScreen = false;

            // ShowRadar removes the tilt handlers, so the flag stays false and the timer stops
            // after this.
            if(ScreenTimer > 3)
            {
                ShowRadar();
                IsMovingScreen = false;
            }
        }
    }

    void Rotation()
    {
        EventManager.OnYAccelerationChanged += OnTilt;
        EventManager.OnXAccelerationChanged += OnTilt;

        // Touch goes to page 1 and tilt to page 2; any other control type subscribes but leaves
        // the page unchanged.
        switch(Singleton<Account>.Instance.RotateControls)
        {
            case ControlType.Touch:
            SkipTo(1);
            break;

            case ControlType.Tilt:
            SkipTo(2);
            break;
        }
    }

    void OnTilt(float v)
    {
        // Any nonzero input on either axis counts as moving for this frame, so the other axis's
        // zero does not clear it.
        IsMovingScreen |= Mathf.Abs(v) > 0;
    }


    void ShowRadar()
    {
        Target.SetActive(true);
        
        EventManager.OnYAccelerationChanged -= OnTilt;
        EventManager.OnXAccelerationChanged -= OnTilt;

        // Touch jumps past the tilt page to page 3; tilt, already on page 2, goes forward with
        // Next.
        switch(Singleton<Account>.Instance.RotateControls)
        {
            case ControlType.Touch:
            SkipTo(3);
            break;

            case ControlType.Tilt:
            Next();
            break;
        }
        if (GUIInputController.Instance != null)
        {
            GUIInputController.Instance.TurnOnByName("Radar");
        }

        MissionEvents.OnMissionComplete += OnComplete;
    }

    void OnComplete()
    {
        Next();
        // Removed after the first completion; OnDisable removes it too in case completion never
        // arrives.
        MissionEvents.OnMissionComplete -= OnComplete;
    }

    void OnDisable()
    {
        MissionEvents.OnMissionComplete -= OnComplete;
        EventManager.OnYAccelerationChanged -= OnTilt;
        EventManager.OnXAccelerationChanged -= OnTilt;
    }
}
