/*
 * Drives a player ship whose state is shared over a GameSparks real-time session. Local input
 * handlers and incoming network messages both go through OnSyncLocal, which turns the sail bits
 * into throttle and sets steering. On a ship this client does not own, it also snaps the Rigidbody
 * to the received pose. On the owning client, Update sends steering, sail state and pose to the
 * server about every _delayBetweenSync seconds. Input events are bound only after SetAsMaster.
 * Firing sends a request to the server, and FireCommand runs when a fire message arrives through
 * OnFire. Speed, health and gun values come from the owner's "Stats" data.
 */
using GameSparks.Core;
using GameSparks.RT;
using DaldeRio.Networking;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Audio;
using WelbeVel.Utility;

public class NetworkPlayerShip : PlayerController, INetworkShipController
{
    #region Networking

    /// <summary>
    /// Countdown to the next outgoing sync; Update sends when it reaches zero or below, then
    /// restarts it from _delayBetweenSync.
    /// </summary>
    private float _curSyncTime = 0.0f;
    private NetworkGameObject _networkGameObject = null;
    private GameSparksNetworkPlayer _owner = null;
    private GSData _stats = null;
    private SyncTransformPirate SyncTransform = null;

    [SerializeField]
    private float _damage = 1f;
    [SerializeField]
    private float _delayBetweenSync = 0.2f;
    private float _curSteeringInput = 0f;
    /// <summary>
    /// Bit 0 marks the first sail as raised and bit 1 the second, so 3 means both are up.
    /// </summary>
    private byte _curSailState = 0x0;
    /// <summary>
    /// Counts down the shots left before a fire yell is forced; OnFireInput resets it to 3 whenever
    /// a yell plays.
    /// </summary>
    private int _fireCounter = 0;


    private bool _isMaster = false;
    public bool IsMaster
    {
        get
        {
            return _isMaster;
        }
        set
        {
            _isMaster = value;
        }
    }

    /// <summary>
    /// Returns an empty string while no NetworkGameObject has been found; the setter discards any
    /// assigned value.
    /// </summary>
    public string GetNetworkID
    {
        get
        {
            if (_networkGameObject != null)
                return _networkGameObject.ID;
            return string.Empty;
        }
        set
        {

        }
    }

    private Dictionary<long, RTData> history = new Dictionary<long, RTData>();

    /// <summary>
    /// Bit masks for _curSailState; the two *_TYPE ints are the sailType values OnToggleSails
    /// compares against.
    /// </summary>
    private const byte FIRST_SAIL = 1 << 0;
    private const byte SECOND_SAIL = 1 << 1;
    private const int FIRST_SAIL_TYPE = 0;
    private const int SECOND_SAIL_TYPE = 1;
    private long sendTime = 0;

    private object[] _syncData;

    #endregion

    #region Ship Initialization
    protected override void Awake()
    {
        base.Awake();
        // Default stats are in place before any network data arrives; SetShipStats later overrides
        // speed and health.
        ShipSaveStats = ShipStats.CreateDefaultShipsStats(false);
    }
    private void NetworkAwake()
    {
        TryToInitNetworkGameObject();
        if (_networkGameObject != null)
        {
            _networkGameObject.enabled = true;
            // A direct cast, so an owner of any other type throws InvalidCastException here.
            _owner = (GameSparksNetworkPlayer)_networkGameObject.Owner;
            // SetShipStats and GetGunValues both read _stats, so it must be set before either
            // runs.
            _stats = _owner.ScriptData.GetGSData("Stats");
            SetShipStats();
        }
    }

    protected override void Start()
    {
        base.Start();
        SyncTransform = GetComponent<SyncTransformPirate>();
        NetworkEvents.PlayerSpawned(transform);
    }

    public void SubscribeToLocalInputEvents()
    {
        EventManager.OnFireInput += OnFireInput;
        EventManager.OnSteeringWheelReleased += OnSteeringWheelReleased;
        EventManager.OnSailSpeed += OnToggleSails;

        EventManager.OnNetworkPlayerReceivedDamage += OnNetworkPlayerDamageReceived;
        EventManager.OnBrakeInputChanged += OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged += OnSteeringInputChanged;
        EventManager.OnThrottleInputChanged += OnThrottleInputChanged;
    }
    private void UnsubscribeFromEvents()
    {
        EventManager.OnFireInput -= OnFireInput;
        EventManager.OnSteeringWheelReleased -= OnSteeringWheelReleased;
        EventManager.OnSailSpeed -= OnToggleSails;
        EventManager.OnNetworkPlayerReceivedDamage -= OnNetworkPlayerDamageReceived;
        EventManager.OnBrakeInputChanged -= OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged -= OnSteeringInputChanged;
        EventManager.OnThrottleInputChanged -= OnThrottleInputChanged;
    }

    private void SetShipStats()
    {
        // The owner's SelectedShip int is cast to ShipType and spawned by its enum name; .Value
        // throws if the key is absent.
        SpawnShip(((ShipType)_owner.ScriptData.GetInt("SelectedShip").Value).ToString());

        // Each stat falls back to a fixed default when the key is missing, e.g. speed 15 and
        // health 10.
        Speed = _stats.GetFloat("Speed") ?? 15f;

        float armor = _stats.GetFloat("Health") ?? 10f;

        Health health = GetComponent<Health>();
        health.StartHealth = armor;
        health.ResetHealth();

        Debug.Log("Speed is: " + Speed);
        Debug.Log("Health is: " + armor);
    }

    protected override void InitializeShip(ShipObject obj)
    {
        base.InitializeShip(obj);
    }

    protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        damage = _stats.GetFloat("Damage") ?? 1f;
        fireRate = _stats.GetFloat("ReloadSpeed") ?? 2f;

        // Also stores the reload time on the field that OnFireInput's cooldown check reads; range
        // is always 400.
        this.fireRate = fireRate;

        range = 400f;
    }

    #endregion

    protected override void Update()
    {
        // Navigation uses the desiredRotation left by the previous frame's NavigationControls, so
        // steering changes take effect one frame later.
        Navigation();
        NavigationControls();
        if (_curSyncTime <= 0f)
        {
            SyncRemoteShip();
            _curSyncTime = _delayBetweenSync;
        }
        else
        {
            _curSyncTime -= Time.deltaTime;
        }
    }

    public void SetAsMaster()
    {
        SubscribeToLocalInputEvents();
        IsMaster = true;
    }


    #region Ship Movement
    protected void NavigationControls()
    {
        // Ratio of current speed to top speed; 0/0 at a standstill with zero top speed gives NaN,
        // which is treated as 0.
        float ratio = (currentSpeed / (Speed * speedModifier));
        if (float.IsNaN(ratio))
            ratio = 0f;

        // The turn factor runs from 0.4 at a standstill to 1 at 60% of top speed or more, e.g. a
        // ratio of 0.3 gives 0.7.
        float rT = Mathf.Clamp01(0.4f + Mathf.Abs(ratio));

        // The sign of the ratio reverses steering while moving backwards, e.g. RotationSpeed 30,
        // steer 1 and ratio 0.3 give 30*1*0.7*1 = 21.
        desiredRotation = RotationSpeed * steerInput * rT * (ratio == 0 ? 1f : Mathf.Sign(ratio));
    }
    protected override void Navigation()
    {
        float dT = Time.deltaTime;

        // Target speed is the throttle minus the brake, scaled by top speed, e.g. Speed 15, no
        // increase, modifier 1 and throttle 0.5 give 7.5.
        float DestinationSpeed = (Speed + speedIncrease) * speedModifier * (throttleInput + -brakeInput);

        if (currentSpeed != DestinationSpeed)
        {
            float k_Accel = Acceleration;
            // Slowing down without braking (coasting) uses half the acceleration, so the ship
            // loses speed more gently than it gains it.
            if (currentSpeed > DestinationSpeed && brakeInput == 0)
            {
                k_Accel = Acceleration / 2f;
            }

            // MoveTowards never overshoots DestinationSpeed, and OnSpeedChanged fires only on
            // frames where the speed actually changed.
            currentSpeed = Mathf.MoveTowards(currentSpeed, DestinationSpeed, dT * k_Accel);
            OnSpeedChanged();
        }
        if (desiredRotation != currentRotation)
        {
            currentRotation = Mathf.MoveTowards(currentRotation, desiredRotation, dT * RotationSpeed);
        }
        // Turns about the _up axis by currentRotation degrees per second, scaled by this frame's
        // delta time.
        _rotation.x = _up.x * (dT * currentRotation);
        _rotation.y = _up.y * (dT * currentRotation);
        _rotation.z = _up.z * (dT * currentRotation);
        transform.Rotate(_rotation);

    }

    #endregion
    protected override void SetShipLayer(GameObject go)
    {
        // Every spawned network ship is placed on the "Enemy" layer, including children, and its
        // mesh object gets an IsShipVisible component.
        go.SetLayerRecursively(LayerMask.NameToLayer("Enemy"), -1);
        go.GetComponent<ShipInfo>().MeshRenderer.gameObject.AddComponent<IsShipVisible>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removing handlers that were never added is a no-op for C# events, so this is harmless on
        // ships that never called SetAsMaster.
        UnsubscribeFromEvents();
        NetworkEvents.PlayerDestroyed(transform);
    }

    protected override void OnRamCollisionEvent(Collision col, Vector3 point)
    {
    }

    public void TryToInitNetworkGameObject()
    {
        _networkGameObject = GetComponent<NetworkGameObject>();
    }

    /// <summary>
    /// The common entry for every steering and sail change, local or received. It updates throttle
    /// and steering, and only a ship this client does not own takes the pose. With no
    /// NetworkGameObject, only the inputs are applied.
    /// </summary>
    private void OnSyncLocal(float steeringInput, byte sailsState, float positionX, float positionZ, float rotationY)
    {
        UpdateSailState(sailsState);
        steerInput = steeringInput;
        _curSteeringInput = steeringInput;
        if (_networkGameObject != null && _networkGameObject.IsOwner() == false)
        {
            NavigationControls();
            Rigidbody.position = new Vector3(positionX, Rigidbody.position.y, positionZ);
            Rigidbody.rotation = Quaternion.Euler(Rigidbody.rotation.x, rotationY, Rigidbody.rotation.z);
        }
    }

    private void OnSyncRemote(float steeringInput, byte sailsState, float positionX, float positionZ, float rotationY)
    {
        OnSyncLocal(steeringInput, sailsState, positionX, positionZ, rotationY);
    }

    /// <summary>
    /// Expects the boxed order steering, sail byte, x, z, y-rotation; unboxing to a different type
    /// throws InvalidCastException.
    /// </summary>
    private void OnSync(object[] values)
    {
        float steeringInput = (float)values[0];
        byte sailsState = (byte)values[1];
        float positionX = (float)values[2];
        float positionZ = (float)values[3];
        float rotationY = (float)values[4];

        OnSyncLocal(steeringInput, sailsState, positionX, positionZ, rotationY);
    }

    public void OnSync(RTData data)
    {
        // Reads the payload from RTData keys 3 to 7, with each missing field becoming 0.
        float steeringInput = data.GetFloat(3) ?? 0;
        byte sailsState = (byte)(data.GetInt(4) ?? 0);
        float positionX = data.GetFloat(5) ?? 0;
        float positionZ = data.GetFloat(6) ?? 0;
        float rotationY = data.GetFloat(7) ?? 0;

        OnSyncLocal(steeringInput, sailsState, positionX, positionZ, rotationY);
    }
    #region Shooting
    public void OnFire(RTData data)
    {
        // Key 2 carries the firing side; .Value throws if the key is absent.
        curFireDirection = (SlotType)data.GetInt(2).Value;
        FireCommand(curFireDirection);
        Debug.Log("Received fire input from server!");
    }
    private void SyncRemoteShip()
    {
        // Only the owning client sends; the array order is ID, steering, sail byte, x, z,
        // y-rotation, and it is read from fields OnSyncLocal keeps current.
        if (_networkGameObject != null && _networkGameObject.IsOwner() == true)
        {
            _syncData = new object[] { _networkGameObject.ID, _curSteeringInput, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y };
            NetworkGameHandler.Instance.SendMessageToServer((int)NetworkGameCode.ShipSync, false, _syncData);
        }
    }


    protected override void OnFireInput()
    {
        // A side may fire if it has never fired (timestamp 0) or if more than fireRate seconds
        // have passed, e.g. fireRate 2 after a shot at 10.0 allows the next after 12.0.
        if (cooldowns[(int)curFireDirection] == 0f || cooldowns[(int)curFireDirection] + fireRate < Time.time)
        {
            cooldowns[(int)curFireDirection] = Time.time;
            // Only a request is sent here; the cannons fire through FireCommand in the OnFire
            // handlers.
            NetworkGameHandler.Instance.SendMessageToServer((int)NetworkGameCode.ShootShip, true, new object[] { _networkGameObject.ID, (int)curFireDirection });

            EventManager.CooldownChanged(1f, fireRate);

            // Range(0, 3) is an int draw from 0 to 2, so a yell has a 1-in-3 chance, and the
            // counter forces one after at most three silent shots.
            if(_fireCounter <= 0 || UnityEngine.Random.Range(0, 3) == 0) {
                _fireCounter = 3;
                WelbeVel.Singleton<AudioManager>.Instance.PlayOneShot(FireYell[UnityEngine.Random.Range(0, FireYell.Length)],
                    1.5f, SoundType.Voice, UnityEngine.Random.Range(.95f, 1.05f));
            }
            else {
                _fireCounter--;
            }

        }

    }

    private void OnFire(object[] value)
    {
        int side = (int)value[0];
        FireCommand((SlotType)side);

        if (_networkGameObject != null)
        {
            Debug.Log("NetworkShipController: Fire Input ! side: " + value[0] + " id:" + _networkGameObject.ID);
        }
    }
    #endregion
    #region Movement Inputs
    protected override void OnSteeringInputChanged(float input)
    {
        // Steering is rounded up to tenths, e.g. 0.43 becomes 0.5 and -0.43 becomes -0.4; a value
        // inside the same tenth as the current one is ignored.
        float curInput = (Mathf.Ceil(input * 10f) / 10f);
        if (Mathf.Abs(curInput - _curSteeringInput) > 0.01f)
        {
            OnSyncLocal(curInput, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
        }
    }
    private void OnSteeringWheelReleased()
    {
        // Sends a zero-steer update only when steering is not already zero.
        if(!Mathf.Approximately(steerInput, 0f))
        {
            OnSyncLocal(0f, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
        }
    }

    /// <summary>
    /// A sailType other than 0 or 1 leaves the bits unchanged, but the current state is still
    /// re-applied below.
    /// </summary>
    private void OnToggleSails(int sailType, bool active)
    {
        if (sailType == FIRST_SAIL_TYPE)
        {
            if (active)
            {
                _curSailState = (byte)(_curSailState | FIRST_SAIL);
            }
            else
            {
                // Clearing the bit leaves a sail that is already off still off.
                _curSailState = (byte)(_curSailState & ~FIRST_SAIL);
            }
        }
        if (sailType == SECOND_SAIL_TYPE)
        {
            if (active)
            {
                _curSailState = (byte)(_curSailState | SECOND_SAIL);
            }
            else
            {
                _curSailState = (byte)(_curSailState & ~SECOND_SAIL);
            }
        }


        // Applies the new bits locally; the next SyncRemoteShip sends them to the server from
        // _curSailState.
        OnSyncLocal(_curSteeringInput, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
    }

    private void UpdateSailState(byte sailState)
    {
        // Both sails give full throttle, one sail gives half and none gives zero, e.g. state 2
        // gives 0.5.
        bool firstSail = (sailState & FIRST_SAIL) == 0 ? false : true;
        bool secondSail = (sailState & SECOND_SAIL) == 0 ? false : true;

        if (firstSail && secondSail)
        {
            throttleInput = 1;
        }
        else if (!firstSail && !secondSail)
        {
            throttleInput = 0;
        }
        else
        {
            throttleInput = 0.5f;
        }

        // Stored so that the next outgoing sync reports the applied state.
        _curSailState = sailState;
    }

    protected override void OnThrottleInputChanged(float input)
    {
        #region SailStateByteComparison
        /*
        *   0 - no sails - 00000000
        *   1 - first sail - 00000001
        *   2 - second sail - 00000010
        *   3 - both sails - 00000011
        *   
        *   Conclusion is - first bit is first sail state, second bit is second sail state.
        */
        #endregion

        if (input > 0.5f)
        {
            // Input above 0.5 raises both sails, input in (0, 0.5] raises only the first, and
            // anything else lowers both, e.g. 0.5 gives state 1 and throttle 0.5.
            _curSailState = 3;
        }
        else if(input > 0f)
        {
            _curSailState = 1;
        }
        else
        {
            _curSailState = 0;
        }

        OnSyncLocal(_curSteeringInput, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
    }
    #endregion
    /// <summary>
    /// This ship ignores brake input.
    /// </summary>
    protected override void OnBrakeInputChanged(float input)
    {
    }

    #region Ship Stats
    private void NetworkPlayerTakeDamage(object[] values)
    {
        // Reads the array built by OnNetworkPlayerDamageReceived: the projectile type as a boxed
        // int, then the damage as a boxed float.
        ProjectileType projectileType = (ProjectileType)((int)values[0]);
        float damage = (float)values[1];
        Health.TakeDamage(damage, projectileType);
    }
    #endregion

    private void OnNetworkPlayerDamageReceived(NetworkGameObject player, ProjectileType type, float damage)
    {
        // The string names the NetworkPlayerTakeDamage method above, and the array follows its
        // (int type, float damage) order.
        player.RpcCall("NetworkPlayerTakeDamage", new object[] { (int)type, damage });
    }
}
