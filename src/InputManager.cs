/*
 * Turns player input into EventManager updates and drives the battle HUD that reacts to
 * input-related events. Each frame, Update reads either the editor keyboard axes or, in tilt mode,
 * the accelerometer, and then sends the on-screen button flags; the public toggle methods are what
 * set those flags. Awake subscribes to the movement-layout and rotation-mode setup events, which
 * pick the visible throttle layout and show or hide the touch screen. OnEnable/OnDisable pair the
 * remaining subscriptions: steering wheel, cooldown fill, loot button pop-in/out and opening the
 * pause menu on focus loss or pause. Disabling also zeroes throttle, brake and steering.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
/// <summary>
/// Keeps track of player input.
/// </summary>
public class InputManager : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Screen holding the touch controls.
    /// </summary>
    public GameObject TouchControlsScreen;
    /// <summary>
    /// Alternative throttle layouts. OnMovementSetupChanged leaves only the one at the chosen index
    /// active.
    /// </summary>
    public GameObject[] ThrottleControls;
    [Space]
    public UIButton LootButton;
    /// <summary>
    /// Scaled between 0 and 1 by the loot enter/exit tweens. Awake starts it at zero.
    /// </summary>
    public Transform LootScale;
    #endregion

    #region Input Properties

    /// <summary>
    /// Current steering input.
    /// </summary>
    float rightInput = 0, leftInput = 0, steerInput;

    /// <summary>
    /// Wheel steering input.
    /// </summary>
    float wheelInput;

    /// <summary>
    /// Current throttle input.
    /// </summary>
    float throttleInput;

    /// <summary>
    /// Current braking input.
    /// </summary>
    float brakeInput;

    /// <summary>
    /// Is throttle pressed?
    /// </summary>
    protected bool _PressedThrottle = false;

    /// <summary>
    /// Is brake pressed?
    /// </summary>
    protected bool _PressedBrake = false;

    /// <summary>
    /// Is Right pressed?
    /// </summary>
    protected bool _PressedRight = false;

    /// <summary>
    /// Is Left pressed?
    /// </summary>
    protected bool _PressedLeft = false;
    #endregion

    /// <summary>
    /// Tilt speeds.
    /// </summary>
    [Space]
    public float TiltSpeedX = 1, TiltSpeedY = 1;

    /// <summary>
    /// Rotation control type.
    /// </summary>
    ControlType rotateControlInput = ControlType.Touch;

    /// <summary>
    /// Name passed to MenuManager.OpenMenu when the application loses focus or is paused.
    /// </summary>
    [MenuName]
    public string PauseMenu;

    /// <summary>
    /// Its fillAmount shows the cooldown. It is reset to 0 on enable and drained by a tween in the
    /// cooldown handler.
    /// </summary>
    public Image Cooldown;
    private Tween cdFill;
    /// <summary>
    /// Shared by the loot enter and exit handlers, so each can kill the other's running tween
    /// before starting its own.
    /// </summary>
    private Tween _lootTween;

    #region Unity

    /// <summary>
    /// On awake.
    /// </summary>
    protected void Awake()
    {
        // Movement
        EventManager.OnMovementSetupChanged += OnMovementSetupChanged;
        EventManager.GetMovementControl(OnMovementSetupChanged);

        // Rotation
        EventManager.OnRotateControlSetupChanged += SetControlType;
        EventManager.GetCameraControl(SetControlType);

        // The loot button stays hidden until OnPlayerLootEnter shows it.
        LootButton.gameObject.SetActive(false);
        LootButton.onClick.AddListener(ShowLoot);

        if (LootScale != null)
        {
            // Starts collapsed so the first enter tween grows it from nothing.
            LootScale.localScale = Vector3.zero;
        }
    }

    #region Movement Control

    /// <summary>
    /// Called when movement setup has changed.
    /// </summary>
    /// <param name="index"></param>
    protected void OnMovementSetupChanged(int index)
    {
        if (ThrottleControls == null)
        {
            return;
        }

        // Out-of-range indices pick the nearest layout. For example, with 3 layouts, index 5
        // becomes 2 and -1 becomes 0.
        index = Mathf.Clamp(index, 0, ThrottleControls.Length - 1);

        for (int index2 = 0; index2 < ThrottleControls.Length; index2++)
        {
            ThrottleControls[index2].SetActive(false);
            // The selected layout is switched off and then on, so its components get
            // OnDisable/OnEnable even if it was already showing. All others end inactive.
            ThrottleControls[index2].SetActive(index == index2);
        }
    }

    #endregion

    /// <summary>
    /// On destroy.
    /// </summary>
    protected void OnDestroy()
    {
        // Movement
        EventManager.OnMovementSetupChanged -= OnMovementSetupChanged;
        // Rotation
        EventManager.OnRotateControlSetupChanged -= SetControlType;
    }

    /// <summary>
    /// On enable.
    /// </summary>
    void OnEnable()
    {
        Cooldown.fillAmount = 0f;

        SteeringWheel.OnSteeringChanged += OnSteeringInputChanged;
        EventManager.OnCooldownChanged += EventManager_OnCooldownChanged;
        EventManager.OnPlayerLootEnter += EventManager_OnPlayerLootEnter;
        EventManager.OnPlayerLootExit += EventManager_OnPlayerLootExit;

        // Pause and focus loss share one handler.
        EventManager.OnApplicationLostFocus += EventManager_OnApplicationLostFocus;
        EventManager.OnApplicationPaused += EventManager_OnApplicationLostFocus;
    }

    /// <summary>
    /// On disable.
    /// </summary>
    void OnDisable()
    {
        SteeringWheel.OnSteeringChanged -= OnSteeringInputChanged;
        // Zeroes the driving inputs so the ship does not keep the last values while this component
        // is disabled.
        EventManager.UpdateThrottleInputChanged(0);
        EventManager.UpdateBrakeInputChanged(0);
        EventManager.UpdateSteeringInputChanged(0);
        EventManager.OnCooldownChanged -= EventManager_OnCooldownChanged;
        EventManager.OnPlayerLootEnter -= EventManager_OnPlayerLootEnter;
        EventManager.OnPlayerLootExit -= EventManager_OnPlayerLootExit;

        EventManager.OnApplicationLostFocus -= EventManager_OnApplicationLostFocus;
        EventManager.OnApplicationPaused -= EventManager_OnApplicationLostFocus;
    }

    private void EventManager_OnApplicationLostFocus()
    {
        // Does nothing while Time.timeScale is 0, so a stopped game does not open the pause menu.
        if (Time.timeScale > 0)
        {
            MenuManager.Instance.OpenMenu(PauseMenu);
        }
    }

    /// <summary>
    /// Update the input.
    /// </summary>
    void Update()
    {
        bool ignoreInput = false;
        // Keyboard input
        if (Application.isEditor && !ignoreInput)
        {
            // get input
            float acc = Mathf.Clamp(Input.GetAxis("Vertical"), 0f, 1f);
            // Splits one axis into two non-negative values. Vertical 0.8 gives throttle 0.8 and
            // brake 0. Vertical -0.6 gives throttle 0 and rev -0.6, which is negated below to
            // brake 0.6.
            float rev = Mathf.Clamp(Input.GetAxis("Vertical"), -1f, 0f);
            float hor = Input.GetAxis("Horizontal");

            // set input
            EventManager.UpdateThrottleInputChanged(acc);
            EventManager.UpdateBrakeInputChanged(-rev);
            EventManager.UpdateSteeringInputChanged(hor);
        }

        // GYRO INPUT
        else if (rotateControlInput == ControlType.Tilt)
        {
            // get input
            Vector3 heading = Vector3.zero;
            heading.x = Input.acceleration.x;
            // Only the x and y tilt are used; z is dropped.
            heading.y = Input.acceleration.y;

            // normalize input
            if (heading.sqrMagnitude > 1)
                heading.Normalize();

            // update input
            EventManager.UpdateXAcceleration(heading.x);
            // Normalising only above length 1 keeps the vector within the unit circle. For
            // example, (0.9, 0.9) has sqrMagnitude 1.62 and becomes about (0.707, 0.707), while
            // (0.3, 0.4) is sent unchanged.
            EventManager.UpdateYAcceleration(heading.y);
        }

        // These three calls run every frame after either branch, so the last values sent in a
        // frame come from the button flags. Steering is right minus left: both pressed gives 0.
        EventManager.UpdateThrottleInputChanged(_PressedThrottle ? 1 : 0);
        EventManager.UpdateBrakeInputChanged(_PressedBrake ? 1 : 0);
        EventManager.UpdateSteeringInputChanged((_PressedRight ? 1 : 0) - (_PressedLeft ? 1 : 0));
    }

    /// <summary>
    /// time is the starting fill and remaining the seconds of linear drain to 0. For example, (1,
    /// 3) empties a full bar over 3 seconds. With remaining of 0 or less, the fill stays at time.
    /// </summary>
    private void EventManager_OnCooldownChanged(float time, float remaining)
    {
        if (cdFill != null)
        {
            cdFill.Kill();
        }

        Cooldown.fillAmount = time;
        if (remaining > 0)
        {
            cdFill = Cooldown.DOFillAmount(0, remaining).SetEase(Ease.Linear);
        }
    }

    private void EventManager_OnPlayerLootEnter()
    {
        // A DOTween Kill without completing does not run OnComplete, so an interrupted exit tween
        // never hides the button shown here.
        if (_lootTween != null)
        {
            _lootTween.Kill();
        }

        LootButton.gameObject.SetActive(true);
        // Uniform scale to 1 over 1 second with an elastic overshoot.
        _lootTween = LootScale.DOScale(1, 1);
        _lootTween.SetEase(Ease.OutElastic);
    }

    private void EventManager_OnPlayerLootExit()
    {
        if (_lootTween != null)
        {
            _lootTween.Kill();
        }

        // Shrinks over 0.7 seconds. The button object is deactivated only once the shrink
        // completes.
        _lootTween = LootScale.DOScale(0, 0.7f);
        _lootTween.SetEase(Ease.InBack);
        _lootTween.OnComplete(
            delegate
            {
                LootButton.gameObject.SetActive(false);
            });
    }

    private void ShowLoot()
    {
        EventManager.ShowLoot();
        if (_lootTween != null)
        {
            // Snaps the panel to zero scale once any loot tween has been created. The button
            // object itself is left active.
            LootScale.localScale = Vector3.zero;
        }
    }
    #endregion

    /// <summary>
    /// Set's rotation control type.
    /// </summary>
    /// <param name="control"></param>
    void SetControlType(int control)
    {
        // The int is cast straight to ControlType. Other values leave the touch screen as it was.
        rotateControlInput = (ControlType)control;

        switch (rotateControlInput)
        {
            case ControlType.Tilt:
                // In tilt mode the touch screen is hidden and Update reads the accelerometer
                // instead.
                TouchControlsScreen.SetActive(false);
                break;
            case ControlType.Touch:
                TouchControlsScreen.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Called when input is set from somewhere else.
    /// </summary>
    /// <param name="input"></param>
    public void OnSteeringInputChanged(float input)
    {
        wheelInput = input;
    }

    public void PressFire()
    {
        EventManager.FireInput();
    }

    /// <summary>
    /// These four toggles only set flags. Update sends them on its next run.
    /// </summary>
    public void ToggleThrottle(bool state)
    {
        _PressedThrottle = state;
    }

    public void ToggleBrake(bool state)
    {
        _PressedBrake = state;
    }

    public void ToggleRight(bool state)
    {
        _PressedRight = state;
    }

    public void ToggleLeft(bool state)
    {
        _PressedLeft = state;
    }

    public void Sail1Toggle(bool state)
    {
        // Reports the sail index to EventManager and also steps the shared forward throttle.
        EventManager.SailSpeed(0, state);
        ToggleForwardInput(state);
    }

    public void Sail2Toggle(bool state)
    {
        EventManager.SailSpeed(1, state);
        ToggleForwardInput(state);
    }

    public void ToggleForwardInput(bool state)
    {
        // Each active sail adds 0.5, clamped to 0–1, and throttle stays pressed while the sum is
        // above 0. For example, sail 1 on gives 0.5, sail 2 on gives 1, sail 1 off gives 0.5
        // (still pressed), and sail 2 off gives 0 (released).
        float direction = state ? 0.5f : -0.5f;
        throttleInput = Mathf.Clamp01(throttleInput + direction);
        _PressedThrottle = !(throttleInput == 0);
    }

    public void ToggleFreezeGame(bool state)
    {
        EventManager.FreezeGame(state);
    }
}
