/*
 * Drives one ship in a networked match, either the local master or a remote copy. Local input
 * events, subscribed only through SetAsMaster, change the steering, sail bits and firing, and each
 * change is applied through OnSyncLocal. Update moves the ship every frame and, every
 * _delayBetweenSync seconds, recomputes turning; if this client owns the NetworkGameObject, it
 * also sends an unreliable PLAYER_SYNC RPC with steering, sail byte, x/z position and yaw. Remote
 * copies receive OnSync and OnFire by RPC name, apply the same inputs and snap to the sent
 * position. Nothing reaches the network until TryToInitNetworkGameObject has found the component.
 */
using UnityEngine;
using UnityEngine.Networking;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.Utility;

public class NetworkShipController : CharacterShip, INetworkShipController
{
    public AudioClip[] FireYell;

    [SerializeField] private float _damage = 1f;
    [SerializeField] private float _delayBetweenSync = 0.2f;

    private float _curSyncTime;

    private SlotType _curFireDirection;
    private DaldeRio.Networking.NetworkGameObject _networkGameObject;
    private float _curSteeringInput;
    private byte _curSailState;

    /// <summary>
    /// Per fire side index, holds the unscaled time of that side's last shot; 0 means the side has
    /// not fired yet.
    /// </summary>
    private float[] _cooldowns = new float[4];
    private float _fireRate;

    private int _fireCounter;

    private bool _isMaster;
    public bool IsMaster { get { return _isMaster; } set { _isMaster = value; } }

    /// <summary>
    /// Bit flags packed in _curSailState: bit 0 is the first sail and bit 1 the second; the *_TYPE
    /// values are the sail indices that events report.
    /// </summary>
    private const byte FIRST_SAIL = 1; // 0001
    private const byte SECOND_SAIL = 2; // 0010

    private const int FIRST_SAIL_TYPE = 0;
    private const int SECOND_SAIL_TYPE = 1;

    private long sendTime;

    /// <summary>
    /// Returns an empty string until the NetworkGameObject has been found; the setter discards
    /// assigned values.
    /// </summary>
    public string GetNetworkID
    {
        get
        {
            return _networkGameObject != null ? _networkGameObject.ID : string.Empty;
        }
        set
        {

        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Always uses default stats and the Erie ship, whatever the save data holds.
        ShipSaveStats = ShipStats.CreateDefaultShipsStats(false);
        SpawnShip(ShipType.Erie.ToString());
    }

    public void SubscribeToLocalInputEvents()
    {
        EventManager.OnSteeringInputChanged += OnSteeringInputChanged;
        EventManager.OnFireInput += OnFireInput;
        EventManager.OnCameraYawChanged += OnCameraYawChanged;
        EventManager.OnSteeringWheelReleased += OnSteeringWheelReleased;
        EventManager.OnSailSpeed += OnToggleSails;
        EventManager.OnNetworkPlayerReceivedDamage += OnNetworkPlayerDamageReceived;
    }

    private void UnsubscribeFromEvents()
    {
        EventManager.OnSteeringInputChanged -= OnSteeringInputChanged;
        EventManager.OnFireInput -= OnFireInput;
        EventManager.OnCameraYawChanged -= OnCameraYawChanged;
        EventManager.OnSteeringWheelReleased -= OnSteeringWheelReleased;
        EventManager.OnSailSpeed -= OnToggleSails;
        EventManager.OnNetworkPlayerReceivedDamage -= OnNetworkPlayerDamageReceived;
    }

    // test about what are the correct sides we should be able to fire at
    private void OnDrawGizmosSelected()
    {
        var boxCollider = GetComponent<BoxCollider>();

        if (boxCollider != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(transform.TransformPoint(boxCollider.center + new Vector3(boxCollider.size.x, -boxCollider.size.y, boxCollider.size.z) * 0.5f), 5.0f);
            Gizmos.DrawSphere(transform.TransformPoint(boxCollider.center + new Vector3(-boxCollider.size.x, -boxCollider.size.y, boxCollider.size.z) * 0.5f), 5.0f);
            Gizmos.DrawSphere(transform.TransformPoint(boxCollider.center + new Vector3(-boxCollider.size.x, -boxCollider.size.y, -boxCollider.size.z) * 0.5f), 5.0f);
            Gizmos.DrawSphere(transform.TransformPoint(boxCollider.center + new Vector3(boxCollider.size.x, -boxCollider.size.y, -boxCollider.size.z) * 0.5f), 5.0f);
        }
    }

    protected override void Update()
    {
        Navigation();

        // _curSyncTime counts down by frame time; at zero or below, turning is recomputed and a
        // sync is sent, so a 0.2 delay gives about five per second, and desiredRotation changes
        // only on these ticks or on remote syncs.
        if (_curSyncTime <= 0)
        {
            NavigationControls();
            SyncRemoteShip();
            _curSyncTime = _delayBetweenSync;
        }
        else
        {
            _curSyncTime -= Time.deltaTime;
        }
    }

    private void SyncRemoteShip()
    {
        // Only the owner broadcasts; the argument order here must match the unpacking in OnSync:
        // steering, sail byte, x, z, yaw.
        if (_networkGameObject != null && _networkGameObject.IsOwner())
            _networkGameObject.RpcCallUnreliable(
                "OnSync", 
                (int)DaldeRio.Networking.ReservedRPC.NetMessageType.PLAYER_SYNC, 
                _curSteeringInput, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
    }

    private void NetworkAwake()
    {
        // it will attempt to find the network component if it's exected later
        TryToInitNetworkGameObject();
        if (_networkGameObject != null)
        {
            _networkGameObject.enabled = true;
        }
    }

    protected override void InitializeShip(ShipObject obj)
    {
        InitHealth(0, 0);
        base.InitializeShip(obj);
    }

    protected override GameObject GetGunForSlot(SlotType slot, bool belowDeck)
    {
        GameObject go = null;

        if(belowDeck)
        {
            // Every slot gets the same prefab from Database, chosen only by whether it sits below
            // deck.
            go = Database.Instance.GetGun("HullCannon").Prefab;
        }
        else
        {
            go = Database.Instance.GetGun("DeckCannon").Prefab;
        }

        return go;
    }
    protected override Fireable AddFireableComponent()
    {
        Fireable firable = gameObject.AddComponent<PlayerFireable>();
     
        return firable;
    }

    protected override ProjectileType GetProjectileForSlot(SlotType slot)
    {
        ProjectileType projectileType = ProjectileType.Cannonball;

        return projectileType;
    }

    protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        // Damage is split across guns while the fire rate grows with gun count; for example, 4
        // guns with _damage 1 give 0.25 each and a fireRate of 4.5, which OnFireInput also uses as
        // the cooldown in seconds.
        damage = _damage / gunCount;
        fireRate = 2.5f + gunCount * 0.5f;
        _fireRate = fireRate;
        range = 400;
    }

    public void SetAsMaster()
    {
        SubscribeToLocalInputEvents();
        IsMaster = true;
    }

    protected void NavigationControls()
    {
        float speedPercent = currentSpeed / (Speed * speedModifier);
        // When both currentSpeed and the maximum are zero, 0/0 gives NaN, which is treated as
        // standing still.
        if (float.IsNaN(speedPercent))
            speedPercent = 0;
        // Handling starts at 0.4 when stopped and reaches 1 at 60% speed; moving backward flips
        // the steering sign, so speedPercent -0.3 gives handling 0.7 with the rotation negated.
        var handlingModifier = Mathf.Clamp01(0.4f + Mathf.Abs(speedPercent));
        
        // boatRotation
        desiredRotation = RotationSpeed * steerInput * handlingModifier * (speedPercent == 0 ? 1 : Mathf.Sign(speedPercent));
    }

    protected override void Navigation()
    {
        var delta = Time.deltaTime;
        // Throttle minus brake scales the target, so braking with no sail gives a negative target
        // speed.
        var desiredSpeed = (Speed + speedIncrease) * speedModifier * (throttleInput + -brakeInput);

        if (currentSpeed != desiredSpeed)
        {
            var accell = Acceleration;

            // Slowing down without the brake, such as when a sail is lowered, decelerates at half
            // the acceleration.
            if (currentSpeed > desiredSpeed && brakeInput == 0)
                accell = Acceleration * 0.5f;

            currentSpeed = Mathf.MoveTowards(currentSpeed, desiredSpeed, delta * accell);
            OnSpeedChanged();
        }

        if (desiredRotation != currentRotation)
            currentRotation = Mathf.MoveTowards(currentRotation, desiredRotation, delta * RotationSpeed);

        // Turns about _up by currentRotation degrees per second, scaled by frame time.
        _rotation.x = _up.x * (delta * currentRotation);
        _rotation.y = _up.y * (delta * currentRotation);
        _rotation.z = _up.z * (delta * currentRotation);
        transform.Rotate(_rotation);
    }

    protected override void SetShipLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Enemy"), -1);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnsubscribeFromEvents();
    }

    protected override void OnRamCollisionEvent(Collision col, Vector3 point)
    {
    } 

    public void TryToInitNetworkGameObject()
    {
        _networkGameObject = GetComponent<DaldeRio.Networking.NetworkGameObject>();
    }

    private void OnFireInput()
    {
        // A side may fire if it has never fired or if more than _fireRate seconds of unscaled time
        // have passed since its last shot.
        if (_cooldowns[(int)_curFireDirection] == 0 || _cooldowns[(int)_curFireDirection] + _fireRate < Time.unscaledTime)
        {
            _cooldowns[(int)_curFireDirection] = Time.unscaledTime;
            FireCommand(_curFireDirection);
            EventManager.CooldownChanged(1, _fireRate);

            // The first shot yells and sets the counter to 3. Later shots count it down, and a
            // shot at 0 yells again. Each silent shot also has a 1 in 3 chance to yell early and
            // reset the counter.
            if (_fireCounter <= 0 || Random.Range(0, 3) == 0)
            {
                _fireCounter = 3;
                AudioManager.Instance.PlayOneShot(FireYell[Random.Range(0, FireYell.Length)], 1.5f, SoundType.Voice, Random.Range(0.95f, 1.05f));
            }
            else
            {
                _fireCounter -= 1;
            }

            // Remote copies run OnFire with this side index.
            _networkGameObject.RpcCall("OnFire", (int)_curFireDirection);
        }
    }

    // on call it toggles the sails with a bitwise operator
    private void OnToggleSails(int sailType, bool active)
    {
        // Sets or clears only the bit of the reported sail; for example, state 01 with the second
        // sail raised becomes 11, which is full throttle. Any other sailType leaves the byte
        // unchanged, but the state is still reapplied.
        if (sailType == FIRST_SAIL_TYPE)
        {
            if (active)
                _curSailState = (byte)(_curSailState | FIRST_SAIL);
            else
                _curSailState = (byte)(_curSailState & ~FIRST_SAIL);
        }

        if (sailType == SECOND_SAIL_TYPE)
        {
            if (active)
                _curSailState = (byte)(_curSailState | SECOND_SAIL);
            else
                _curSailState = (byte)(_curSailState & ~SECOND_SAIL);
        }

        OnSyncLocal(_curSteeringInput, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
    }

    private void OnCameraYawChanged(float yaw)
    {

    }

    private void OnSteeringInputChanged(float input)
    {
        // Input is a delta added to the current steer and clamped to [-1, 1]; changes of 0.01 or
        // less are ignored.
        var steer = Mathf.Clamp(steerInput + input, -1f, 1f);

        if (Mathf.Abs(steer - _curSteeringInput) > 0.01f)
            OnSyncLocal(steer, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
    }

    private void OnSyncLocal(float steeringInput, byte sailsState, float positionX, float positionZ, float rotationY)
    {
        UpdateSailState(sailsState);
        
        _curSteeringInput = steeringInput;
        steerInput = _curSteeringInput;

        // Only non-owners recompute turning at once and snap to the sent x/z and yaw; the owner
        // keeps its own simulated position.
        if (_networkGameObject != null && !_networkGameObject.IsOwner())
        {
            NavigationControls();

            Rigidbody.position = new Vector3(positionX, Rigidbody.position.y, positionZ);
            Rigidbody.rotation = Quaternion.Euler(Rigidbody.rotation.x, rotationY, Rigidbody.rotation.z);
        }
    }

    private void OnSync(object[] values)
    {
        // The values arrive in the order SyncRemoteShip sends them; these are unboxing casts, so
        // each element must hold exactly the cast type.
        var steeringInput = (float)values[0];
        var sailState = (byte)values[1];
        var positionX = (float)values[2];
        var positionZ = (float)values[3];
        var rotationY = (float)values[4];

        OnSyncLocal(steeringInput, sailState, positionX, positionZ,rotationY);
    }

    private void OnSteeringWheelReleased()
    {
        // Sends a zero steer only when steering is not already about zero.
        if (!Mathf.Approximately(steerInput, 0f))
            OnSyncLocal(0, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
    }

    private void OnFire(object[] value)
    {
        var rtData = (int)value[0];
        FireCommand((SlotType)rtData);

        if (_networkGameObject != null)
            Debug.Log("NetworkShipController: Fire Input ! side: " + value[0] + " id:" + _networkGameObject.ID);
    }

    private void UpdateSailState(byte sailState)
    {
        // Two sail bits map to throttle: both raised gives 1, none gives 0, and either one alone
        // gives 0.5.
        var sailOne = (sailState & FIRST_SAIL) != 0;
        var sailTwo = (sailState & SECOND_SAIL) != 0;

        if (sailOne && sailTwo) // 0011 full throttle
            throttleInput = 1;
        else if (!sailOne && !sailTwo) // 0000 no throttle
            throttleInput = 0;
        else // 0010 & 0001 half throttle
            throttleInput = .5f;

        _curSailState = sailState;
    }

    private void NetworkPlayerTakeDamage(object[] values)
    {
        // Called by RPC on the hit ship; values are the projectile type as an int, then the damage
        // as a float.
        var type = (ProjectileType)((int)values[0]);
        var damage = (float)values[1];

        Health.TakeDamage(damage, type);
    }

    private void OnNetworkPlayerDamageReceived(DaldeRio.Networking.NetworkGameObject player, ProjectileType type, float damage)
    {
        // Local damage to another ship is not applied here but forwarded to that ship's network
        // object by RPC.
        player.RpcCall("NetworkPlayerTakeDamage", (int)type, damage);
    }

    // NETWORK LATENCY TEST
    private void SendTimeStamp()
    {
        // Latency probe: the peer's TransmitTimeStamp calls back ReceiveTimeStamp, which measures
        // against the sendTime stored here.
        _networkGameObject.RpcCall("TransmitTimeStamp");

        sendTime = System.DateTime.Now.Ticks;
    }

    private void TransmitTimeStamp()
    {
        _networkGameObject.RpcCall("ReceiveTimeStamp");
    }

    private void ReceiveTimeStamp()
    {
        System.TimeSpan stopTime = System.TimeSpan.FromTicks(sendTime);
        System.TimeSpan currentTime = System.TimeSpan.FromTicks(System.DateTime.Now.Ticks);

        // DateTime ticks are 100 ns units, so the TimeSpan difference converts straight to
        // milliseconds.
        System.TimeSpan d = currentTime.Subtract(stopTime);
        Debug.Log("Travel time: " + d.TotalMilliseconds + " ms");
    }
}
