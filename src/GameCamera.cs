/*
 * Extends the RCC camera so that X and Y acceleration inputs from EventManager turn the camera's
 * yaw and raise or lower its height offset. The event handlers only store rounded input values.
 * Update reads them after the base update, adds a yaw delta from YawCurve and reports the new yaw
 * back through EventManager. It then shifts heightOffset by a formula chosen by the current
 * control type. A registered player becomes the camera target, and an optional minimap camera
 * follows it.
 */
using UnityEngine;

public class GameCamera : RCCCamera
{
    [Header("Custom Tilt Properties")]
    public AnimationCurve YawCurve;
    private float baseY;
    private float curX = 0;
    public float curY = 0;

    private float baseHeighOffset;

    [Header("Minimap")]
    public Transform MinimapCamera;

    private float offsetRange = 20f;
    
    protected override void OnEnable()
    {
        base.OnEnable();
       
        EventManager.OnYAccelerationSet += EventManager_OnYAccelerationSet;
        EventManager.OnXAccelerationChanged += EventManager_OnXAccelerationChanged;
        EventManager.OnYAccelerationChanged += EventManager_OnYAccelerationChanged;
        EventManager.OnRotateControlSetupChanged += SetControlType;
        EventManager.OnRegisterPlayer += RegisterPlayer;

        baseY = -0.5f;
        // Captured on each enable as the centre of the clamp range, so heightOffset can drift at
        // most offsetRange (20) above or below it.
        baseHeighOffset = heightOffset;
    }

    protected override void OnDisable()
    {
        EventManager.OnYAccelerationSet -= EventManager_OnYAccelerationSet;
        EventManager.OnXAccelerationChanged -= EventManager_OnXAccelerationChanged;
        EventManager.OnYAccelerationChanged -= EventManager_OnYAccelerationChanged;
        EventManager.OnRotateControlSetupChanged -= SetControlType;
        EventManager.OnRegisterPlayer -= RegisterPlayer;
    }
    
    ControlType rotateControlInput = ControlType.Touch;

    protected override void Start()
    {
        base.Start();
        // Passes SetControlType to EventManager, so the initial setting arrives through the same
        // method as later change events.
        EventManager.GetCameraControl(SetControlType);
    }

    protected override void Update ()
    {
        base.Update();

        float clampedx = curX; 
        float signx = Mathf.Sign(clampedx);
        // The curve is evaluated on the absolute value and the sign is restored after, so left and
        // right inputs mirror. For example, curX = -0.3 with a curve value of 0.5 adds -1.5
        // degrees of yaw this frame.
        float myYawFactor = YawCurve.Evaluate(clampedx * signx);
        float factorx = 3;
        float deltax = myYawFactor * signx * factorx;
        yaw += deltax;


        EventManager.CameraYawChanged(transform.eulerAngles.y);

        // for calculating the additional height offset
        // for tilt
        float clamped = 0;
        float range = 0;
        float sign = 0;
        float adaptedYawFactor = 0;
        float factor = 0;

        // for touch
        float tSign = 0;
        float tAdaptedYawFactor = 0;
        float tFactor = 0;

        // Only the branch for the current control type fills its variables; the rest stay zero, so
        // one term drives the height change and any other control type only reapplies the clamp.
        switch (rotateControlInput) {
                case ControlType.Tilt :
                    clamped = curY + 1.0f; 
                    range = 0.4f;
                    // For example, curY = -0.8 gives clamped 0.2, then 0.2 / 0.4 - 1 = -0.5, which
                    // is clamped to -0.4.
                    var tiltValue = Mathf.Clamp (clamped/range  - 1, -range, range);
                    sign = Mathf.Sign (tiltValue);
                    adaptedYawFactor = YawCurve.Evaluate(tiltValue * sign); // normalize
                    factor = 3;
                    break;
                case ControlType.Touch :
                    tSign = Mathf.Sign(curY);
                    // In the height formula this becomes +2 × curve(|curY|) × sign(curY), while
                    // the tilt term subtracts 3 × curve × sign, so the two modes move the offset
                    // in opposite directions.
                    tAdaptedYawFactor = -YawCurve.Evaluate (curY * tSign);
                    tFactor = 2;
                    break;
        }
            
        // apply height adjustments
        heightOffset = Mathf.Clamp(heightOffset + -adaptedYawFactor * sign * factor + -tAdaptedYawFactor * tSign * tFactor, baseHeighOffset - offsetRange, baseHeighOffset + offsetRange);
           
        // Only x and z follow the player; the minimap camera keeps its own height.
        if(MinimapCamera != null && playerCar != null)
        {
            MinimapCamera.transform.position = new Vector3(playerCar.transform.position.x, MinimapCamera.transform.position.y, playerCar.transform.position.z);
        }
    }

    void SetControlType(int control)
    {
        rotateControlInput = (ControlType)control;
    }

    /// <summary>
    /// Handles the event manager_ on y acceleration set.
    /// </summary>
    /// <param name="input">Input.</param>
    void EventManager_OnYAccelerationSet(float input)
    {
        this.baseY = Mathf.Round(input * 10f) / 10f;
    }

    /// <summary>
    /// Handles the event manager_ on x acceleration changed.
    /// </summary>
    /// <param name="input">Input.</param>
    void EventManager_OnXAccelerationChanged (float input)
    {
        // Rounded to two decimals, for example 0.127 becomes 0.13.
        this.curX = (Mathf.Round(input * 100f) / 100f);
    }

    /// <summary>
    /// Handles the event manager_ on y acceleration changed.
    /// </summary>
    /// <param name="input">Input.</param>
    void EventManager_OnYAccelerationChanged (float input)
    {
        this.curY = (Mathf.Round(input * 100f) / 100f);
    }

    void RegisterPlayer(Transform playerTransform)
    {
        this.playerCar = playerTransform;
        this.playerRigid = playerTransform.GetComponent<Rigidbody>();
        // Starts yaw at the player's current heading.
        this.yaw = this.playerCar.transform.eulerAngles.y;
    }
}
