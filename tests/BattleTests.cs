using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Serialize;
using WelbeVel.UI;
using Xunit;

public class BattleTests : GameTest
{
    public override void Dispose()
    {
        PlayerData.CurrentEnemy = null;
        base.Dispose();
    }

    // ---- scene-building helpers ----

    private GameObject assets;
    private bool shipArtBuilt;

    /// <summary>
    /// A prefab: an object kept under an inactive holder, so it never wakes; its clones do.
    /// </summary>
    private GameObject Prefab(string name)
    {
        if (assets == null)
        {
            assets = new GameObject("Assets");
            assets.SetActive(false);
        }
        GameObject go = new GameObject(name);
        go.transform.SetParent(assets.transform, false);
        return go;
    }

    private static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The ship and gun art the Database's entries point at: the "Erie" hull with two US_A1 mounts,
    /// a US_D mount and a flag, and a gun model per gun name.
    /// </summary>
    private void BuildShipArt()
    {
        Database db = Database.Instance;
        if (shipArtBuilt)
        {
            return;
        }
        shipArtBuilt = true;
        foreach (string gun in new[] { "US_A1", "US_A2", "US_D" })
        {
            GameObject g = Prefab(gun);
            g.AddComponent<Gun>();
            Child("Muzzle", g.transform);
            db.GetGun(gun).Prefab = g;
        }

        GameObject hull = Prefab("Erie");
        ShipObject so = hull.AddComponent<ShipObject>();
        so.ShipData = db.GetShip("Erie").Data;
        hull.AddComponent<ShipInfo>();
        Child("US_A1", hull.transform);
        Child("US_A1 (1)", hull.transform);
        Child("US_D", hull.transform);
        Child("Flag", hull.transform).AddComponent<Cloth>();
        hull.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 30f);
        db.GetShip("Erie").Prefab = hull;
    }

    /// <summary>
    /// The battle scene's player spawn point with the player prefab, and the ship it spawns.
    /// </summary>
    private Player SpawnPlayer(Vector3 at)
    {
        BuildShipArt();
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        GameObject prefab = Prefab("Player");
        prefab.tag = "Player";
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<PlayerHealth>();
        Player p = prefab.AddComponent<Player>();
        p.MainFire = new[] { AudioClip.Create("Fire1", 100, 1, 100, false), AudioClip.Create("Fire2", 100, 1, 100, false) };
        p.ShipObject = Child("Bank", prefab.transform).transform;
        p.BankCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        p.Acceleration = 20f;
        p.RotationSpeed = 30f;

        GameObject spawn = Inactive("PlayerSpawner");
        spawn.transform.position = at;
        spawn.AddComponent<PlayerSpawner>().PlayerPrefab = prefab;
        spawn.SetActive(true);
        EngineHost.Frames(2);
        return UnityEngine.Object.FindObjectOfType<Player>();
    }

    private static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    private static GameObject Inactive(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    private static UIButton Button(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<UIButton>();
    }

    private static Text Label(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<Text>();
    }

    /// <summary>
    /// An enemy ship as a mission scene holds it: the AI ship with its health, sailing the "Erie" hull.
    /// </summary>
    private Enemy SpawnEnemy(Vector3 at, float health = 100f)
    {
        GameObject go = Inactive("EnemyShip");
        go.tag = "Enemy";
        go.transform.position = at;
        go.AddComponent<Rigidbody>();
        go.AddComponent<EnemyHealth>().StartHealth = health;
        go.AddComponent<ShipDeath>().SinkSpeed = 20f;
        Enemy e = go.AddComponent<Enemy>();
        e.ShipType = ShipType.Erie;
        go.SetActive(true);
        EngineHost.Frame();
        return e;
    }

    // ---- J7.1 ----

    private class MissionScreen
    {
        public CanPlayMission Select;
        public MissionDescriptions Descriptions;
        public UIToggleGroup Difficulty;
        public GameObject HardLocked, VeteranLocked, HardCompleted;
    }

    private static MissionScreen BuildMissionScreen(int missions)
    {
        // The level manager lives on from the start scene and has loaded the profile before the menu opens.
        new GameObject("LevelManager").AddComponent<LevelManager>();
        EngineHost.Frame();

        MissionScreen s = new MissionScreen();
        GameObject root = Inactive("MissionSelect");
        GameObject episode = new GameObject("Episode1", typeof(RectTransform));
        episode.transform.SetParent(root.transform, false);
        UISwitchMenu switchMenu = root.AddComponent<UISwitchMenu>();
        switchMenu.Menus = new[] { (RectTransform)episode.transform };

        GameObject toggles = new GameObject("Difficulty");
        toggles.transform.SetParent(root.transform, false);
        s.Difficulty = toggles.AddComponent<UIToggleGroup>();
        s.Difficulty.UIButtons = new[] { Button("Normal", toggles.transform), Button("Hard", toggles.transform), Button("Veteran", toggles.transform) };

        s.Select = root.AddComponent<CanPlayMission>();
        for (int i = 0; i < missions; i++)
        {
            s.Select.buttons.Add(Button("Mission" + (i + 1), episode.transform));
        }
        s.Select.DifficultyToggleGroup = s.Difficulty;
        s.Select.HardButton = s.Difficulty.UIButtons[1];
        s.Select.VeteranButton = s.Difficulty.UIButtons[2];
        s.HardLocked = new GameObject("HardLocked");
        s.VeteranLocked = new GameObject("VeteranLocked");
        s.HardCompleted = new GameObject("HardCompleted");
        s.Select.HardLocked = s.HardLocked;
        s.Select.VeteranLocked = s.VeteranLocked;
        s.Select.HardCompleted = s.HardCompleted;
        s.Select.EpisodeNumber = Label("EpisodeNumber", root.transform);

        // The description panel is enabled before the mission list picks the player's furthest mission.
        GameObject panel = Inactive("Description");
        s.Descriptions = panel.AddComponent<MissionDescriptions>();
        MissionDescriptions.Components c = new MissionDescriptions.Components();
        c.episodeTitle = Label("Episode", panel.transform);
        c.missionNumber = Label("Number", panel.transform);
        c.missionTitle = Label("Title", panel.transform);
        c.missionDescription = Label("Text", panel.transform);
        c.missionOverview = Label("Overview", panel.transform);
        c.gold = Label("Gold", panel.transform);
        c.money = Label("Money", panel.transform);
        s.Descriptions.DescriptionComponents = c;

        panel.SetActive(true);
        root.SetActive(true);
        EngineHost.Frame();
        return s;
    }

    [Fact]
    public void J7_1_ChooseACampaignMissionAndDifficulty()
    {
        // Mission 2 is unlocked and Hard is open on it; Veteran is not.
        SecurePlayerPrefs.SetInt("completedLevel", 2);
        PlayerPrefs.SetString("DifficultyUnlocked", new List<int> { 0, 1, 1 }.XmlSerializeToString());
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        MissionScreen s = BuildMissionScreen(3);

        Assert.True(s.Select.buttons[1].Interactable);
        Assert.False(s.Select.buttons[2].Interactable);
        Assert.Equal("The Convoy", s.Descriptions.DescriptionComponents.missionTitle.text);
        Assert.Equal("400", s.Descriptions.DescriptionComponents.money.text);
        Assert.True(s.Select.HardButton.Interactable);
        Assert.False(s.Select.VeteranButton.Interactable);
        Assert.True(s.VeteranLocked.activeSelf);

        // The player taps Hard, then Play.
        s.Difficulty.UIButtons[1].OnPointerClick(null);
        Assert.Equal(1, LoadInScenes.Instance.Difficulty);
        Assert.Equal("600", s.Descriptions.DescriptionComponents.money.text);
        Assert.Equal("8", s.Descriptions.DescriptionComponents.gold.text);

        s.Select.StartMission();
        EngineHost.Frames(5);
        Assert.True(SceneManager.GetSceneByName("MissionDestroy").isLoaded);
        Assert.True(SceneManager.GetSceneByName("Essentials").isLoaded);
    }

    [Fact]
    public void J7_1_ReplayPaysHalfAndLockedDifficultyFallsBack()
    {
        SecurePlayerPrefs.SetInt("completedLevel", 1);
        PlayerPrefs.SetInt("Completed1Difficulty0", 1);
        LoadInScenes.Instance.Difficulty = 1;
        MissionScreen s = BuildMissionScreen(2);

        // Hard is not unlocked on mission 1: the choice steps down to Normal, and the replay pays half, no gold.
        Assert.Equal(0, LoadInScenes.Instance.Difficulty);
        Assert.False(s.Select.HardButton.Interactable);
        Assert.True(s.HardLocked.activeSelf);
        Assert.Equal("First Blood", s.Descriptions.DescriptionComponents.missionTitle.text);
        Assert.Equal("150", s.Descriptions.DescriptionComponents.money.text);
        Assert.Equal("0", s.Descriptions.DescriptionComponents.gold.text);
        Assert.False(s.Select.buttons[1].Interactable);
    }

    // ---- J7.2 ----

    [Fact]
    public void J7_2_SpawnAndSetUpThePlayerShip()
    {
        Account.Instance.CurrentGunUpgradeId.Property = "IronCannons";
        Transform registered = null;
        EventManager.GenericDelegate<Transform> onPlayer = t => registered = t;
        EventManager.OnRegisterPlayer += onPlayer;
        try
        {
            Player player = SpawnPlayer(new Vector3(10f, 0f, 20f));

            Assert.NotNull(player);
            Assert.Equal(player.transform, registered);
            Assert.Null(player.transform.parent);
            Assert.Equal(new Vector3(10f, 0f, 20f), player.transform.position);
            Assert.Equal("Erie", player.ShipID);

            // One gun slot per hull slot; the deck guns are the upgrade's variant.
            PlayerFireable[] slots = player.GetComponents<PlayerFireable>();
            Assert.Equal(2, slots.Length);
            PlayerFireable deck = slots.First(f => f.SlotType == SlotType.US_A1);
            Assert.Equal(2, deck.Guns.Count);
            Assert.All(deck.Guns, g => Assert.StartsWith("US_A2", g.name));
            Assert.Single(slots.First(f => f.SlotType == SlotType.US_D).Guns);

            // Hull and crew come from the upgrades of the saved ship.
            PlayerHealth health = player.GetComponent<PlayerHealth>();
            float hull = RewardManager.CalcUpgrade(UpgradeSlotType.Hull, (PlayerShipData)player.Data, player.ShipSaveStats);
            Assert.True(hull > 0f);
            Assert.Equal(hull, health.StartHealth);
            Assert.Equal(hull * PlayerData.GetHealthModifier(), health.CurrentHealth);
            Assert.True(player.Speed > 35f);
        }
        finally
        {
            EventManager.OnRegisterPlayer -= onPlayer;
        }
    }

    // ---- J7.3 ----

    private InputManager BuildControls(out GameObject touchScreen)
    {
        GameObject hud = Inactive("Controls");
        InputManager input = hud.AddComponent<InputManager>();
        touchScreen = Child("TouchControls", hud.transform);
        input.TouchControlsScreen = touchScreen;
        input.ThrottleControls = new[] { Child("Paddels", hud.transform), Child("Joystick", hud.transform) };
        input.LootButton = Button("Loot", hud.transform);
        input.LootScale = input.LootButton.transform;
        input.Cooldown = Child("Cooldown", hud.transform).AddComponent<Image>();
        hud.SetActive(true);
        return input;
    }

    [Fact]
    public void J7_3_SailSteerAndChooseControls()
    {
        Account account = Account.Instance;
        Player player = SpawnPlayer(Vector3.zero);
        GameObject touchScreen;
        InputManager input = BuildControls(out touchScreen);
        EngineHost.Frame();

        // Both sails up and the right paddle held: the ship gathers speed and turns.
        input.Sail1Toggle(true);
        input.Sail2Toggle(true);
        input.ToggleRight(true);
        EngineHost.RunFor(2f);
        Assert.True(player.CurrentSpeed > 0f);
        Assert.True(player.transform.position.magnitude > 1f);
        Assert.True(Quaternion.Angle(Quaternion.identity, player.transform.rotation) > 1f);

        // Sails down and brake: the ship slows.
        input.ToggleRight(false);
        input.Sail1Toggle(false);
        input.Sail2Toggle(false);
        float speed = player.CurrentSpeed;
        input.ToggleBrake(true);
        EngineHost.RunFor(0.5f);
        Assert.True(player.CurrentSpeed < speed);

        // The player picks tilt steering in the options: the touch screen goes, and the choice outlives a restart.
        GameObject panel = Inactive("ControlsMenu");
        ControlsUI controls = panel.AddComponent<ControlsUI>();
        controls.TiltButton = Button("Tilt", panel.transform);
        controls.TouchButton = Button("Touch", panel.transform);
        panel.SetActive(true);
        controls.TiltButton.OnPointerClick(null);
        Assert.Equal(ControlType.Tilt, account.RotateControls);
        Assert.False(touchScreen.activeSelf);

        EngineHost.Restart();
        Assert.Equal(ControlType.Tilt, Account.Instance.RotateControls);
    }

    // ---- J7.4 ----

    [Fact]
    public void J7_4_LockTheTargetInTheCrosshair()
    {
        GameObject gm = new GameObject("GameManager");
        GameManager manager = gm.AddComponent<GameManager>();
        Player player = SpawnPlayer(Vector3.zero);
        Camera.main.transform.position = new Vector3(0f, 5f, -20f);
        Enemy enemy = SpawnEnemy(new Vector3(0f, 0f, 150f));

        GameObject hud = Inactive("HUD", null);
        Targetting targetting = hud.AddComponent<Targetting>();
        targetting.TargetLayer = LayerMask.GetMask("Enemy");
        targetting.Center = new GameObject("Center", typeof(RectTransform)).GetComponent<RectTransform>();
        targetting.Center.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        GameObject aim = new GameObject("Aim", typeof(RectTransform));
        aim.AddComponent<Image>();
        targetting.AimCrosshair = aim.GetComponent<RectTransform>();
        targetting.TargetHealth = new GameObject("TargetHealth", typeof(RectTransform)).GetComponent<RectTransform>();
        targetting.HealthBar = Child("Bar", targetting.TargetHealth).AddComponent<Image>();
        targetting.Name = Child("Name", targetting.TargetHealth).AddComponent<Text>();
        hud.SetActive(true);
        EngineHost.Frames(3);

        // The enemy under the crosshair is locked: its name and health bar show, the guns and the battle aim at it.
        Assert.True(targetting.TargetHealth.gameObject.activeSelf);
        Assert.Equal("Erie", targetting.Name.text);
        Assert.Equal(enemy.transform, manager.Target);
        Assert.Equal(1f, targetting.HealthBar.fillAmount);

        enemy.Health.Damage(25f);
        EngineHost.Frame();
        Assert.Equal(0.75f, targetting.HealthBar.fillAmount, 3);

        // The camera turns away: the lock drops.
        Camera.main.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        enemy.transform.position = new Vector3(0f, 0f, 900f);
        EngineHost.Frames(3);
        Assert.False(targetting.TargetHealth.gameObject.activeSelf);
        Assert.Null(manager.Target);
    }

    // ---- J7.5 ----

    private void BuildShells()
    {
        foreach (ProjectileType type in new[] { ProjectileType.Cannonball, ProjectileType.Fireball, ProjectileType.Chain })
        {
            GameObject shell = Prefab(type + "Shell");
            shell.AddComponent<Projectile>().Type = type;
            Database.Instance.GetProjectile(type).Shell = shell;
        }
    }

    private static AmmoTypes.Ammo AmmoSlot(ProjectileType type, Transform parent)
    {
        AmmoTypes.Ammo slot = new AmmoTypes.Ammo();
        slot.Type = type;
        slot.Button = Button(type.ToString(), parent);
        slot.Button.gameObject.AddComponent<Image>();
        slot.AmountObject = Child("Amount", slot.Button.transform);
        slot.Label = slot.AmountObject.AddComponent<Text>();
        slot.Icon = Child("Icon", slot.Button.transform).AddComponent<Image>();
        return slot;
    }

    private AmmoTypes BuildAmmoBar()
    {
        GameObject bar = Inactive("AmmoBar");
        AmmoTypes ammo = bar.AddComponent<AmmoTypes>();
        ammo.EmptyColor = new Color(0.5f, 0f, 0f, 1f);
        ammo.NormalColor = new Color(0.9f, 0.9f, 0.8f, 1f);
        ammo.MainFireButton = AmmoSlot(ProjectileType.Cannonball, bar.transform);
        foreach (ProjectileType t in new[] { ProjectileType.Cannonball, ProjectileType.Fireball, ProjectileType.Chain, ProjectileType.Scatter, ProjectileType.MortarBall })
        {
            ammo.AmmoSlots.Add(AmmoSlot(t, bar.transform));
        }
        bar.SetActive(true);
        EngineHost.Frame();
        return ammo;
    }

    private static int ShellsFlying(ProjectileType type)
    {
        return UnityEngine.Object.FindObjectsOfType<Projectile>().Count(p => p.Type == type);
    }

    private static int FireSoundsPlaying()
    {
        return WelbeVel.Audio.AudioManager.Instance.GetComponentsInChildren<AudioSource>().Sum(a => a.oneShotsPlaying);
    }

    [Fact]
    public void J7_5_FireTheGunsAndPickAmmo()
    {
        Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball] = 2;
        BuildShells();
        Player player = SpawnPlayer(Vector3.zero);
        AmmoTypes ammo = BuildAmmoBar();
        AmmoTypes.Ammo fireball = ammo.AmmoSlots[1];
        Assert.Equal("2", fireball.Label.text);

        // The fire button: one shell per barrel of the three guns (the scatter gun has no scatter shot and
        // falls back to cannonballs), and the volley is heard.
        ammo.MainFireButton.Button.OnPointerClick(null);
        Assert.Equal(3, ShellsFlying(ProjectileType.Cannonball));
        Assert.True(FireSoundsPlaying() > 0);

        // The player picks fire shot and fires twice: each volley takes one, then the bar falls back to cannonballs.
        fireball.Button.OnPointerClick(null);
        Assert.Equal(ProjectileType.Fireball, ammo.MainFireButton.Type);
        EngineHost.RunFor(1f);
        ammo.MainFireButton.Button.OnPointerClick(null);
        Assert.True(ShellsFlying(ProjectileType.Fireball) >= 2);
        Assert.Equal(1, Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball]);
        Assert.Equal("1", fireball.Label.text);
        EngineHost.RunFor(1f);
        ammo.MainFireButton.Button.OnPointerClick(null);
        Assert.Equal(0, Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball]);
        Assert.Equal(ProjectileType.Cannonball, ammo.MainFireButton.Type);
        Assert.Equal(ammo.EmptyColor, fireball.Label.color);

        // An empty slot can't be picked.
        fireball.Button.OnPointerClick(null);
        Assert.Equal(ProjectileType.Cannonball, ammo.MainFireButton.Type);
    }

    // ---- J7.6 ----

    [Fact]
    public void J7_6_CallAnAirstrikeAndLaunchATorpedo()
    {
        Account.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = 2;
        Account.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = 1;
        GameObject torpedo = Prefab("Torpedo");
        torpedo.AddComponent<Projectile>().Type = ProjectileType.Torpedo;
        Database.Instance.Projectiles.Add(new ProjectileData { Type = ProjectileType.Torpedo, Shell = torpedo });

        // The aircraft: its tree holds the target, its bay drops the bombs.
        GameObject bomb = Prefab("Bomb");
        bomb.AddComponent<MoveInDirection>();
        GameObject aircraft = Prefab("Aircraft");
        BehaviorDesigner.Runtime.ExternalBehaviorTree flight = ScriptableObject.CreateInstance<BehaviorDesigner.Runtime.ExternalBehaviorTree>();
        flight.SetVariable("Target", new BehaviorDesigner.Runtime.SharedTransform());
        aircraft.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>().ExternalBehavior = flight;
        aircraft.AddComponent<BombDrop>().Bomb = bomb;

        GameObject spawner = Inactive("AirstrikeSpawner");
        spawner.AddComponent<AirstrikeSpawner>().AircraftPrefab = aircraft;
        spawner.SetActive(true);
        Player player = SpawnPlayer(Vector3.zero);
        player.gameObject.AddComponent<SpecialFireable>().Type = SpecialType.Torpedo;
        Enemy enemy = SpawnEnemy(new Vector3(0f, 0f, 30f));

        GameObject hud = Inactive("Specials");
        SpecialPowers powers = hud.AddComponent<SpecialPowers>();
        foreach (SpecialType t in new[] { SpecialType.Airstrike, SpecialType.Torpedo })
        {
            SpecialPowers.Power p = new SpecialPowers.Power();
            p.Type = t;
            p.Button = Button(t.ToString(), hud.transform);
            p.Label = Child("Label", p.Button.transform).AddComponent<Text>();
            p.Infinite = Child("Infinite", p.Button.transform);
            powers.Specials.Add(p);
        }
        hud.SetActive(true);
        EngineHost.RunFor(3.5f);
        Assert.Equal("2", powers.Specials[0].Label.text);

        // Airstrike: a charge goes and an aircraft flies at the nearest enemy.
        powers.Specials[0].Button.OnPointerClick(null);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike]);
        Assert.Equal("1", powers.Specials[0].Label.text);
        BehaviorDesigner.Runtime.BehaviorTree flying = UnityEngine.Object.FindObjectsOfType<BehaviorDesigner.Runtime.BehaviorTree>().Single();
        Assert.Equal(enemy.transform, ((BehaviorDesigner.Runtime.SharedTransform)flying.GetVariable("Target")).Value);

        // Within the 3 s cooldown a second strike is refused and its charge refunded.
        powers.Specials[0].Button.OnPointerClick(null);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike]);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<BehaviorDesigner.Runtime.BehaviorTree>());

        // Over the target the aircraft drops its load of bombs.
        flying.GetComponent<BombDrop>().Use(enemy.transform);
        EngineHost.RunFor(4f);
        Assert.Equal(flying.GetComponent<BombDrop>().Amount, UnityEngine.Object.FindObjectsOfType<MoveInDirection>().Length);

        // Torpedo: launched from the ship at the locked target.
        EventManager.TargetChanged(enemy.transform);
        powers.Specials[1].Button.OnPointerClick(null);
        Assert.Equal(0, Account.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo]);
        Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<Projectile>().Count(p => p.Type == ProjectileType.Torpedo));
    }

    // ---- J7.7 ----

    private static float GunYaw(Enemy enemy)
    {
        return enemy.GetComponents<EnemyFireable>().First(f => f.SlotType == SlotType.US_A1).Guns[0].transform.eulerAngles.y;
    }

    private static void PlayerEntersRange(Enemy enemy, Player player)
    {
        // The engine's trigger message: the player's hull enters the gun slot's detection sphere.
        EnemyDetection detection = enemy.GetComponentsInChildren<EnemyDetection>().First(d => d.name == "PlayerDetectionUS_A1");
        detection.OnTriggerEnter(player.GetComponentInChildren<BoxCollider>());
    }

    [Fact]
    public void J7_7_EnemiesShootBack()
    {
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        BuildShells();
        Player player = SpawnPlayer(Vector3.zero);
        Enemy enemy = SpawnEnemy(new Vector3(100f, 0f, 100f));
        PlayerHealth health = player.GetComponent<PlayerHealth>();
        float full = health.CurrentHealth;

        PlayerEntersRange(enemy, player);
        EngineHost.RunFor(5f);
        Assert.Equal(0, UnityEngine.Object.FindObjectsOfType<Projectile>().Length);

        // After the first 5.5 s the guns turn on the player and fire shells on the enemy-fire layer, which hit.
        EngineHost.RunFor(5f);
        Assert.InRange(GunYaw(enemy), 224f, 226f);
        Assert.True(health.CurrentHealth < full);
    }

    [Fact]
    public void J7_7_VeteranGunnersLeadAMovingShip()
    {
        LoadInScenes.Instance.Difficulty = (int)DifficultyType.Veteran;
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        BuildShells();
        BuildShipArt();
        Enemy enemy = SpawnEnemy(new Vector3(100f, 0f, 100f));
        Player player = SpawnPlayer(Vector3.zero);
        InputManager input;
        GameObject touch;
        input = BuildControls(out touch);
        input.Sail1Toggle(true);
        input.Sail2Toggle(true);
        EngineHost.RunFor(2f);

        PlayerEntersRange(enemy, player);
        EngineHost.RunFor(6f);
        // The ship sails north (+z): the guns aim ahead of it, not at it.
        float bearing = Quaternion.LookRotation(player.transform.position - enemy.transform.position).eulerAngles.y;
        Assert.True(Mathf.DeltaAngle(bearing, GunYaw(enemy)) > 1f);
    }

    // ---- J7.8 ----

    [Fact]
    public void J7_8_ShipsTakeDamageDieAndSink()
    {
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        GameObject gm = Inactive("GameManager");
        gm.AddComponent<GameManager>().EnemyDestroyedEffect = Prefab("Explosion");
        gm.SetActive(true);
        Player player = SpawnPlayer(Vector3.zero);
        Enemy enemy = SpawnEnemy(new Vector3(50f, 0f, 80f));
        List<Transform> killed = new List<Transform>();
        EventManager.GenericDelegate<Transform> onKilled = t => killed.Add(t);
        EventManager.OnEnemyKilled += onKilled;
        try
        {
            enemy.Health.Damage(60f);
            Assert.True(enemy.Health.IsAlive());
            Assert.Empty(killed);

            enemy.Health.Damage(60f);
            Assert.Equal(new[] { enemy.transform }, killed);
            Assert.False(enemy.enabled);
            Assert.All(enemy.GetComponents<Fireable>(), f => Assert.False(f.enabled));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Explosion") && t.position == enemy.transform.position);

            // The hull rolls over and goes down, and the wreck is removed.
            EngineHost.Frames(10, 0.1f);
            Assert.True(enemy.transform.position.y < 0f);
            EngineHost.Frames(600, 0.1f);
            Assert.True(enemy == null);

            // A rock that kills outright: the engine's trigger message when a ship runs into it.
            Enemy other = SpawnEnemy(new Vector3(-50f, 0f, 80f));
            GameObject rock = new GameObject("Rocks");
            rock.AddComponent<InstantKillTrigger>();
            EngineHost.Frame();
            rock.SendMessage("OnTriggerEnter", other.GetComponentInChildren<BoxCollider>());
            Assert.False(other.Health.IsAlive());
            Assert.Equal(2, killed.Count);
        }
        finally
        {
            EventManager.OnEnemyKilled -= onKilled;
        }
    }

    // ---- J7.9 ----

    private Boarding BuildBoardingPanel()
    {
        GameObject go = Inactive("Boarding");
        go.AddComponent<CanvasGroup>();
        Boarding boarding = go.AddComponent<Boarding>();
        boarding.Window = new GameObject("Window", typeof(RectTransform)).GetComponent<RectTransform>();
        boarding.Window.SetParent(go.transform, false);
        boarding.EndScreen = new GameObject("EndScreen", typeof(RectTransform)).GetComponent<RectTransform>();
        boarding.EndScreen.SetParent(go.transform, false);
        boarding.EndScreen.gameObject.SetActive(false);
        boarding.StatWindows = new Boarding.Stats[2];
        for (int i = 0; i < 2; i++)
        {
            boarding.StatWindows[i] = new Boarding.Stats();
            boarding.StatWindows[i].Frame = new GameObject("Frame" + i, typeof(RectTransform)).GetComponent<RectTransform>();
            boarding.StatWindows[i].Frame.SetParent(boarding.Window, false);
            boarding.StatWindows[i].Crew = Child("Crew", boarding.StatWindows[i].Frame).AddComponent<Text>();
        }
        boarding.SendToDockButton = Button("SendToDock", boarding.EndScreen);
        go.SetActive(true);
        return boarding;
    }

    [Fact]
    public void J7_9_BoardAnEnemyShip()
    {
        GameObject gm = Inactive("GameManager");
        GameManager manager = gm.AddComponent<GameManager>();
        gm.SetActive(true);
        Boarding boarding = BuildBoardingPanel();
        Player player = SpawnPlayer(Vector3.zero);
        Enemy enemy = SpawnEnemy(new Vector3(0f, 0f, 30f));
        EngineHost.Frame();
        Assert.False(boarding.Window.gameObject.activeSelf);
        int completed = 0;
        MissionEvents.Event onComplete = () => completed++;
        MissionEvents.OnMissionComplete += onComplete;
        try
        {
            // Grapeshot has thinned the enemy crew; alongside, the boarding window opens with both crews.
            enemy.Health.TakeDamage(45f, ProjectileType.Scatter);
            EventManager.BoardingTriggered(true, enemy.Health);
            Assert.True(boarding.Window.gameObject.activeSelf);
            PlayerHealth crew = player.GetComponent<PlayerHealth>();
            Assert.Equal("Crew <color=green>" + crew.CurrentCrew + "</color>/" + crew.StartCrew, boarding.StatWindows[0].Crew.text);
            Assert.Equal("Crew <color=red>" + enemy.Health.CurrentCrew + "</color>/" + enemy.Health.StartCrew, boarding.StatWindows[1].Crew.text);

            // The crews fight it out; the larger crew wins and the enemy strikes its colours.
            float enemyCrew = enemy.Health.CurrentCrew;
            boarding.InitiateCombat();
            EngineHost.RunFor(10f);
            Assert.True(enemy.Health.CurrentCrew < enemyCrew);
            Assert.True(EventManager.IsBoardingComplete());
            Assert.True(boarding.EndScreen.gameObject.activeSelf);

            // Sending the prize to the dock ends the mission.
            boarding.SendToDock();
            EngineHost.Frame();
            Assert.True(enemy == null);
            Assert.Equal(1, completed);
            Assert.False(boarding.EndScreen.gameObject.activeSelf);
        }
        finally
        {
            MissionEvents.OnMissionComplete -= onComplete;
        }
    }

    // ---- J7.10 ----

    [Fact]
    public void J7_10_LootTheBeatenShip()
    {
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        GameObject pile = Prefab("LootPile");
        pile.AddComponent<SphereCollider>().isTrigger = true;
        pile.AddComponent<TriggerObject>();
        GameObject gm = Inactive("GameManager");
        GameManager manager = gm.AddComponent<GameManager>();
        manager.EnemyDestroyedEffect = Prefab("Explosion");
        manager.LootPilePrefab = pile;
        gm.SetActive(true);

        GameObject lootMenu = Inactive("LootMenu");
        Looting looting = lootMenu.AddComponent<Looting>();
        looting.Window = Child("Window", lootMenu.transform);
        looting.Window.SetActive(false);
        GameObject shipSide = Child("ShipInventory", looting.Window.transform);
        shipSide.AddComponent<ScrollRect>();
        looting.ShipInventory = shipSide.AddComponent<ShipInventory>();
        GameObject enemySide = Child("EnemyInventory", looting.Window.transform);
        enemySide.AddComponent<ScrollRect>();
        looting.EnemyInventory = enemySide.AddComponent<ShipInventory>();
        looting.OpenTreasureMenu = "TreasureChest";
        lootMenu.SetActive(true);

        GameObject menus = Inactive("Menus");
        WelbeVel.UI.MenuManager menuManager = menus.AddComponent<WelbeVel.UI.MenuManager>();
        WelbeVel.UI.MenuInfo chest = new WelbeVel.UI.MenuInfo();
        chest.Name = "TreasureChest";
        chest.MenuRect = new GameObject("TreasureChest", typeof(RectTransform)).GetComponent<RectTransform>();
        chest.MenuRect.SetParent(menus.transform, false);
        menuManager.Menus = new[] { chest };
        menus.SetActive(true);

        GameObject touch;
        InputManager input = BuildControls(out touch);
        Player player = SpawnPlayer(Vector3.zero);
        Enemy enemy = SpawnEnemy(new Vector3(0f, 0f, 60f));
        Vector3 wreck = enemy.transform.position;

        // The last enemy sinks: a loot pile floats where it went down.
        enemy.Health.Damage(1000f);
        TriggerObject floating = UnityEngine.Object.FindObjectsOfType<TriggerObject>().Single();
        Assert.Equal(wreck, floating.transform.position);

        // The player sails into it (the engine's trigger message) and the loot button shows.
        floating.SendMessage("OnTriggerEnter", player.GetComponentInChildren<BoxCollider>());
        Assert.True(input.LootButton.gameObject.activeSelf);

        // Tapping it rolls for a treasure chest (1 in 3 for this ship, sure on the third try): here the chest comes up.
        SecurePlayerPrefs.SetInt("ChestCounter", 2);
        input.LootButton.OnPointerClick(null);
        Assert.Equal("TreasureChest", menuManager.CurrentMenu.Name);
        Assert.Equal(0, SecurePlayerPrefs.GetInt("ChestCounter", 1));
        Assert.False(looting.Window.activeSelf);

        // The mission ends with the cargo still aboard the wreck: it is dropped as a pile to recover on the sea map.
        int piles = Account.Instance.DeathInventoryPileCount;
        MissionEvents.MissionComplete();
        Assert.Equal(piles + 1, Account.Instance.DeathInventoryPileCount);
    }

    // ---- J7.11 ----

    private static void SetField(object target, string name, object value)
    {
        System.Reflection.FieldInfo f = null;
        for (Type t = target.GetType(); f == null && t != null; t = t.BaseType)
        {
            f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
        }
        f.SetValue(target, value);
    }

    private static ObjectiveConditionData Condition(ConditionType type)
    {
        ObjectiveConditionData data = new ObjectiveConditionData();
        data.ConditionType = type;
        return data;
    }

    private static MissionObjective Objective(string text, params ObjectiveConditionData[] conditions)
    {
        MissionObjective o = new MissionObjective();
        o.ObjectiveDescription = text;
        o.ObjectiveConditionData = new List<ObjectiveConditionData>(conditions);
        return o;
    }

    /// <summary>
    /// A mission as its scene holds it: Inspector lists of objectives and of global conditions.
    /// </summary>
    private static Mission BuildMission(List<ObjectiveConditionData> globals, params MissionObjective[] objectives)
    {
        GameObject go = Inactive("Mission");
        Mission mission = go.AddComponent<Mission>();
        SetField(mission, "Objectives", new List<MissionObjective>(objectives));
        SetField(mission, "GlobalConditions", globals);
        go.SetActive(true);
        return mission;
    }

    private static void Reach(Transform destination, Player player)
    {
        destination.SendMessage("OnTriggerEnter", player.GetComponentInChildren<BoxCollider>());
    }

    [Fact]
    public void J7_11_PlayAMissionWithObjectivesInOrder()
    {
        Player player = SpawnPlayer(Vector3.zero);
        Transform bay = new GameObject("Bay").transform;
        Transform cape = new GameObject("Cape").transform;
        bay.gameObject.SetActive(false);
        cape.gameObject.SetActive(false);
        ObjectiveConditionData atBay = Condition(ConditionType.ReachDestination);
        atBay.Destination = bay;
        ObjectiveConditionData atCape = Condition(ConditionType.ReachDestination);
        atCape.Destination = cape;
        ObjectiveConditionData globalBay = Condition(ConditionType.SubscribeToGlobal);
        globalBay.GlobalIndex = 0;
        ObjectiveConditionData globalBayAgain = Condition(ConditionType.SubscribeToGlobal);
        globalBayAgain.GlobalIndex = 0;

        int objectivesDone = 0, missionsDone = 0;
        MissionEvents.Event onObjective = () => objectivesDone++;
        EventManager.Event onMission = () => missionsDone++;
        MissionEvents.OnObjectiveComplete += onObjective;
        EventManager.OnPreMissionComplete += onMission;
        try
        {
            // Sail to the cape, then to the bay (a condition the whole mission shares), then "hold the bay",
            // which is met already and completes at once.
            Mission mission = BuildMission(new List<ObjectiveConditionData> { atBay },
                Objective("Reach the cape", atCape), Objective("Reach the bay", globalBay), Objective("Hold the bay", globalBayAgain));
            EngineHost.Frame();
            Assert.True(mission.IsActive);
            Assert.True(cape.gameObject.activeSelf);
            Assert.False(bay.gameObject.activeSelf);

            Reach(bay, player);
            Assert.Equal(0, mission.CurrentObjectiveIndex);

            Reach(cape, player);
            EngineHost.Frame();
            Assert.Equal(1, mission.CurrentObjectiveIndex);
            Assert.True(bay.gameObject.activeSelf);

            Reach(bay, player);
            EngineHost.Frame();
            Assert.Equal(2, objectivesDone);
            Assert.Equal(1, missionsDone);
            Assert.False(mission.IsActive);
        }
        finally
        {
            MissionEvents.OnObjectiveComplete -= onObjective;
            EventManager.OnPreMissionComplete -= onMission;
        }
    }

    [Fact]
    public void J7_11_TimeRunsOutAndTheMissionFails()
    {
        ObjectiveConditionData clock = Condition(ConditionType.TimeLimit);
        clock.TimeLimit = 3f;
        int failed = 0;
        MissionEvents.Event onFail = () => failed++;
        MissionEvents.OnMissionFail += onFail;
        try
        {
            Mission mission = BuildMission(new List<ObjectiveConditionData>(), Objective("Escape", clock));
            EngineHost.RunFor(2f);
            Assert.Equal(0, failed);
            EngineHost.RunFor(2f);
            Assert.Equal(1, failed);
            Assert.False(mission.IsActive);
        }
        finally
        {
            MissionEvents.OnMissionFail -= onFail;
        }
    }

    // ---- J7.12 ----

    [Fact]
    public void J7_12_FightARandomEncounter()
    {
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        BuildShipArt();
        GameObject wanderer = Prefab("Wanderer");
        wanderer.AddComponent<Rigidbody>();
        wanderer.AddComponent<EnemyHealth>();
        wanderer.AddComponent<ShipDeath>();
        wanderer.AddComponent<Enemy>();
        Database.Instance.GetEnemy("Wanderer").Prefab = wanderer;

        // Two linked sea nodes.
        GameObject net = Inactive("Nodes");
        NodeNetwork network = net.AddComponent<NodeNetwork>();
        Transform a = Child("A", net.transform).transform;
        Transform b = Child("B", net.transform).transform;
        a.position = new Vector3(0f, 0f, 0f);
        b.position = new Vector3(300f, 0f, 0f);
        NodeNetwork.Node na = new NodeNetwork.Node();
        na.myTransform = a;
        na.NodeConnections = new[] { b };
        NodeNetwork.Node nb = new NodeNetwork.Node();
        nb.myTransform = b;
        nb.NodeConnections = new[] { a };
        network.Nodes = new[] { na, nb };
        net.SetActive(true);

        int done = 0;
        EventManager.Event onDone = () => done++;
        EventManager.OnPreMissionComplete += onDone;
        try
        {
            GameObject go = Inactive("Mission");
            DynamicMission mission = go.AddComponent<DynamicMission>();
            mission.PlayerSpawner = Child("PlayerSpawner", go.transform).transform;
            mission.DynamicDestructibles = Child("Targets", go.transform).AddComponent<MissionDestructibles>();
            SetField(mission, "Objectives", new List<MissionObjective> { Objective("Sink them", Condition(ConditionType.DestroyTargets)) });
            SetField(mission, "GlobalConditions", new List<ObjectiveConditionData>());
            go.SetActive(true);
            EngineHost.Frames(3);

            // The encounter's ship and its escorts sail in at the node linked to the player's spawn.
            Enemy[] enemies = UnityEngine.Object.FindObjectsOfType<Enemy>();
            MissionMap.EnemyShipData data = PlayerData.CurrentEnemy;
            Assert.Equal(1 + (data.Adds == null ? 0 : data.Adds.Length), enemies.Length);
            Enemy leader = enemies.First(e => e.Name == data.Name);
            Assert.Equal(data.ShipType, leader.ShipType);
            Assert.Equal(data.Faction, leader.Faction);
            Assert.True(Vector3.Distance(mission.PlayerSpawner.position, leader.transform.position) == 300f);

            // Sinking every one of them completes the mission.
            foreach (Enemy e in enemies)
            {
                Assert.Equal(0, done);
                e.Health.Damage(1e6f);
                EngineHost.Frame();
            }
            Assert.Equal(1, done);
        }
        finally
        {
            EventManager.OnPreMissionComplete -= onDone;
        }
    }
}
