using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Serialize;
using WelbeVel.Utility;

/// <summary>
/// A ship with a hull model, guns and health: the common part of the player, the AI ships and the
/// network ships. SpawnShip puts the hull from the Database under this object and InitializeShip
/// arms it: every gun slot of the hull data gets a Fireable, and every child of the hull whose name
/// starts with the slot's name (e.g. "US_A1", "US_A1 (1)") gets a gun from GetGunForSlot. A mount
/// whose name contains "Hull" holds a below-deck gun.
/// </summary>
public class CharacterShip : Ship
{
    [Header("Character")]
    [SerializeField] private FactionType faction;

    protected float lastRamTime = -Mathf.Infinity;
    protected Fireable[] fireables = new Fireable[0];
    protected bool paused;

    private ShipStats shipSaveStats;
    private Health health;
    private GameObject shipModel;
    private CollisionListener collisionListener;
    private Health hookedHealth;

    /// <summary>
    /// Raised whenever the ship's save record is replaced (flag and skin follow it).
    /// </summary>
    public event Action OnShipStatsChanged;

    /// <summary>
    /// The save record of this hull: crew, flag, skin and upgrade levels.
    /// </summary>
    public ShipStats ShipSaveStats
    {
        get { return shipSaveStats; }
        set
        {
            shipSaveStats = value;
            if (OnShipStatsChanged != null)
            {
                OnShipStatsChanged();
            }
        }
    }

    public ShipDataObject Data { get; protected set; }

    public string ShipID { get; protected set; }

    public ShipInfo ShipInfo { get; protected set; }

    public Health Health
    {
        get
        {
            if (health == null)
            {
                health = GetComponent<Health>();
            }
            return health;
        }
    }

    public FactionType Faction
    {
        get { return faction; }
        set { faction = value; }
    }

    /// <summary>
    /// A paused ship holds still until it is hit.
    /// </summary>
    public bool Pause
    {
        get { return paused; }
        set
        {
            paused = value;
            if (paused)
            {
                currentSpeed = 0f;
                currentRotation = 0f;
            }
        }
    }

    public virtual bool IsPlayerController
    {
        get { return false; }
    }

    protected override void Awake()
    {
        base.Awake();
        HookHealth();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        HookHealth();
    }

    protected override void Start()
    {
        base.Start();
        HookHealth();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (hookedHealth != null)
        {
            hookedHealth.OnHit -= OnShipHit;
            hookedHealth = null;
        }
        if (collisionListener != null)
        {
            collisionListener.OnCollisionEnterEvent -= OnRamCollisionEvent;
        }
    }

    /// <summary>
    /// A paused ship drops its inputs and stands still. Otherwise the hull damage slows the ship by
    /// up to GetMaxHealthImpactValue (0.7 means a wrecked hull keeps 30 % of its speed).
    /// </summary>
    protected override void Navigation()
    {
        if (paused)
        {
            steerInput = 0f;
            throttleInput = 0f;
            brakeInput = 0f;
            currentSpeed = 0f;
            currentRotation = 0f;
            return;
        }

        Health h = Health;
        if (h != null && h.StartHealth > 0f)
        {
            float damaged = 1f - Mathf.Clamp01(h.CurrentHealth / h.StartHealth);
            speedModifier = 1f - GetMaxHealthImpactValue() * damaged;
        }

        base.Navigation();
    }

    /// <summary>
    /// Replaces the hull with the Database ship of that id and arms it.
    /// </summary>
    public void SpawnShip(string shipId)
    {
        Database.Ship ship = Singleton<Database>.Instance.GetShip(shipId);
        if (ship == null || ship.Prefab == null)
        {
            Debug.LogError("CharacterShip: no ship prefab for id " + shipId);
            return;
        }

        if (shipModel != null)
        {
            Destroy(shipModel);
        }
        for (int i = 0; i < fireables.Length; i++)
        {
            if (fireables[i] != null)
            {
                Destroy(fireables[i]);
            }
        }
        fireables = new Fireable[0];

        ShipID = shipId;
        Data = null;

        // The save record is ready before the hull exists, so its flag finds it when it wakes.
        ShipObject prefabObject = ship.Prefab.GetComponent<ShipObject>();
        if (prefabObject != null)
        {
            LoadSaveStats(prefabObject.ShipData as PlayerShipData);
        }

        shipModel = Instantiate(ship.Prefab, transform);
        shipModel.transform.localPosition = Vector3.zero;
        shipModel.transform.localRotation = Quaternion.identity;

        ShipObject shipObject = shipModel.GetComponent<ShipObject>();
        if (shipObject == null)
        {
            shipObject = shipModel.GetComponentInChildren<ShipObject>();
        }
        InitializeShip(shipObject);
    }

    /// <summary>
    /// Sets the start hull and crew and fills both.
    /// </summary>
    public void InitHealth(float health, float crew)
    {
        Health h = Health;
        if (h == null)
        {
            return;
        }
        h.StartHealth = health;
        h.StartCrew = (int)crew;
        h.ResetHealth();
    }

    /// <summary>
    /// The upgraded value of a stat of this hull with its save record (0 for hulls without player
    /// data).
    /// </summary>
    public float CalcUpgrade(UpgradeSlotType slot)
    {
        PlayerShipData playerShipData = Data as PlayerShipData;
        if (playerShipData == null || ShipSaveStats == null)
        {
            return 0f;
        }
        return RewardManager.CalcUpgrade(slot, playerShipData, ShipSaveStats);
    }

    /// <summary>
    /// Fires the guns of that slot. A ship with no guns on the slot fires all of its guns.
    /// </summary>
    public void FireCommand(SlotType slot)
    {
        bool fired = false;
        for (int i = 0; i < fireables.Length; i++)
        {
            if (fireables[i] != null && fireables[i].enabled && fireables[i].SlotType == slot)
            {
                fireables[i].FireCommand();
                fired = true;
            }
        }

        if (!fired)
        {
            for (int i = 0; i < fireables.Length; i++)
            {
                if (fireables[i] != null && fireables[i].enabled)
                {
                    fireables[i].FireCommand();
                }
            }
        }
    }

    /// <summary>
    /// Writes the save record under "&lt;ShipID&gt;_Stats", where the garage reads it.
    /// </summary>
    public void Save()
    {
        if (ShipSaveStats == null || string.IsNullOrEmpty(ShipID))
        {
            return;
        }
        SecurePlayerPrefs.SetString(ShipID + "_Stats", ShipSaveStats.XmlSerializeToString());
        SecurePlayerPrefs.Save();
    }

    protected virtual void OnRamCollisionEvent(Collision col, Vector3 point)
    {
        lastRamTime = Time.time;
    }

    /// <summary>
    /// The gun model for a slot: the first-variant gun of that slot's name, or the hull cannon
    /// below deck.
    /// </summary>
    protected virtual GameObject GetGunForSlot(SlotType slot, bool belowDeck)
    {
        string gunName;
        if (belowDeck)
        {
            gunName = "HullCannon";
        }
        else
        {
            switch (slot)
            {
                case SlotType.US_A2: gunName = "US_A1_V2"; break;
                case SlotType.US_B: gunName = "US_B1"; break;
                case SlotType.US_C: gunName = "US_C1"; break;
                case SlotType.Jap_A2: gunName = "Jap_A1_V2"; break;
                case SlotType.Jap_B2: gunName = "Jap_B1_V2"; break;
                case SlotType.Jap_C: gunName = "Jap_C1"; break;
                default: gunName = slot.ToString(); break;
            }
        }
        var gun = Singleton<Database>.Instance.GetGun(gunName);
        return gun != null ? gun.Prefab : null;
    }

    protected virtual Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<Fireable>();
    }

    protected virtual ProjectileType GetProjectileForSlot(SlotType slot)
    {
        return ProjectileType.Cannonball;
    }

    /// <summary>
    /// Damage, reload time and range of a slot with that many guns. By default one unit of damage
    /// is shared by the guns, and every gun adds half a second to the reload.
    /// </summary>
    protected virtual void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        damage = 1f / Mathf.Max(gunCount, 1);
        fireRate = 2.5f + gunCount * 0.5f;
        range = 400f;
    }

    /// <summary>
    /// How much a wrecked hull slows the ship, 0..1. By default damage does not slow it.
    /// </summary>
    protected virtual float GetMaxHealthImpactValue()
    {
        return 0f;
    }

    /// <summary>
    /// Reads the hull's data and info, loads the save record of a player hull, sets the size,
    /// arms every gun slot and listens for rams.
    /// </summary>
    protected virtual void InitializeShip(ShipObject obj)
    {
        if (obj == null)
        {
            Debug.LogError("CharacterShip: ship " + ShipID + " has no ShipObject");
            return;
        }

        if (Data == null)
        {
            Data = obj.ShipData;
        }

        ShipInfo = obj.GetComponent<ShipInfo>();
        if (ShipInfo == null)
        {
            ShipInfo = obj.GetComponentInChildren<ShipInfo>();
        }

        PlayerShipData playerShipData = Data as PlayerShipData;
        LoadSaveStats(playerShipData);

        // A player hull with a save record starts with its upgraded hull and crew.
        if (playerShipData != null && ShipSaveStats != null)
        {
            InitHealth(CalcUpgrade(UpgradeSlotType.Hull), CalcUpgrade(UpgradeSlotType.Crew));
        }

        if (ShipInfo != null)
        {
            SetShipSize(ShipInfo.ShipSize);
        }

        SetShipLayer(obj.gameObject);
        ArmShip(obj.transform);
        ListenForRams(obj.gameObject);
    }

    protected virtual void SetShipLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, gameObject.layer, LayerMask.NameToLayer("Guns"));
    }

    /// <summary>
    /// The fire sound of a slot: by default the clip of the ship's own AudioSource.
    /// </summary>
    protected virtual AudioClip SetSoundForSlot(SlotType slot)
    {
        AudioSource source = GetComponent<AudioSource>();
        return source != null ? source.clip : null;
    }

    /// <summary>
    /// A player hull without a save record takes the account's record of the current ship, or
    /// the stored record of that hull.
    /// </summary>
    private void LoadSaveStats(PlayerShipData playerShipData)
    {
        if (!IsPlayerController || playerShipData == null || ShipSaveStats != null)
        {
            return;
        }

        if (Singleton<Account>.Instance.CurrentShipId.Property == ShipID)
        {
            ShipSaveStats = Singleton<Account>.Instance.CurrentShipSaveData;
        }
        else
        {
            ShipSaveStats = playerShipData.GetShipStats();
        }
    }

    private void ArmShip(Transform hull)
    {
        List<Fireable> armed = new List<Fireable>();
        if (Data == null || Data.GunSlots == null)
        {
            fireables = armed.ToArray();
            return;
        }

        Transform[] children = hull.GetComponentsInChildren<Transform>();
        for (int s = 0; s < Data.GunSlots.Count; s++)
        {
            SlotType slot = Data.GunSlots[s].SlotType;
            string slotName = slot.ToString();

            Fireable fireable = AddFireableComponent();
            fireable.SlotType = slot;
            fireable.ProjectileType = GetProjectileForSlot(slot);
            fireable.Controller = this;
            fireable.Guns.Clear();

            for (int c = 0; c < children.Length; c++)
            {
                Transform mount = children[c];
                if (mount == hull || !mount.name.StartsWith(slotName, StringComparison.Ordinal))
                {
                    continue;
                }
                // "US_A1" must not take the mounts of "US_A1_V2"-style longer slot names.
                if (mount.name.Length > slotName.Length && mount.name[slotName.Length] == '_')
                {
                    continue;
                }

                bool belowDeck = mount.name.Contains("Hull");
                fireable.Controllable = fireable.Controllable || !belowDeck;
                GameObject gunPrefab = GetGunForSlot(slot, belowDeck);
                if (gunPrefab == null)
                {
                    continue;
                }

                GameObject gunObject = Instantiate(gunPrefab, mount);
                gunObject.transform.localPosition = Vector3.zero;
                gunObject.transform.localRotation = Quaternion.identity;
                Gun gun = gunObject.GetComponent<Gun>();
                if (gun == null)
                {
                    gun = gunObject.GetComponentInChildren<Gun>();
                }
                if (gun != null)
                {
                    fireable.Guns.Add(gun);
                }
            }

            float damage, fireRate, range;
            GetGunValues(Mathf.Max(fireable.Guns.Count, 1), out damage, out fireRate, out range);
            fireable.SetGunValues(damage, fireRate, range);
            fireable.FireClip = SetSoundForSlot(slot);
            fireable.OnMyGunUpdated();
            armed.Add(fireable);
        }

        fireables = armed.ToArray();
    }

    private void ListenForRams(GameObject hull)
    {
        if (collisionListener == null)
        {
            collisionListener = GetComponent<CollisionListener>();
            if (collisionListener == null)
            {
                collisionListener = gameObject.AddComponent<CollisionListener>();
            }
            collisionListener.OnCollisionEnterEvent += OnRamCollisionEvent;
        }
        collisionListener.SetListenedColliders(hull.GetComponentsInChildren<Collider>());
    }

    private void HookHealth()
    {
        Health h = Health;
        if (h == null || h == hookedHealth)
        {
            return;
        }
        if (hookedHealth != null)
        {
            hookedHealth.OnHit -= OnShipHit;
        }
        hookedHealth = h;
        hookedHealth.OnHit += OnShipHit;
    }

    private void OnShipHit()
    {
        // A hit wakes a paused ship.
        if (paused)
        {
            Pause = false;
        }
    }
}
