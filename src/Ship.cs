/*
 * Drives a ship from per-frame steer, throttle and brake inputs, which subclasses set and
 * Navigation consumes in Update, turning them into a current speed and turn rate and then zeroing
 * them. FixedUpdate pushes the Rigidbody toward forward times currentSpeed and toward the desired
 * yaw rate, pins pitch and roll to zero and holds the ship at height 0. FixedPullForceUpdate does
 * the same with an extra pull toward a given point and holds the start height instead. SetShipSize
 * stores the size and passes it to EventManager.
 */
using UnityEngine;

public class Ship : MonoBehaviour {
    [HeaderAttribute("Ship Movement")]
    public float Speed;
    public float Acceleration;
    public float RotationSpeed;

    public Rigidbody Rigidbody { get; protected set; }
    public float ShipSize { get; protected set; }

    protected float steerInput;
    protected float throttleInput;
    protected float brakeInput;
    protected float currentSpeed;
    protected float currentRotation;
    protected float speedIncrease;
    private float startHeight;

    protected Transform _transform;
    protected Vector3 _rotation;
    protected Vector3 _up;
    protected float desiredRotation;
    protected float speedModifier = 1f;

    /// <summary>
    /// Large gain on the velocity error in FixedUpdate, so the body closely follows the commanded
    /// speed each physics step.
    /// </summary>
    private float velocityMultiplier = 12000;
    protected float torqueMultiplier = 0.1f;

    /// <summary>
    /// Sets mass 500 and freezes Y position and X/Z rotation, leaving only horizontal movement and
    /// yaw; _up is world up, the axis Navigation turns around.
    /// </summary>
    protected virtual void OnEnable() {
        Rigidbody = GetComponent<Rigidbody>();
        if (Rigidbody != null) {
            Rigidbody.mass = 500;
            Rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
        _up = Vector3.up;
    }

    protected virtual void OnDisable() {

    }

    protected virtual void Awake() {
        _transform = transform;
    }

    protected virtual void Start() {
        // Recorded once; only FixedPullForceUpdate restores this height.
        startHeight = _transform.position.y;
    }

    protected virtual void OnDestroy() {

    }
    public float CurrentSpeed
    {
        get { return currentSpeed; }
    }

    public float CurrentRotation
    {
        get { return currentRotation; }
    }

    protected virtual void Update() {
        Navigation();
    }

    protected virtual void FixedUpdate() {
        if (Rigidbody != null) {
            // velocity 
            Vector3 velocity = _transform.forward * currentSpeed - Rigidbody.velocity;
            // The force is proportional to the gap between the wanted forward velocity and the
            // actual one, times velocityMultiplier.
            Rigidbody.AddForce(velocity * velocityMultiplier, ForceMode.Force);

            // torque
            Vector3 desiredAngularVelocity = new Vector3(0, desiredRotation * Time.fixedDeltaTime * torqueMultiplier, 0);
            var rotation = _transform.rotation * Rigidbody.inertiaTensorRotation;
            // Turns the wanted yaw rate into a torque by scaling it with the inertia tensor in its
            // principal frame; subtracting the current angular velocity in the impulse cancels
            // existing spin.
            var torque = rotation * Vector3.Scale(Rigidbody.inertiaTensor, (Quaternion.Inverse(rotation) * desiredAngularVelocity));
            Rigidbody.AddTorque(torque - Rigidbody.angularVelocity, ForceMode.Impulse);
            _transform.localEulerAngles = new Vector3(0, _transform.localEulerAngles.y, 0);

            // Y is pinned to 0 on every physics step here.
            _transform.position = new Vector3(_transform.position.x, 0, _transform.position.z);
        }
    }

    protected virtual void FixedPullForceUpdate(float force, Vector3 whirlPoolPos, Vector3 playerPos)
    {
        // Negating the player-to-point direction gives a pull from the player toward whirlPoolPos
        // of size force, added to the forward target velocity.
        Vector3 directionPlayerToWhirl = (playerPos - whirlPoolPos).normalized;
        // velocity 

        Vector3 velocity = -directionPlayerToWhirl * force + _transform.forward * currentSpeed - Rigidbody.velocity;
        Rigidbody.AddForce(velocity * velocityMultiplier, ForceMode.Force);

        // torque
        Vector3 desiredAngularVelocity = new Vector3(0, desiredRotation * Time.fixedDeltaTime * torqueMultiplier, 0);
        var rotation = _transform.rotation * Rigidbody.inertiaTensorRotation;
        var torque = rotation * Vector3.Scale(Rigidbody.inertiaTensor, (Quaternion.Inverse(rotation) * desiredAngularVelocity));
        Rigidbody.AddTorque(torque - Rigidbody.angularVelocity, ForceMode.Impulse);
        _transform.localEulerAngles = new Vector3(0, _transform.localEulerAngles.y, 0);

        _transform.position = new Vector3(_transform.position.x, startHeight, _transform.position.z);
    }

    protected void IncreaseSpeed(float amount, float time)
    {
        speedIncrease = amount;
        // Each call schedules its own ResetSpeed by name, so a reset pending from an earlier call
        // still clears whatever amount is set when it fires.
        Invoke("ResetSpeed", time);
    }

    private void ResetSpeed()
    {
        speedIncrease = 0;
    }

    protected virtual void Navigation()
    {
        float deltaTime = Time.deltaTime;

        // Example: Speed 5, no increase, modifier 1 and throttle 1 give 5; brake 1 alone gives -5;
        // no input gives 0.
        float desiredSpeed = (Speed + speedIncrease) * speedModifier * (throttleInput + -brakeInput);
        if (currentSpeed != desiredSpeed) {
            float acceleration = Acceleration;
            // Slowing down without braking uses zero acceleration, so releasing the throttle keeps
            // the current speed; only braking or a higher target changes it. OnSpeedChanged still
            // fires whenever the two values differ.
            if (currentSpeed > desiredSpeed && brakeInput == 0) {
                acceleration = 0;
            }
            currentSpeed = Mathf.MoveTowards(currentSpeed, desiredSpeed, deltaTime * acceleration);
            OnSpeedChanged();
        }

        float relativeSpeed = currentSpeed / (Speed * speedModifier);

        // 0/0 when both speed terms are zero gives NaN, which is treated as standing still.
        if (float.IsNaN(relativeSpeed))
            relativeSpeed = 0;

        // Turning authority is 0.4 at rest and reaches 1 at 60 percent of top speed.
        float currentRotationSpeed = Mathf.Clamp01(0.4f + Mathf.Abs(relativeSpeed));

        // Example: RotationSpeed 120, steer 1 and relative speed 0.3 give 120 × 0.7 = 84; a
        // negative relative speed flips the sign, so steering reverses when moving backwards.
        desiredRotation =
            RotationSpeed *
            steerInput *
            currentRotationSpeed *
            (relativeSpeed == 0 ? 1 : Mathf.Sign(relativeSpeed));

        if (desiredRotation != currentRotation) {
            // currentRotation eases toward the target at RotationSpeed degrees per second.
            currentRotation = Mathf.MoveTowards(currentRotation, desiredRotation, deltaTime * RotationSpeed);
        }

        _rotation.x = _up.x * (deltaTime * currentRotation);
        _rotation.y = _up.y * (deltaTime * currentRotation);
        _rotation.z = _up.z * (deltaTime * currentRotation);

        transform.Rotate(_rotation);

        // Inputs last one frame and must be set again before each Navigation call.
        steerInput = 0;
        throttleInput = 0;
        brakeInput = 0;
    }

    protected virtual void OnSpeedChanged() { }

    public void SetShipSize(float size)
    {
        ShipSize = size;
        EventManager.RegisterShipSize(transform, ShipSize);
    }

}
