/*
 * Drives the battle-side game code through its main flows in a live scene: choosing a mission,
 * spawning and steering the player ship, aiming, firing, specials, enemy fire, sinking, boarding,
 * looting, objectives, encounters, rewards, endless waves and hazards. Helpers build each scene
 * object inactive, set its fields, then activate it, so components wake with their data already in
 * place. EngineHost then advances frames or game time before the asserts read the outcome. Static
 * events are subscribed around the steps they watch, mostly removed again in a finally block.
 * Random is seeded in the constructor, and Dispose resets the PlayerData statics that tests
 * change.
 */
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
using static Scene;

/// <summary>
/// xUnit creates a new instance of this class for each fact, so shipArtBuilt and the random seed
/// start fresh for every test, while static state such as PlayerData, Account and the event hubs
/// carries over unless it is reset.
/// </summary>
public class BattleTests : GameTest
{
    /// <summary>
    /// Runs before each test; tests that need their own sequence of rolls (J7_7 with 7, J7_9 with
    /// 9) reseed at their start, after this call.
    /// </summary>
    public BattleTests()
    {
        // Fixed dice, so the random enemy, cargo and sinking rolls are the same on every run.
        UnityEngine.Random.InitState(1);
    }

    public override void Dispose()
    {
        // PlayerData holds these as statics that outlive the test instance: J7_13 makes Treasure_2
        // current and the finish-screen tests set a new health modifier, so both are put back
        // before the base teardown runs.
        PlayerData.CurrentTreasureID = TreasureID.Treasure_1;
        PlayerData.SetHealthModifiers(string.Empty);
        base.Dispose();
    }

    // ---- scene-building helpers ----

    private bool shipArtBuilt;

    /// <summary>
    /// The ship and gun art the Database's entries point at: the "Erie" hull with two US_A1 mounts,
    /// a US_D mount and a flag, and a gun model per gun name.
    /// </summary>
    private void BuildShipArt()
    {
        Database db = Database.Instance;
        // Guards against a second build in the same test, which happens when a test calls this
        // directly and then again through PlayerSpawnPoint (as J7_7_VeteranGunnersLeadAMovingShip
        // does); a second pass would make fresh prefabs and repoint the Database entries at them.
        if (shipArtBuilt)
        {
            return;
        }
        shipArtBuilt = true;
        // Only the gun entries whose names start with US_ get a model: each gets a Gun component
        // and a Muzzle child and becomes the Prefab of its Database entry.
        foreach (string gun in db.Guns.Select(g => g.Name).Where(n => n.StartsWith("US_")))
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
        // The child names match the hull's slot types: two US_A1 mounts, the second with Unity's
        // duplicate suffix, and one US_D; J7_2 expects these to give two gun slots, the US_A1 one
        // holding two guns.
        Child("US_A1", hull.transform);
        Child("US_A1 (1)", hull.transform);
        Child("US_D", hull.transform);
        Child("Flag", hull.transform).AddComponent<Cloth>();
        // A 10 by 10 by 30 box gives the hull the collider that the tests fetch with
        // GetComponentInChildren<BoxCollider> for the collision and trigger messages they send by
        // hand.
        hull.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 30f);
        db.GetShip("Erie").Prefab = hull;
    }

    /// <summary>
    /// The battle scene's player spawn point with the player prefab, and the ship it spawns.
    /// </summary>
    private Player SpawnPlayer(Vector3 at)
    {
        // Activating the spawn point wakes its spawner; two frames then run so the player ship
        // exists before FindObjectOfType looks it up, which gives null if no Player was made.
        PlayerSpawnPoint(at).SetActive(true);
        EngineHost.Frames(2);
        return UnityEngine.Object.FindObjectOfType<Player>();
    }

    /// <summary>
    /// The spawn point, not yet woken.
    /// </summary>
    private GameObject PlayerSpawnPoint(Vector3 at)
    {
        BuildShipArt();
        GameObject cam = new GameObject("Main Camera");
        // Tagged MainCamera because Camera.main returns the enabled camera with that tag; J7_4
        // moves and turns the view through Camera.main.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // Returned still inactive so a caller can finish building the scene and choose when the
        // spawner wakes, as J7_16 does before the endless manager starts.
        return PlayerSpawner(at);
    }

    private static UIButton Button(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays false keeps the new object's local position, rotation and scale at
        // their defaults under the parent.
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
    private Enemy SpawnEnemy(Vector3 at, float health = 100f, bool boss = false)
    {
        // Built inactive so health, sink speed, ship type and boss flag are all set before the
        // components' Awake and OnEnable run on activation.
        GameObject go = Inactive("EnemyShip");
        go.tag = "Enemy";
        go.transform.position = at;
        go.AddComponent<Rigidbody>();
        go.AddComponent<EnemyHealth>().StartHealth = health;
        go.AddComponent<ShipDeath>().SinkSpeed = 20f;
        Enemy e = go.AddComponent<Enemy>();
        e.ShipType = ShipType.Erie;
        e.IsBoss = boss;
        go.SetActive(true);
        // One frame lets the enemy's start-up run before the caller inspects or damages it.
        EngineHost.Frame();
        return e;
    }

    // ---- J7.1 ----

    private class MissionScreen
    {
        /// <summary>
        /// The parts of the built menu that the J7.1 tests click or check; the two locked markers
        /// and the completed marker are plain objects whose activeSelf shows what the selector
        /// decided.
        /// </summary>
        public CanPlayMission Select;
        public MissionDescriptions Descriptions;
        public UIToggleGroup Difficulty;
        public GameObject HardLocked, VeteranLocked, HardCompleted;
    }

    /// <summary>
    /// missions sets how many mission buttons go into the episode page; button i is named Mission(i
    /// + 1), so buttons[1] is mission 2 and buttons[2] mission 3.
    /// </summary>
    private static MissionScreen BuildMissionScreen(int missions)
    {
        // The level manager lives on from the start scene and has loaded the profile before the menu opens.
        new GameObject("LevelManager").AddComponent<LevelManager>();
        // One frame runs so the manager has finished its start-up before the menu that reads the
        // profile exists.
        EngineHost.Frame();

        MissionScreen s = new MissionScreen();
        GameObject root = Inactive("MissionSelect");
        GameObject episode = new GameObject("Episode1", typeof(RectTransform));
        episode.transform.SetParent(root.transform, false);
        UISwitchMenu switchMenu = root.AddComponent<UISwitchMenu>();
        // The switch menu gets a single page, the episode that the mission buttons are parented
        // to.
        switchMenu.Menus = new[] { (RectTransform)episode.transform };

        GameObject toggles = new GameObject("Difficulty");
        toggles.transform.SetParent(root.transform, false);
        s.Difficulty = toggles.AddComponent<UIToggleGroup>();
        // The button order fixes the difficulty index, Normal 0, Hard 1, Veteran 2, which is why
        // HardButton and VeteranButton are elements 1 and 2 and why tapping Hard gives a
        // Difficulty of 1 in J7_1.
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
        // EpisodeNumber is a plain Text under the root, wired only so the selector has a label to
        // write into.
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
        // One frame after both activations lets the selector pick the mission and fill the
        // description panel before the tests read any text.
        EngineHost.Frame();
        return s;
    }

    [Fact]
    public void J7_1_ChooseACampaignMissionAndDifficulty()
    {
        // Mission 2 is unlocked and Hard is open on it; Veteran is not.
        SecurePlayerPrefs.SetInt("completedLevel", 2);
        // The preference stores a string, so the list of ints is XML-serialized before saving, the
        // same form used for the unlock list.
        PlayerPrefs.SetString("DifficultyUnlocked", new List<int> { 0, 1, 1 }.XmlSerializeToString());
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        MissionScreen s = BuildMissionScreen(3);

        // With completedLevel 2 the second button (mission 2) opens and the third stays locked,
        // and the panel shows the mission the list picked, titled The Convoy.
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
        // The same mission's cash goes from 400 on Normal to 600 on Hard, a factor of 1.5, and
        // gold 8 appears once Hard is picked.
        Assert.Equal("600", s.Descriptions.DescriptionComponents.money.text);
        Assert.Equal("8", s.Descriptions.DescriptionComponents.gold.text);

        s.Select.StartMission();
        // Five frames give the scene loads started by StartMission time to finish before both
        // scenes are checked by name.
        EngineHost.Frames(5);
        Assert.True(SceneManager.GetSceneByName("MissionDestroy").isLoaded);
        Assert.True(SceneManager.GetSceneByName("Essentials").isLoaded);
    }

    [Fact]
    public void J7_1_ReplayPaysHalfAndLockedDifficultyFallsBack()
    {
        // Mission 1 is done on Normal only and Hard is carried over as the selected difficulty,
        // while no DifficultyUnlocked list is saved, so the selector has no unlock for Hard to
        // honour.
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
        // completedLevel 1 leaves mission 2's button closed.
        Assert.False(s.Select.buttons[1].Interactable);
    }

    // ---- J7.2 ----

    [Fact]
    public void J7_2_SpawnAndSetUpThePlayerShip()
    {
        // The chosen gun upgrade is what turns the deck guns into the US_A3 variant checked below.
        Account.Instance.CurrentGunUpgradeId.Property = "GoldenCannons";
        Transform registered = null;
        // The handler records whichever transform the spawner registers; it is removed in the
        // finally block so it cannot fire during later tests.
        EventManager.GenericDelegate<Transform> onPlayer = t => registered = t;
        EventManager.OnRegisterPlayer += onPlayer;
        try
        {
            Player player = SpawnPlayer(new Vector3(10f, 0f, 20f));

            Assert.NotNull(player);
            Assert.Equal(player.transform, registered);
            // The ship is placed at the scene root rather than under the spawn point, at exactly
            // the spawn position.
            Assert.Null(player.transform.parent);
            Assert.Equal(new Vector3(10f, 0f, 20f), player.transform.position);
            Assert.Equal("Erie", player.ShipID);

            // One gun slot per hull slot; the deck guns are the upgrade's variant.
            PlayerFireable[] slots = player.GetComponents<PlayerFireable>();
            // One PlayerFireable per slot type, US_A1 and US_D, rather than one per mount; the two
            // US_A1 mounts appear as two guns inside the one US_A1 slot.
            Assert.Equal(2, slots.Length);
            PlayerFireable deck = slots.First(f => f.SlotType == SlotType.US_A1);
            Assert.Equal(2, deck.Guns.Count);
            Assert.All(deck.Guns, g => Assert.StartsWith("US_A3", g.name));
            Assert.Single(slots.First(f => f.SlotType == SlotType.US_D).Guns);

            // Hull and crew come from the upgrades of the saved ship.
            PlayerHealth health = player.GetComponent<PlayerHealth>();
            // CalcUpgrade works out the hull value from the ship data and its saved stats; start
            // health must equal it, and current health is it scaled by PlayerData's health
            // modifier, which the finish screens set and Dispose clears.
            float hull = RewardManager.CalcUpgrade(UpgradeSlotType.Hull, (PlayerShipData)player.Data, player.ShipSaveStats);
            Assert.True(hull > 0f);
            Assert.Equal(hull, health.StartHealth);
            Assert.Equal(hull * PlayerData.GetHealthModifier(), health.CurrentHealth);
            // Sail speed, like the hull, comes from the saved ship; the check only asks that it
            // exceeds 35.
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
        GameObject cam = Inactive("GameCamera");
        GameCamera gameCamera = cam.AddComponent<GameCamera>();
        // AnimationCurve.Linear(0, 0, 1, 1) maps each input from 0 to 1 to the same value, giving
        // the camera a plain yaw curve.
        gameCamera.YawCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        cam.SetActive(true);
        Player player = SpawnPlayer(Vector3.zero);
        GameObject touchScreen;
        InputManager input = BuildControls(out touchScreen);
        // A frame after the controls wake so the manager's start-up runs before any input reaches
        // it.
        EngineHost.Frame();

        // Both sails up and the right paddle held: the ship gathers speed and turns.
        input.Sail1Toggle(true);
        input.Sail2Toggle(true);
        input.ToggleRight(true);
        // Two seconds with both sails up and the right paddle held must give a moving ship, more
        // than 1 unit from the origin and turned by more than 1 degree.
        EngineHost.RunFor(2f);
        Assert.True(player.CurrentSpeed > 0f);
        Assert.True(player.transform.position.magnitude > 1f);
        Assert.True(Quaternion.Angle(Quaternion.identity, player.transform.rotation) > 1f);

        // Sails down and brake: the ship slows.
        input.ToggleRight(false);
        input.Sail1Toggle(false);
        input.Sail2Toggle(false);
        // The speed is read after the sails drop but before the brake goes on, so the half second
        // that follows must slow the ship below the speed it had when braking began.
        float speed = player.CurrentSpeed;
        input.ToggleBrake(true);
        EngineHost.RunFor(0.5f);
        Assert.True(player.CurrentSpeed < speed);

        // The player picks tilt steering in the options: the touch screen goes, and tilting the
        // phone right, then left, swings the view right, then left round the ship.
        GameObject panel = Inactive("ControlsMenu");
        ControlsUI controls = panel.AddComponent<ControlsUI>();
        controls.TiltButton = Button("Tilt", panel.transform);
        controls.TouchButton = Button("Touch", panel.transform);
        panel.SetActive(true);
        // Clicking Tilt stores the mode on Account and hides the touch screen built by
        // BuildControls.
        controls.TiltButton.OnPointerClick(null);
        Assert.Equal(ControlType.Tilt, account.RotateControls);
        Assert.False(touchScreen.activeSelf);
        float yaw = gameCamera.yaw;
        // An x of 0.5 (phone tipped right) must raise the camera yaw by more than 10 degrees in
        // half a second; the mirrored x of -0.5 must lower it by as much from the new value.
        EngineHost.SetAcceleration(new Vector3(0.5f, -0.5f, -0.7f));
        EngineHost.RunFor(0.5f);
        Assert.True(gameCamera.yaw > yaw + 10f);
        yaw = gameCamera.yaw;
        EngineHost.SetAcceleration(new Vector3(-0.5f, -0.5f, -0.7f));
        EngineHost.RunFor(0.5f);
        Assert.True(gameCamera.yaw < yaw - 10f);

        // The options' control button cycles through the two modes, and the choice outlives a restart.
        ControlPicker picker = new GameObject("ControlPicker").AddComponent<ControlPicker>();
        // The Text sits on the picker's own object and is added before the frame, so its start-up
        // writes the current mode, Tilt, which this test has just chosen.
        picker.buttonText = picker.gameObject.AddComponent<Text>();
        EngineHost.Frame();
        Assert.Equal("Tilt", picker.buttonText.text);
        // Each SwitchControls call flips the mode, Tilt to Touch and back again; ending on Tilt is
        // what the restart check relies on.
        picker.SwitchControls();
        Assert.Equal("Touch", picker.buttonText.text);
        picker.SwitchControls();
        Assert.Equal("Tilt", picker.buttonText.text);

        EngineHost.Restart();
        // Account.Instance is read again after the restart instead of the account variable taken
        // earlier, so the value must come back from saved data.
        Assert.Equal(ControlType.Tilt, Account.Instance.RotateControls);
    }

    [Fact]
    public void J7_3_RammingAShipIsFeltOncePerSecond()
    {
        Player player = SpawnPlayer(Vector3.zero);
        Enemy enemy = SpawnEnemy(new Vector3(0f, 0f, 25f));
        int rams = 0;
        EventManager.GenericDelegate<float> onRam = v => rams++;
        EventManager.OnShipRammed += onRam;
        try
        {
            // The engine's collision message: the player's hull strikes the enemy's.
            Collider mine = player.GetComponentInChildren<BoxCollider>();
            Collider theirs = enemy.GetComponentInChildren<BoxCollider>();
            Collision hit = new Collision(theirs, new[] { new ContactPoint(new Vector3(0f, 0f, 15f), Vector3.back, mine, theirs) }, Vector3.forward * 10f);
            player.SendMessage("OnCollisionEnter", hit);
            // The same hit sent twice in a row must raise the ram event once; after 1.1 s, past
            // the one-second window, a third hit raises it again.
            player.SendMessage("OnCollisionEnter", hit);
            Assert.Equal(1, rams);
            EngineHost.RunFor(1.1f);
            player.SendMessage("OnCollisionEnter", hit);
            Assert.Equal(2, rams);
        }
        finally
        {
            EventManager.OnShipRammed -= onRam;
        }
    }

    // ---- J7.4 ----

    [Fact]
    public void J7_4_LockTheTargetInTheCrosshair()
    {
        GameObject gm = new GameObject("GameManager");
        GameManager manager = gm.AddComponent<GameManager>();
        Player player = SpawnPlayer(Vector3.zero);
        // The camera stands 20 back and 5 up, facing +z with its default rotation, so the enemy
        // 150 ahead lies near the screen centre where Center is placed.
        Camera.main.transform.position = new Vector3(0f, 5f, -20f);
        Enemy enemy = SpawnEnemy(new Vector3(0f, 0f, 150f));

        GameObject hud = Inactive("HUD", null);
        Targetting targetting = hud.AddComponent<Targetting>();
        targetting.TargetLayer = LayerMask.GetMask("Enemy");
        targetting.Center = new GameObject("Center", typeof(RectTransform)).GetComponent<RectTransform>();
        // Center is placed at the screen's midpoint, half of Screen.width and half of
        // Screen.height.
        targetting.Center.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        GameObject aim = new GameObject("Aim", typeof(RectTransform));
        aim.AddComponent<Image>();
        targetting.AimCrosshair = aim.GetComponent<RectTransform>();
        targetting.TargetHealth = new GameObject("TargetHealth", typeof(RectTransform)).GetComponent<RectTransform>();
        targetting.HealthBar = Child("Bar", targetting.TargetHealth).AddComponent<Image>();
        targetting.Name = Child("Name", targetting.TargetHealth).AddComponent<Text>();
        hud.SetActive(true);
        // Three frames give the targeting time to find the enemy under Center and lock it.
        EngineHost.Frames(3);

        // The enemy under the crosshair is locked: its name and health bar show, the guns and the battle aim at it.
        Assert.True(targetting.TargetHealth.gameObject.activeSelf);
        Assert.Equal("Erie", targetting.Name.text);
        Assert.Equal(enemy.transform, manager.Target);
        Assert.Equal(1f, targetting.HealthBar.fillAmount);

        // SpawnEnemy's default health is 100, so 25 damage leaves 75 and the bar fills to 0.75,
        // compared to three decimals.
        enemy.Health.Damage(25f);
        EngineHost.Frame();
        Assert.Equal(0.75f, targetting.HealthBar.fillAmount, 3);

        // The camera turns away: the lock drops.
        Camera.main.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        // The camera now faces +x and the enemy sits 900 along z, well away from the new view, so
        // nothing lies under the crosshair.
        enemy.transform.position = new Vector3(0f, 0f, 900f);
        EngineHost.Frames(3);
        Assert.False(targetting.TargetHealth.gameObject.activeSelf);
        Assert.Null(manager.Target);
    }

    // ---- J7.5 ----

    private void BuildShells()
    {
        // Shell prefabs for the three ammo types fired in these tests; each is tagged with its
        // type so ShellsFlying can count shells by kind.
        foreach (ProjectileType type in new[] { ProjectileType.Cannonball, ProjectileType.Fireball, ProjectileType.Chain })
        {
            GameObject shell = Prefab(type + "Shell");
            shell.AddComponent<Projectile>().Type = type;
            Database.Instance.GetProjectile(type).Shell = shell;
        }
    }

    /// <summary>
    /// The count text lives on its own Amount child so the bar can hide the whole count, as it does
    /// for unlimited cannonballs.
    /// </summary>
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
        // EmptyColor is the colour an emptied slot's label must take, checked at the end of J7_5.
        ammo.EmptyColor = new Color(0.5f, 0f, 0f, 1f);
        ammo.NormalColor = new Color(0.9f, 0.9f, 0.8f, 1f);
        ammo.MainFireButton = AmmoSlot(ProjectileType.Cannonball, bar.transform);
        // Five slots in a fixed order, so AmmoSlots[0] is cannonballs and AmmoSlots[1] fire shot;
        // the scatter and mortar slots have no shell prefab.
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
        // Counts every live Projectile of the given type in the scene, so shells fired earlier
        // that still exist are included.
        return UnityEngine.Object.FindObjectsOfType<Projectile>().Count(p => p.Type == type);
    }

    private static int FireSoundsPlaying()
    {
        // Adds up oneShotsPlaying over every AudioSource under the audio manager, so any one-shot
        // playing there shows that the volley made a sound.
        return WelbeVel.Audio.AudioManager.Instance.GetComponentsInChildren<AudioSource>().Sum(a => a.oneShotsPlaying);
    }

    [Fact]
    public void J7_5_FireTheGunsAndPickAmmo()
    {
        // Two fire shots, so the test can watch the count go 2, 1, 0 and then see the bar fall
        // back to cannonballs.
        Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball] = 2;
        BuildShells();
        Player player = SpawnPlayer(Vector3.zero);
        AmmoTypes ammo = BuildAmmoBar();
        AmmoTypes.Ammo fireball = ammo.AmmoSlots[1];
        Assert.Equal("2", fireball.Label.text);
        // A new profile's cannonballs are unlimited: no count shows.
        Assert.False(ammo.AmmoSlots[0].AmountObject.activeSelf);

        // The fire button: one shell per barrel of the three guns (the scatter gun has no scatter shot and
        // falls back to cannonballs), and the volley is heard.
        ammo.MainFireButton.Button.OnPointerClick(null);
        Assert.Equal(3, ShellsFlying(ProjectileType.Cannonball));
        Assert.True(FireSoundsPlaying() > 0);

        // The player picks fire shot and fires twice: each volley takes one, then the bar falls back to cannonballs.
        fireball.Button.OnPointerClick(null);
        Assert.Equal(ProjectileType.Fireball, ammo.MainFireButton.Type);
        // A second passes between volleys so each click is a separate shot.
        EngineHost.RunFor(1f);
        ammo.MainFireButton.Button.OnPointerClick(null);
        // At least two fire shells, counted across all shells of that type still in the scene.
        Assert.True(ShellsFlying(ProjectileType.Fireball) >= 2);
        Assert.Equal(1, Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball]);
        Assert.Equal("1", fireball.Label.text);
        EngineHost.RunFor(1f);
        ammo.MainFireButton.Button.OnPointerClick(null);
        // The second fire volley spends the last charge; the main button returns to cannonballs
        // and the emptied label turns EmptyColor.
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
        // Two airstrikes let one be spent and a refused second be seen to cost nothing; the
        // torpedo and repair each have one charge, spent once.
        Account.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = 2;
        Account.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = 1;
        Account.Instance.SpecialPowerAmounts.Property[SpecialType.Repair] = 1;
        GameObject torpedo = Prefab("Torpedo");
        torpedo.AddComponent<Projectile>().Type = ProjectileType.Torpedo;
        // The torpedo entry is added to the Database's projectile list so it can be found by type
        // when launched.
        Database.Instance.Projectiles.Add(new ProjectileData { Type = ProjectileType.Torpedo, Shell = torpedo });

        // The aircraft: its tree holds the target, its bay drops the bombs.
        GameObject bomb = Prefab("Bomb");
        bomb.AddComponent<MoveInDirection>();
        GameObject aircraft = Prefab("Aircraft");
        BehaviorDesigner.Runtime.ExternalBehaviorTree flight = ScriptableObject.CreateInstance<BehaviorDesigner.Runtime.ExternalBehaviorTree>();
        // The external tree declares a Target of type SharedTransform; the test later reads it
        // back from the launched aircraft's tree to see which ship it was sent at.
        flight.SetVariable("Target", new BehaviorDesigner.Runtime.SharedTransform());
        aircraft.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>().ExternalBehavior = flight;
        aircraft.AddComponent<BombDrop>().Bomb = bomb;

        GameObject spawner = Inactive("AirstrikeSpawner");
        spawner.AddComponent<AirstrikeSpawner>().AircraftPrefab = aircraft;
        spawner.SetActive(true);
        Player player = SpawnPlayer(Vector3.zero);
        player.gameObject.AddComponent<SpecialFireable>().Type = SpecialType.Torpedo;
        Enemy enemy = SpawnEnemy(new Vector3(0f, 0f, 30f));
        // A second enemy further out (45 against 30) makes the choice of the nearest enemy
        // visible.
        SpawnEnemy(new Vector3(0f, 0f, 45f));

        GameObject hud = Inactive("Specials");
        SpecialPowers powers = hud.AddComponent<SpecialPowers>();
        foreach (SpecialType t in new[] { SpecialType.Airstrike, SpecialType.Torpedo, SpecialType.Repair })
        {
            SpecialPowers.Power p = new SpecialPowers.Power();
            p.Type = t;
            p.Button = Button(t.ToString(), hud.transform);
            p.Label = Child("Label", p.Button.transform).AddComponent<Text>();
            p.Infinite = Child("Infinite", p.Button.transform);
            powers.Specials.Add(p);
        }
        hud.SetActive(true);
        // 3.5 s runs past the 3 s cooldown, so the first strike is not refused.
        EngineHost.RunFor(3.5f);
        Assert.Equal("2", powers.Specials[0].Label.text);

        // Airstrike: a charge goes and an aircraft flies at the nearest enemy.
        powers.Specials[0].Button.OnPointerClick(null);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike]);
        Assert.Equal("1", powers.Specials[0].Label.text);
        // Single both finds the aircraft and proves exactly one was launched.
        BehaviorDesigner.Runtime.BehaviorTree flying = UnityEngine.Object.FindObjectsOfType<BehaviorDesigner.Runtime.BehaviorTree>().Single();
        Assert.Same(enemy.transform, ((BehaviorDesigner.Runtime.SharedTransform)flying.GetVariable("Target")).Value);

        // Within the 3 s cooldown a second strike is refused and its charge refunded.
        powers.Specials[0].Button.OnPointerClick(null);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike]);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<BehaviorDesigner.Runtime.BehaviorTree>());

        // Over the target the aircraft drops its load of bombs.
        flying.GetComponent<BombDrop>().Use(enemy.transform);
        EngineHost.RunFor(4f);
        Assert.Equal(flying.GetComponent<BombDrop>().Amount, UnityEngine.Object.FindObjectsOfType<MoveInDirection>().Length);

        // On an aircraft carrier the strike is free (1 s cooldown): the charge stays.
        Account.Instance.CurrentPlayerShipData.Ability = PlayerShipData.SpecialAbility.AircraftCarrier;
        // The spawner is turned off and on after the ability changes, then 1.5 s passes to clear
        // the 1 s carrier cooldown before the strike.
        spawner.SetActive(false);
        spawner.SetActive(true);
        EngineHost.RunFor(1.5f);
        // Aircraft are counted before the click so the assertion shows exactly one more was
        // launched.
        int strikes = UnityEngine.Object.FindObjectsOfType<BombDrop>().Length;
        powers.Specials[0].Button.OnPointerClick(null);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike]);
        Assert.Equal(strikes + 1, UnityEngine.Object.FindObjectsOfType<BombDrop>().Length);

        // Torpedo: launched from the ship at the locked target.
        EventManager.TargetChanged(enemy.transform);
        powers.Specials[1].Button.OnPointerClick(null);
        Assert.Equal(0, Account.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo]);
        Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<Projectile>().Count(p => p.Type == ProjectileType.Torpedo));

        // Repair: a charge goes and the hull is whole again.
        PlayerHealth hull = player.GetComponent<PlayerHealth>();
        // Half the hull is knocked off first so the repair has something to restore.
        hull.TakeDamage(hull.StartHealth / 2f, ProjectileType.Cannonball);
        powers.Specials[2].Button.OnPointerClick(null);
        Assert.Equal(0, Account.Instance.SpecialPowerAmounts.Property[SpecialType.Repair]);
        Assert.Equal(hull.StartHealth, hull.CurrentHealth);
    }

    [Fact]
    public void J7_6_AMissileBayReloadsAndFiresAgain()
    {
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        GameObject missile = Prefab("Missile");
        missile.AddComponent<HomingAirstrike>().Type = ProjectileType.HomingMissile;
        Database.Instance.Projectiles.Add(new ProjectileData { Type = ProjectileType.HomingMissile, Shell = missile });
        Enemy enemy = SpawnEnemy(new Vector3(0f, 0f, 300f));
        GameObject aircraft = Inactive("Aircraft");
        aircraft.transform.position = new Vector3(0f, 100f, 0f);
        HomingMissileDrop bay = aircraft.AddComponent<HomingMissileDrop>();
        // A 1 s reload, so the 1.5 s wait below has passed it.
        bay.ReloadTime = 1f;
        aircraft.SetActive(true);

        bay.Use(enemy.transform);
        EngineHost.Frame();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<HomingAirstrike>());
        Assert.True(bay.IsReloading);

        // Reloaded, it fires its next missile.
        EngineHost.RunFor(1.5f);
        Assert.False(bay.IsFiring);
        Assert.False(bay.IsReloading);
        bay.Use(enemy.transform);
        EngineHost.Frame();
        Assert.True(bay.IsReloading);
        // NotEmpty rather than a count, since the first missile may still be in the scene.
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<HomingAirstrike>());
    }

    // ---- J7.7 ----

    private static float GunYaw(Enemy enemy)
    {
        // Yaw of the first gun in the enemy's US_A1 slot, read as the direction the guns point.
        return enemy.GetComponents<EnemyFireable>().First(f => f.SlotType == SlotType.US_A1).Guns[0].transform.eulerAngles.y;
    }

    private static void PlayerEntersRange(Enemy enemy, Player player)
    {
        // The engine's trigger message: the player's hull enters the gun slot's detection sphere.
        EnemyDetection detection = enemy.GetComponentsInChildren<EnemyDetection>().First(d => d.name == "PlayerDetectionUS_A1");
        // OnTriggerEnter is called directly on the detection object named for the US_A1 slot, with
        // the player's hull box.
        detection.OnTriggerEnter(player.GetComponentInChildren<BoxCollider>());
    }

    [Fact]
    public void J7_7_EnemiesShootBack()
    {
        // Fixed dice for the shells' spread.
        UnityEngine.Random.InitState(7);
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        BuildShells();
        Player player = SpawnPlayer(Vector3.zero);
        Enemy enemy = SpawnEnemy(new Vector3(100f, 0f, 100f));
        PlayerHealth health = player.GetComponent<PlayerHealth>();
        float full = health.CurrentHealth;

        PlayerEntersRange(enemy, player);
        EngineHost.RunFor(5f);
        // Five seconds after the player comes into range, nothing has been fired yet.
        Assert.Equal(0, UnityEngine.Object.FindObjectsOfType<Projectile>().Length);

        // After the first 5.5 s the guns turn on the player and fire shells on the enemy-fire layer, which hit.
        EngineHost.RunFor(5f);
        // Enemy at (100, 0, 100) and player at the origin: the direction to the player is (-100,
        // 0, -100), whose yaw is 225 degrees, hence the window of 224 to 226.
        Assert.InRange(GunYaw(enemy), 224f, 226f);
        Assert.True(health.CurrentHealth < full);

        // A slot turned off and on again fires again at the player still in range.
        EnemyFireable slot = enemy.GetComponents<EnemyFireable>().First(f => f.SlotType == SlotType.US_A1);
        slot.enabled = false;
        // Turning the slot off and on runs its OnDisable and OnEnable; the check is that it starts
        // firing again without the player entering range a second time.
        slot.enabled = true;
        EngineHost.RunFor(2f);
        // Health is read after 2 s so the later 3 s must show fresh damage, not hits landed before
        // the slot was toggled.
        float hit = health.CurrentHealth;
        EngineHost.RunFor(3f);
        Assert.True(health.CurrentHealth < hit);
    }

    [Fact]
    public void J7_7_VeteranGunnersLeadAMovingShip()
    {
        // Difficulty is set before anything spawns so the enemy is built under Veteran.
        LoadInScenes.Instance.Difficulty = (int)DifficultyType.Veteran;
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        BuildShells();
        // Called here and again inside SpawnPlayer; the guard makes the second call return at
        // once.
        BuildShipArt();
        Enemy enemy = SpawnEnemy(new Vector3(100f, 0f, 100f));
        Player player = SpawnPlayer(Vector3.zero);
        InputManager input;
        GameObject touch;
        input = BuildControls(out touch);
        input.Sail1Toggle(true);
        input.Sail2Toggle(true);
        // Two seconds under sail give the ship speed for the gunners to lead.
        EngineHost.RunFor(2f);

        PlayerEntersRange(enemy, player);
        EngineHost.RunFor(6f);
        // The ship sails north (+z): the guns aim ahead of it, not at it.
        float bearing = Quaternion.LookRotation(player.transform.position - enemy.transform.position).eulerAngles.y;
        // bearing is the yaw from the enemy to the player; the guns must point more than 1 degree
        // past it, in the positive DeltaAngle direction, ahead of the ship sailing along +z.
        Assert.True(Mathf.DeltaAngle(bearing, GunYaw(enemy)) > 1f);
    }

    [Fact]
    public void J7_7_NoPlayerShipGivesTheGunsNoTarget()
    {
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        Enemy enemy = SpawnEnemy(new Vector3(100f, 0f, 100f));
        // No ship is tagged Player (sunk or not yet spawned): the slot gets no target.
        EnemyFireable slot = enemy.GetComponents<EnemyFireable>().First();
        // SetTarget(false) is called directly, and the private curTarget is read by name through
        // Field to see that nothing was picked.
        slot.SetTarget(false);
        Assert.Null(Field<Transform>(slot, "curTarget"));
    }

    // ---- J7.8 ----

    [Fact]
    public void J7_8_ShipsTakeDamageDieAndSink()
    {
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        GameObject gm = Inactive("GameManager");
        // The Explosion prefab lets the kill's effect be found by name at the wreck's position.
        gm.AddComponent<GameManager>().EnemyDestroyedEffect = Prefab("Explosion");
        gm.SetActive(true);
        Player player = SpawnPlayer(Vector3.zero);
        Enemy enemy = SpawnEnemy(new Vector3(50f, 0f, 80f));
        List<Transform> killed = new List<Transform>();
        EventManager.GenericDelegate<Transform> onKilled = t => killed.Add(t);
        EventManager.OnEnemyKilled += onKilled;
        try
        {
            // Against 100 health, 60 leaves 40 and the ship alive; a second 60 takes it below zero
            // and raises exactly one kill for this enemy.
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
            // A frame after adding InstantKillTrigger lets it start before the trigger message
            // arrives.
            EngineHost.Frame();
            rock.SendMessage("OnTriggerEnter", other.GetComponentInChildren<BoxCollider>());
            Assert.False(other.Health.IsAlive());
            // The second kill brings the count to two, showing the kill event is raised for a
            // trigger death too.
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
        // The end screen starts hidden, and the two stat windows each get a Crew text: index 0 for
        // the player, index 1 for the enemy, as the crew checks read them.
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
        // Fixed dice for the crew duel.
        UnityEngine.Random.InitState(9);
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        GameObject gm = Inactive("GameManager");
        GameManager manager = gm.AddComponent<GameManager>();
        manager.EnemyDestroyedEffect = Prefab("Explosion");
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
            // Grapeshot has thinned the enemy crew; the hulls touch alongside (the engine's collision message),
            // and the boarding window opens with both crews.
            enemy.Health.TakeDamage(45f, ProjectileType.Scatter);
            Collider mine = player.GetComponentInChildren<BoxCollider>();
            Collider theirs = enemy.GetComponentInChildren<BoxCollider>();
            Collision alongside = new Collision(theirs, new[] { new ContactPoint(new Vector3(0f, 0f, 15f), Vector3.back, mine, theirs) }, Vector3.zero);
            // A sunk ship's hull alongside offers no boarding.
            Enemy wreck = SpawnEnemy(new Vector3(20f, 0f, 0f));
            wreck.Health.Damage(1000f);
            Collider wreckHull = wreck.GetComponentInChildren<BoxCollider>();
            // The wreck's contact is sent before the live enemy's, so a window opened at this
            // point could only have come from the wreck.
            player.SendMessage("OnCollisionEnter", new Collision(wreckHull, new[] { new ContactPoint(new Vector3(10f, 0f, 0f), Vector3.left, mine, wreckHull) }, Vector3.zero));
            Assert.False(boarding.Window.gameObject.activeSelf);

            player.SendMessage("OnCollisionEnter", alongside);
            Assert.True(boarding.Window.gameObject.activeSelf);
            PlayerHealth crew = player.GetComponent<PlayerHealth>();
            // Crew lines use rich-text colour tags, green for the player's current crew and red
            // for the enemy's, each over its starting crew.
            Assert.Equal("Crew <color=green>" + crew.CurrentCrew + "</color>/" + crew.StartCrew, boarding.StatWindows[0].Crew.text);
            Assert.Equal("Crew <color=red>" + enemy.Health.CurrentCrew + "</color>/" + enemy.Health.StartCrew, boarding.StatWindows[1].Crew.text);

            // The hulls part: the window fades out; alongside again, it is back.
            player.SendMessage("OnCollisionExit", alongside);
            // Half a second after the contact ends is enough for the fade to finish and the window
            // to be off.
            EngineHost.RunFor(0.5f);
            Assert.False(boarding.Window.gameObject.activeSelf);
            // Contact is restored before the fight, so combat starts with the hulls alongside.
            player.SendMessage("OnCollisionEnter", alongside);

            // The crews fight it out; the larger crew wins and the enemy strikes its colours.
            float enemyCrew = enemy.Health.CurrentCrew;
            int outcomes = 0;
            EventManager.GenericDelegate<bool> onOutcome = won => outcomes++;
            EventManager.OnBoardingComplete += onOutcome;
            // A double tap on Fight runs one fight.
            boarding.InitiateCombat();
            boarding.InitiateCombat();
            EngineHost.RunFor(10f);
            // This handler is removed right after the fight's time has run, so it counts only this
            // fight; it sits outside the finally block.
            EventManager.OnBoardingComplete -= onOutcome;
            Assert.Equal(1, outcomes);
            Assert.True(enemy.Health.CurrentCrew < enemyCrew);
            Assert.True(EventManager.IsBoardingComplete());
            Assert.True(boarding.EndScreen.gameObject.activeSelf);

            // Sending the prize to the dock ends the mission.
            boarding.SendToDock();
            // SendToDock removes the captured ship; the frame lets the destroy take effect before
            // the null check.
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
        // The pile is a trigger sphere with a TriggerObject, so the hull entering it can be
        // reported.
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
        // OpenTreasureMenu names the menu entry built below, TreasureChest, which the menu manager
        // finds by that name.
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
        // Closing the loot under the chest menu closes that menu and play goes on.
        looting.CloseLoot();
        Assert.Null(menuManager.CurrentMenu);
        Assert.Equal(1f, Time.timeScale);

        // The mission ends with the cargo still aboard the wreck: it is dropped as a pile to recover on the sea map.
        int piles = Account.Instance.DeathInventoryPileCount;
        MissionEvents.MissionComplete();
        Assert.Equal(piles + 1, Account.Instance.DeathInventoryPileCount);
    }

    [Fact]
    public void J7_10_TheBeatenShipsHoldLeavesTheRegistryWhenDestroyed()
    {
        List<string> calls = new List<string>();
        EventManager.GenericDelegate<Inventory> registered = i => calls.Add("register");
        EventManager.GenericDelegate<Inventory> unregistered = i => calls.Add("unregister");
        WarehouseEvents.OnRegisterWarehouseInventory += registered;
        WarehouseEvents.OnUnregisterWarehouseInventory += unregistered;
        try
        {
            GameObject hold = Inactive("DefeatedShipInventory");
            hold.AddComponent<ScrollRect>();
            hold.AddComponent<DefeatedShipInventory>();
            hold.SetActive(true);
            // One frame after waking gives the hold its start-up, during which it registers.
            EngineHost.Frame();
            // Hidden and shown again it stays registered once; leaving the battle destroys it and it unregisters.
            hold.SetActive(false);
            hold.SetActive(true);
            UnityEngine.Object.Destroy(hold);
            // Object.Destroy takes effect only after the current update loop, so a frame runs
            // before the calls are compared.
            EngineHost.Frame();
            Assert.Equal(new[] { "register", "unregister" }, calls);
        }
        finally
        {
            WarehouseEvents.OnRegisterWarehouseInventory -= registered;
            WarehouseEvents.OnUnregisterWarehouseInventory -= unregistered;
        }
    }

    // ---- J7.11 ----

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
        // The params array is copied into a new list owned by the objective.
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
        // Objectives and GlobalConditions are set by field name before activation so the mission
        // reads them when it wakes.
        SetField(mission, "Objectives", new List<MissionObjective>(objectives));
        SetField(mission, "GlobalConditions", globals);
        go.SetActive(true);
        return mission;
    }

    private static void Reach(Transform destination, Player player)
    {
        // Sends OnTriggerEnter to the destination with the player's hull box, as if the ship had
        // sailed into it.
        destination.SendMessage("OnTriggerEnter", player.GetComponentInChildren<BoxCollider>());
    }

    [Fact]
    public void J7_11_PlayAMissionWithObjectivesInOrder()
    {
        Player player = SpawnPlayer(Vector3.zero);
        Transform bay = new GameObject("Bay").transform;
        Transform cape = new GameObject("Cape").transform;
        // Both destinations start hidden; the mission shows only the one the current objective
        // needs.
        bay.gameObject.SetActive(false);
        cape.gameObject.SetActive(false);
        ObjectiveConditionData atBay = Condition(ConditionType.ReachDestination);
        atBay.Destination = bay;
        ObjectiveConditionData atCape = Condition(ConditionType.ReachDestination);
        atCape.Destination = cape;
        // Two separate SubscribeToGlobal conditions both point at global index 0, the shared bay
        // condition.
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

            // Reaching the bay before the cape counts for nothing: the objective index stays 0.
            Reach(bay, player);
            Assert.Equal(0, mission.CurrentObjectiveIndex);

            Reach(cape, player);
            EngineHost.Frame();
            // A frame after reaching the cape the mission moves to objective 1 and shows the bay.
            Assert.Equal(1, mission.CurrentObjectiveIndex);
            Assert.True(bay.gameObject.activeSelf);

            Reach(bay, player);
            EngineHost.Frame();
            // After the bay, two objective events and one pre-mission-complete event have been
            // raised, and the mission is no longer active.
            Assert.Equal(2, objectivesDone);
            Assert.Equal(1, missionsDone);
            Assert.False(mission.IsActive);

            // The ship sunk after the mission is won does not fail it.
            int failed = 0;
            MissionEvents.Event onFail = () => failed++;
            MissionEvents.OnMissionFail += onFail;
            // PlayerKilled after the win must raise no fail; the fail handler is removed in its
            // own finally block.
            try { EventManager.PlayerKilled(); } finally { MissionEvents.OnMissionFail -= onFail; }
            Assert.Equal(0, failed);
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
        // A 3 s limit: still running at 2 s and failed once by 4 s.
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
        // The Wanderer prefab is set as the Prefab of the Database's Wanderer enemy entry.
        Database.Instance.GetEnemy("Wanderer").Prefab = wanderer;

        // Two linked sea nodes.
        GameObject net = Inactive("Nodes");
        NodeNetwork network = net.AddComponent<NodeNetwork>();
        Transform a = Child("A", net.transform).transform;
        Transform b = Child("B", net.transform).transform;
        // Node A at the origin and B 300 along x, each listing the other as its only link.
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
            // PlayerSpawner is a child at the mission's origin, the same place as node A, so the
            // linked node is B and the leader lands exactly 300 away.
            mission.PlayerSpawner = Child("PlayerSpawner", go.transform).transform;
            mission.DynamicDestructibles = Child("Targets", go.transform).AddComponent<MissionDestructibles>();
            SetField(mission, "Objectives", new List<MissionObjective> { Objective("Sink them", Condition(ConditionType.DestroyTargets)) });
            SetField(mission, "GlobalConditions", new List<ObjectiveConditionData>());
            go.SetActive(true);
            EngineHost.Frames(3);

            // The encounter's ship and its escorts sail in at the node linked to the player's spawn.
            Enemy[] enemies = UnityEngine.Object.FindObjectsOfType<Enemy>();
            MissionMap.EnemyShipData data = PlayerData.CurrentEnemy;
            // One leader plus as many escorts as the encounter data lists, none when Adds is null.
            Assert.Equal(1 + (data.Adds == null ? 0 : data.Adds.Length), enemies.Length);
            Enemy leader = enemies.First(e => e.Name == data.Name);
            Assert.Equal(data.ShipType, leader.ShipType);
            Assert.Equal(data.Faction, leader.Faction);
            Assert.True(Vector3.Distance(mission.PlayerSpawner.position, leader.transform.position) == 300f);

            // Sinking every one of them completes the mission.
            foreach (Enemy e in enemies)
            {
                // done is checked before each sinking, so only the last ship sunk may complete the
                // mission.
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

    [Fact]
    public void J7_12_DefendTheTerritoryAgainstWeightedWaves()
    {
        BuildShipArt();
        GameObject raider = Prefab("Raider");
        raider.AddComponent<Rigidbody>();
        raider.AddComponent<EnemyHealth>().StartHealth = 50f;
        raider.AddComponent<ShipDeath>();
        raider.AddComponent<Enemy>();

        GameObject go = Inactive("Defend");
        DefendTerritoryObjective defend = go.AddComponent<DefendTerritoryObjective>();
        defend.EnemyPrefab = raider;
        defend.SpawnLocationsParent = Child("Spawns", go.transform).transform;
        for (int i = 0; i < 3; i++)
        {
            // Three spawn points 500 apart along x, each 800 along z.
            Child("Spawn" + i, defend.SpawnLocationsParent).transform.position = new Vector3(500f * i, 0f, 800f);
        }
        defend.TerritoryTriggersParent = Child("Territory", go.transform).transform;
        GameObject harbour = Child("Harbour", defend.TerritoryTriggersParent);
        // EnemySpawnType is a private nested type, so the entries are made by reflection: Erie
        // with weight 1, Gearing with weight 2.
        Type spawnType = typeof(DefendTerritoryObjective).GetNestedType("EnemySpawnType", System.Reflection.BindingFlags.NonPublic);
        Array spawns = Array.CreateInstance(spawnType, 2);
        foreach (int i in new[] { 0, 1 })
        {
            object entry = Activator.CreateInstance(spawnType);
            SetField(entry, "EnemyType", i == 0 ? ShipType.Erie : ShipType.Gearing);
            SetField(entry, "SpawnWeight", i + 1);
            spawns.SetValue(entry, i);
        }
        SetField(defend, "EnemySpawns", spawns);
        go.SetActive(true);

        // Easy: a wave every 12 s, up to a weight of 3. The heaviest type that fits comes first.
        EngineHost.RunFor(11f, 0.1f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Enemy>());
        EngineHost.RunFor(2f, 0.1f);
        Assert.Equal(new[] { ShipType.Gearing }, UnityEngine.Object.FindObjectsOfType<Enemy>().Select(e => e.ShipType));
        EngineHost.RunFor(12f, 0.1f);
        Assert.Equal(new[] { ShipType.Erie, ShipType.Gearing }, UnityEngine.Object.FindObjectsOfType<Enemy>().Select(e => e.ShipType).OrderBy(t => t));
        EngineHost.RunFor(13f, 0.1f);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Enemy>().Length);

        // An enemy holds the harbour for more than 15 s: the mission fails.
        int failed = 0;
        MissionEvents.Event onFail = () => failed++;
        MissionEvents.OnExternalFailMission += onFail;
        try
        {
            Enemy intruder = UnityEngine.Object.FindObjectsOfType<Enemy>().First(e => e.ShipType == ShipType.Erie);
            // The harbour's trigger is told the Erie entered; there must be no fail at 14 s and
            // one fail by 16 s.
            harbour.SendMessage("OnTriggerEnter", intruder.GetComponentInChildren<BoxCollider>());
            EngineHost.RunFor(14f, 0.1f);
            Assert.Equal(0, failed);
            EngineHost.RunFor(2f, 0.1f);
            Assert.Equal(1, failed);
        }
        finally
        {
            MissionEvents.OnExternalFailMission -= onFail;
        }
    }

    [Fact]
    public void J7_12_AStoryAmbushWaitsUntilHit()
    {
        BuildShipArt();
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        // The ambush ships are awake in the scene when the mission wakes up.
        GameObject go = Inactive("StoryMission");
        StoryMission mission = go.AddComponent<StoryMission>();
        GameObject ambushGroup = new GameObject("Ambush");
        mission.DynamicDestructibles = ambushGroup.AddComponent<MissionDestructibles>();
        List<Enemy> ambush = new List<Enemy>();
        for (int i = 0; i < 2; i++)
        {
            GameObject ship = Child("Ambusher" + i, mission.DynamicDestructibles.transform);
            ship.transform.position = new Vector3(100f * i, 0f, 400f);
            ship.AddComponent<Rigidbody>();
            // Each ambusher starts with 1000 health, so a different start health shows the story's
            // stats were applied.
            ship.AddComponent<EnemyHealth>().StartHealth = 1000f;
            ship.AddComponent<ShipDeath>();
            Enemy e = ship.AddComponent<Enemy>();
            e.ShipType = ShipType.Erie;
            ambush.Add(e);
        }
        EngineHost.Frame();
        // The group goes under the still-inactive mission after the ships woke; SetParent with
        // true keeps their world positions.
        ambushGroup.transform.SetParent(go.transform, true);
        SetField(mission, "Objectives", new List<MissionObjective> { Objective("Sink the ambush", Condition(ConditionType.DestroyTargets)) });
        SetField(mission, "GlobalConditions", new List<ObjectiveConditionData>());
        int done = 0;
        EventManager.Event onDone = () => done++;
        EventManager.OnPreMissionComplete += onDone;
        try
        {
            go.SetActive(true);
            EngineHost.Frames(2);

            // The ambushers lie in wait with the story's stats, and the objective needs them all.
            Assert.All(ambush, e => Assert.Null(e.transform.parent));
            Assert.All(ambush, e => Assert.True(e.Pause));
            Assert.All(ambush, e => Assert.Equal(ambush[0].Health.StartHealth, e.Health.StartHealth));
            Assert.NotEqual(1000f, ambush[0].Health.StartHealth);

            // A hit wakes a ship; sinking both completes the mission.
            ambush[0].Health.Damage(1f);
            Assert.False(ambush[0].Pause);
            Assert.True(ambush[1].Pause);
            foreach (Enemy e in ambush)
            {
                // Damage of 1e6 sinks each ship in turn, with a frame after each sinking.
                e.Health.Damage(1e6f);
                EngineHost.Frame();
            }
            Assert.Equal(1, done);

            // A story mission whose objective names its own targets (no ambush group) starts too.
            GameObject plainGo = Inactive("PlainStoryMission");
            StoryMission plain = plainGo.AddComponent<StoryMission>();
            ObjectiveConditionData sink = Condition(ConditionType.DestroyTargets);
            // MissionDestructibles is put on the enemy itself, and RequiredTargets 1 asks for that
            // one target.
            sink.Destructibles = new[] { SpawnEnemy(new Vector3(0f, 0f, 600f)).gameObject.AddComponent<MissionDestructibles>() };
            sink.RequiredTargets = 1;
            SetField(plain, "Objectives", new List<MissionObjective> { Objective("Sink it", sink) });
            SetField(plain, "GlobalConditions", new List<ObjectiveConditionData>());
            plainGo.SetActive(true);
            EngineHost.Frames(2);
            Assert.True(plain.IsActive);
        }
        finally
        {
            EventManager.OnPreMissionComplete -= onDone;
        }
    }

    // ---- J7.13 ----

    [Fact]
    public void J7_13_FindAHiddenTreasure()
    {
        // Treasure_2 is both the current treasure and an active map, so collecting it can move it
        // from active to collected; Dispose sets the current treasure back.
        PlayerData.CurrentTreasureID = TreasureID.Treasure_2;
        Account.Instance.ActiveTreasureMaps.Property.Add(TreasureID.Treasure_2);
        Player player = SpawnPlayer(Vector3.zero);

        GameObject ui = Inactive("TreasureHud");
        HiddenTreasureMission hunt = ui.AddComponent<HiddenTreasureMission>();
        hunt.ShowTreasureUI = Child("Collect", ui.transform);
        hunt.TreasureMapObject = Child("Map", ui.transform);
        hunt.TreasureMapObject.SetActive(false);
        hunt.TreasureMapImage = hunt.TreasureMapObject.AddComponent<Image>();
        hunt.BarClose = Child("BarClose", ui.transform);
        hunt.BarMedium = Child("BarMedium", ui.transform);
        hunt.BarFar = Child("BarFar", ui.transform);
        hunt.ShipClose = Child("ShipClose", ui.transform);
        hunt.ShipMedium = Child("ShipMedium", ui.transform);
        hunt.ShipFar = Child("ShipFar", ui.transform);
        // AudioClip.Create with 100 samples, one channel at 100 Hz and no streaming gives a
        // one-second clip for each ping.
        hunt.MediumFarSound = AudioClip.Create("Ping", 100, 1, 100, false);
        hunt.CloseSound = AudioClip.Create("PingClose", 100, 1, 100, false);

        GameObject spot = Inactive("Treasure");
        spot.transform.position = new Vector3(0f, 0f, 1000f);
        spot.AddComponent<SphereCollider>().isTrigger = true;
        TriggerObject trigger = spot.AddComponent<TriggerObject>();
        TreasureObjectMission marker = spot.AddComponent<TreasureObjectMission>();
        // The private RendererGroup type is fetched by reflection to build an empty array; with
        // the empty transform array the marker has nothing to fade or turn.
        SetField(marker, "fadeRenderers", Array.CreateInstance(typeof(TreasureObjectMission).GetNestedType("RendererGroup", System.Reflection.BindingFlags.NonPublic), 0));
        SetField(marker, "faceCameraTransforms", new Transform[0]);
        spot.SetActive(true);
        ui.SetActive(true);
        EngineHost.Frames(3);

        // The map shows, and the pings tell how far the treasure is.
        Assert.True(hunt.TreasureMapObject.activeSelf);
        Assert.True(hunt.ShipFar.activeSelf);
        player.transform.position = new Vector3(0f, 0f, 500f);
        EngineHost.Frame();
        Assert.True(hunt.ShipMedium.activeSelf);
        Assert.False(hunt.ShipFar.activeSelf);
        player.transform.position = new Vector3(0f, 0f, 900f);
        EngineHost.Frame();
        Assert.True(hunt.ShipClose.activeSelf);
        Assert.True(hunt.BarClose.activeSelf && hunt.BarMedium.activeSelf && hunt.BarFar.activeSelf);

        // Over the spot the collect button shows; collecting it ends the mission with the map used up.
        int complete = 0;
        MissionEvents.Event onComplete = () => complete++;
        MissionEvents.OnMissionComplete += onComplete;
        try
        {
            spot.SendMessage("OnTriggerEnter", player.GetComponentInChildren<BoxCollider>());
            Assert.True(hunt.ShowTreasureUI.activeSelf);
            hunt.OnCollectTreasure();
            Assert.Equal(1, complete);
            Assert.Contains(TreasureID.Treasure_2, Account.Instance.CollectedTreasures.Property);
            Assert.DoesNotContain(TreasureID.Treasure_2, Account.Instance.ActiveTreasureMaps.Property);
        }
        finally
        {
            MissionEvents.OnMissionComplete -= onComplete;
        }
    }

    private static InventorySlot RewardCard(string name, Transform parent)
    {
        GameObject go = Child(name, parent);
        InventorySlot slot = go.AddComponent<InventorySlot>();
        slot.Spritefield = Child("Icon", go.transform).AddComponent<Image>();
        slot.AmountText = Child("Amount", go.transform).AddComponent<Text>();
        go.SetActive(false);
        return slot;
    }

    [Fact]
    public void J7_13_TreasureRewardsWithAFullHold()
    {
        PlayerData.CurrentTreasureID = TreasureID.Treasure_1;
        Account account = Account.Instance;
        TreasureData treasure = Database.Instance.GetTreasureQuest(TreasureID.Treasure_1).TreasureData;
        // The iron reward is read from the treasure data so the overflow check follows whatever
        // amount it holds.
        int ironReward = (int)Array.Find(treasure.Rewards, r => r.Type == ItemType.Iron).Amount;
        // The hold has room for only 5 more iron.
        int space;
        // InventoryHasSpace reports the room left for iron; adding all but 5 of it leaves the hold
        // short of the reward.
        account.InventoryHasSpace(InventoryType.ShipInventory, ItemType.Iron, 100000, out space);
        account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Iron, space - 5));
        int gold = account.HardCurrency;
        int piles = account.DeathInventoryPileCount;

        GameObject go = Inactive("TreasureFinish");
        TreasureFinishUI screen = go.AddComponent<TreasureFinishUI>();
        screen.ItemRequirementText = Label("Requirement", go.transform);
        screen.Items = new[] { RewardCard("Gold", go.transform), RewardCard("Goods", go.transform) };
        go.SetActive(true);
        // 4.5 s lets the finish screen play through paying out its rewards.
        EngineHost.RunFor(4.5f);

        // Gold paid, both cards shown; what did not fit is left in a pile on the sea.
        Assert.Equal(gold + 1000, account.HardCurrency);
        Assert.True(screen.Items[1].gameObject.activeSelf);
        Assert.Equal(piles + 1, account.DeathInventoryPileCount);
        // Overflow example: with a reward of 20 iron, 5 fit and 15 go to the new pile, read as the
        // first item at index piles.
        Assert.Equal(ironReward - 5, (int)account.DeathPilePosition(piles).Inventory[0].Amount);
        // The treasure's reward itself is unchanged.
        Assert.Equal(ironReward, (int)Array.Find(treasure.Rewards, r => r.Type == ItemType.Iron).Amount);
    }

    // ---- J7.14 ----

    private static MissionFinishUI.StatsBar Bar(string name, Transform parent)
    {
        MissionFinishUI.StatsBar bar = new MissionFinishUI.StatsBar();
        bar.CashText = Label(name + "Cash", parent);
        bar.GoldText = Label(name + "Gold", parent);
        return bar;
    }

    private MissionFinishUI BuildFinishScreen(MissionFinishUI.eFailType result)
    {
        // Named from the result, such as CompleteScreen, and left inactive so FailType is set
        // before the screen wakes.
        GameObject go = Inactive(result + "Screen");
        MissionFinishUI screen = go.AddComponent<MissionFinishUI>();
        screen.FailType = result;
        screen.CurrentCurrency = Bar("Current", go.transform);
        screen.Reward = Bar("Reward", go.transform);
        screen.CrewLost = Bar("CrewLost", go.transform);
        screen.LootBar = Child("LootBar", go.transform);
        screen.MissionStats = Child("Stats", go.transform);
        return screen;
    }

    [Fact]
    public void J7_14_CollectTheResultsAndSailHome()
    {
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        new GameObject("GameManager").AddComponent<GameManager>();
        Player player = SpawnPlayer(Vector3.zero);
        Account account = Account.Instance;
        int gold = account.HardCurrency;
        int xp = account.Experience;
        // Gold, experience, difficulty and crew are read before the screen so each change can be
        // measured.
        float difficulty = account.DynamicDifficulty;
        int crew = player.ShipSaveStats.CurrentCrew;

        // The battle was won with the hull at half strength.
        PlayerHealth health = player.GetComponent<PlayerHealth>();
        // Half the hull is set before the screen wakes, which gives the health modifier of 0.5
        // checked below.
        health.SetHealth(health.StartHealth / 2f);
        MissionFinishUI screen = BuildFinishScreen(MissionFinishUI.eFailType.Complete);
        // Activating the screen is what applies the results.
        screen.gameObject.SetActive(true);

        int reward = (int)PlayerData.CurrentEnemy.GoldReward.Amount;
        Assert.Equal(gold + reward, account.HardCurrency);
        Assert.Equal("+" + reward, screen.Reward.CashText.text);
        Assert.Equal(account.HardCurrency.ToString(), screen.CurrentCurrency.CashText.text);
        // Experience may roll over into a level, so either a rise in experience or a level above 0
        // passes.
        Assert.True(account.Experience > xp || account.Level > 0);
        // A win raises dynamic difficulty by one third; the next test shows a loss lowering it by
        // one third.
        Assert.Equal(difficulty + 1f / 3f, account.DynamicDifficulty, 4);
        Assert.Equal(0.5f, PlayerData.GetHealthModifier(), 3);
        Assert.True(player.ShipSaveStats.CurrentCrew < crew);
        Assert.Equal((crew - player.ShipSaveStats.CurrentCrew).ToString(), screen.CrewLost.CashText.text);
        // The finish screen leaves the game paused at time scale 0.
        Assert.Equal(0f, Time.timeScale);

        // Back to port.
        screen.GoToPort();
        EngineHost.Frames(5);
        Assert.True(SceneManager.GetSceneByName("Hub").isLoaded);
    }

    [Fact]
    public void J7_14_ALostBattleLeavesTheShipBattered()
    {
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        new GameObject("GameManager").AddComponent<GameManager>();
        Player player = SpawnPlayer(Vector3.zero);
        // Difficulty set to 1 so the loss shows up as 1 - 1/3.
        Account.Instance.DynamicDifficulty = 1f;
        int gold = Account.Instance.HardCurrency;

        MissionFinishUI screen = BuildFinishScreen(MissionFinishUI.eFailType.Failed);
        screen.gameObject.SetActive(true);
        Assert.Equal(gold, Account.Instance.HardCurrency);
        Assert.Equal(1f - 1f / 3f, Account.Instance.DynamicDifficulty, 4);
        // A loss sets the health modifier to 0.1 although the hull was never damaged in this test.
        Assert.Equal(0.1f, PlayerData.GetHealthModifier(), 3);
        Assert.False(screen.LootBar.activeSelf);
    }

    // ---- J7.15 ----

    [Fact]
    public void J7_15_AbandonTheBattleForABribe()
    {
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        // 1000 gold makes the tenth 100: the cost reads -100 and paying leaves 900.
        Account.Instance.HardCurrency = 1000;
        ObjectiveConditionData clock = Condition(ConditionType.TimeLimit);
        // A 600 s limit with success on zero keeps the mission running for the whole test.
        clock.TimeLimit = 600f;
        clock.SuccessOnZero = true;
        BuildMission(new List<ObjectiveConditionData>(), Objective("Hold out", clock));
        EngineHost.Frame();

        // The abandon-battle menu and the HUD's quit button.
        GameObject menus = Inactive("Menus");
        WelbeVel.UI.MenuManager menuManager = menus.AddComponent<WelbeVel.UI.MenuManager>();
        WelbeVel.UI.MenuInfo info = new WelbeVel.UI.MenuInfo();
        info.Name = "AbandonBattle";
        info.MenuRect = new GameObject("AbandonBattle", typeof(RectTransform)).GetComponent<RectTransform>();
        info.MenuRect.SetParent(menus.transform, false);
        // The menu starts hidden, so seeing it shown proves the quit button opened it.
        info.MenuRect.gameObject.SetActive(false);
        AbandonBattleUI abandon = info.MenuRect.gameObject.AddComponent<AbandonBattleUI>();
        abandon.BribeCostText = new[] { Label("Cost", info.MenuRect) };
        abandon.PayLeaveAreaButton = Button("PayAndLeave", info.MenuRect);
        abandon.FreeLeaveAreaButton = Button("LeaveFree", info.MenuRect);
        abandon.RemoveBribeButton = Button("WatchVideo", info.MenuRect);
        menuManager.Menus = new[] { info };
        menus.SetActive(true);

        GameObject quitGo = Inactive("Quit");
        quitGo.AddComponent<UIButton>();
        MissionQuitButton quit = quitGo.AddComponent<MissionQuitButton>();
        quitGo.SetActive(true);
        // The player spawns after the quit button has woken, and the button must still be shown.
        SpawnPlayer(Vector3.zero);
        Assert.True(quitGo.activeSelf);

        // Quitting mid-mission asks for a bribe of a tenth of the gold.
        quitGo.GetComponent<UIButton>().OnPointerClick(null);
        Assert.True(info.MenuRect.gameObject.activeSelf);
        Assert.Equal("-100", abandon.BribeCostText[0].text);
        Assert.True(abandon.PayLeaveAreaButton.gameObject.activeSelf);
        // Only the paid leave button is offered here.
        Assert.False(abandon.FreeLeaveAreaButton.gameObject.activeSelf);

        // Paying it leaves for the sea map.
        abandon.PayLeaveAreaButton.OnPointerClick(null);
        Assert.Equal(900, Account.Instance.HardCurrency);
        EngineHost.Frames(5);
        Assert.True(SceneManager.GetSceneByName("MissionMap").isLoaded);
    }

    // ---- J7.16 ----

    private static EndlessManager.EndlessEnemy Wave(ShipType type, int startLevel, int weight)
    {
        EndlessManager.EndlessEnemy e = new EndlessManager.EndlessEnemy();
        e.Type = type;
        e.StartLevel = startLevel;
        e.Weight = weight;
        return e;
    }

    [Fact]
    public void J7_16_PlayEndlessWaves()
    {
        new GameObject("GameStats").AddComponent<GameStats>();
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        new GameObject("GameManager").AddComponent<GameManager>().EnemyDestroyedEffect = Prefab("Explosion");
        GameObject ads = Inactive("Ads");
        // The ad handler's private preload flag is set by name before the object wakes.
        SetField(ads.AddComponent<AdMobHandler>(), "shouldPreloadRewardedVideo", true);
        ads.SetActive(true);
        GameObject menus = Inactive("Menus");
        WelbeVel.UI.MenuManager menuManager = menus.AddComponent<WelbeVel.UI.MenuManager>();
        // Menus built as WaveComplete, EmergencyRepair and EndofEndless, in that order, so
        // Menus[1] is the repair menu.
        menuManager.Menus = new[] { "WaveComplete", "EmergencyRepair", "EndofEndless" }.Select(n =>
        {
            WelbeVel.UI.MenuInfo m = new WelbeVel.UI.MenuInfo();
            m.Name = n;
            m.MenuRect = new GameObject(n, typeof(RectTransform)).GetComponent<RectTransform>();
            m.MenuRect.SetParent(menus.transform, false);
            return m;
        }).ToArray();
        EmergencyRepair repair = menuManager.Menus[1].MenuRect.gameObject.AddComponent<EmergencyRepair>();
        menus.SetActive(true);

        // The endless result animation scenes: the clear or fail animation plays when the wave ends.
        GameObject results = Inactive("EndlessAnimations");
        MissionFinishEvents finish = results.AddComponent<MissionFinishEvents>();
        finish.enableOnMissionComplete = new[] { Child("ClearAnimation", results.transform) };
        finish.enableOnMissionFail = new[] { Child("FailAnimation", results.transform) };
        // One empty array is shared by both disable lists.
        finish.disableOnMissionComplete = finish.disableOnMissionFail = new GameObject[0];
        results.SetActive(true);

        GameObject enemy = Prefab("EndlessEnemy");
        enemy.tag = "Enemy";
        enemy.AddComponent<Rigidbody>();
        enemy.AddComponent<EnemyHealth>().StartHealth = 100f;
        enemy.AddComponent<ShipDeath>();
        enemy.AddComponent<Enemy>();
        enemy.AddComponent<EndlessAI>();

        GameObject spawnPoint = PlayerSpawnPoint(Vector3.zero);
        GameObject go = Inactive("Endless");
        EndlessManager endless = go.AddComponent<EndlessManager>();
        // The budget starts at 3 and grows by 2 per wave, stats grow by 15 per wave, and a boss
        // comes every fifth wave.
        endless.StartWeight = 3f;
        endless.WeightIncreasePerLevel = 2f;
        endless.StatsIncreasePerLevel = 15;
        endless.BossSpawnInterval = 5;
        endless.EnemyPrefab = enemy;
        endless.Enemies.Add(Wave(ShipType.Erie, 1, 1));
        endless.Enemies.Add(Wave(ShipType.Gearing, 1, 2));
        // Nicholas, weight 3, starts at level 5, so the early waves draw only Erie and Gearing.
        endless.Enemies.Add(Wave(ShipType.Nicholas, 5, 3));
        for (int i = 0; i < 2; i++)
        {
            Transform sp = Child("Spawn" + i, go.transform).transform;
            // Spawns sit 1500 either side of the player's origin along x.
            sp.position = new Vector3(1500f * (i == 0 ? 1f : -1f), 0f, 0f);
            endless.Spawns.Add(sp);
        }
        // The player spawn point wakes before the manager, so the player exists when the first
        // wave starts.
        spawnPoint.SetActive(true);
        go.SetActive(true);
        EngineHost.Frames(2);

        // Wave 1 fills a budget of 3: a Gearing (2) and an Erie (1).
        EndlessAI[] first = UnityEngine.Object.FindObjectsOfType<EndlessAI>();
        Assert.Equal(1, endless.CurrentWave);
        Assert.Equal(new[] { ShipType.Erie, ShipType.Gearing }, first.Select(a => a.GetComponent<Enemy>().ShipType).OrderBy(t => t));

        int cleared = 0;
        EventManager.GenericDelegate<int> onClear = w => cleared = w;
        EventManager.OnWaveClear += onClear;
        try
        {
            foreach (EndlessAI ai in first)
            {
                // Each of the first wave's ships takes 1000 damage, well above its 100 health.
                ai.GetComponent<Health>().Damage(1000f);
            }
            Assert.Equal(1, cleared);
            Assert.Equal(75 + 25, endless.CurrentWaveStats.WaveRewardsSoft);

            // The clear animation plays; its end (an animation event) opens the wave-complete menu; "next wave" starts wave 2.
            Assert.True(finish.enableOnMissionComplete[0].activeSelf);
            finish.WaveClearAnimationFinished();
            Assert.Equal("WaveComplete", menuManager.CurrentMenu.Name);
            endless.LoadNextWave();
            EngineHost.Frames(2);
            Assert.Equal(2, endless.CurrentWave);
            EndlessAI[] second = UnityEngine.Object.FindObjectsOfType<EndlessAI>();
            // Wave 2's budget is 3 + 2 = 5, which the test expects to be filled by three ships.
            Assert.Equal(3, second.Length);
            // Each wave makes the enemies 15 % stronger.
            Assert.All(second, a => Assert.Equal(115f, a.GetComponent<Health>().StartHealth, 3));

            // Sunk once: a watched video repairs the ship and the wave starts again.
            PlayerHealth hull = UnityEngine.Object.FindObjectOfType<PlayerHealth>();
            hull.Damage(hull.StartHealth);
            Assert.Equal("EmergencyRepair", menuManager.CurrentMenu.Name);
            // The next ad video is marked completed, so WatchAd counts as a watched video.
            GoogleMobileAds.Api.AdStandIn.CompleteNextVideo = true;
            repair.WatchAd();
            EngineHost.Frames(2);
            Assert.True(hull.IsAlive());
            Assert.Equal(hull.StartHealth, hull.CurrentHealth);
            // The wave starts again with its three ships.
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<EndlessAI>().Length);

            // Sunk again, the run ends: the fail animation plays, then the end-of-endless menu opens.
            hull.Damage(hull.StartHealth);
            Assert.True(finish.enableOnMissionFail[0].activeSelf);
            finish.WaveFailAnimationFinished();
            Assert.Equal("EndofEndless", menuManager.CurrentMenu.Name);
        }
        finally
        {
            EventManager.OnWaveClear -= onClear;
        }
    }

    // ---- J7.17 ----

    [Fact]
    public void J7_17_RunTheMatch()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        Player player = SpawnPlayer(Vector3.zero);
        Enemy enemy = SpawnEnemy(new Vector3(0f, 0f, 200f));
        GameObject touch;
        InputManager input = BuildControls(out touch);

        // The behaviour trees see the two sides.
        BehaviorDesigner.Runtime.GlobalVariables globals = BehaviorDesigner.Runtime.GlobalVariables.Instance;
        // The lists are read from Behavior Designer's global variables by name: the enemy under
        // EnemyList, the player under AllyList.
        Assert.Contains(enemy.gameObject, ((BehaviorDesigner.Runtime.SharedGameObjectList)globals.GetVariable("EnemyList")).Value);
        Assert.Contains(player.gameObject, ((BehaviorDesigner.Runtime.SharedGameObjectList)globals.GetVariable("AllyList")).Value);

        // Pause and resume.
        input.ToggleFreezeGame(true);
        Assert.Equal(0f, Time.timeScale);
        input.ToggleFreezeGame(false);
        Assert.Equal(1f, Time.timeScale);

        // The emergency repair (after its video) restores the hull and a tenth of the crew.
        PlayerHealth health = player.GetComponent<PlayerHealth>();
        health.TakeDamage(health.StartHealth / 2f, ProjectileType.Cannonball);
        // Scatter damage equal to the whole current crew comes on top of the hull damage before
        // the repair.
        health.TakeDamage(health.CurrentCrew, ProjectileType.Scatter);
        EventManager.EmergencyRepairShip();
        Assert.Equal(health.StartHealth, health.CurrentHealth);
        // The crew comes back as an integer tenth: a starting crew of 45 expects 4.
        Assert.Equal(health.StartCrew / 10, (int)health.CurrentCrew);
    }

    // ---- J7.18 ----

    [Fact]
    public void J7_18_BossBarAndBattleTotals()
    {
        GameObject stats = new GameObject("GameStats");
        GameStats totals = stats.AddComponent<GameStats>();
        GameObject hud = Inactive("BossBar");
        BossSliderUI bar = hud.AddComponent<BossSliderUI>();
        bar.HideObject = Child("Bar", hud.transform);
        bar.BossSlider = bar.HideObject.AddComponent<Image>();
        bar.BossName = Child("Name", bar.HideObject.transform).AddComponent<Text>();
        hud.SetActive(true);
        Player player = SpawnPlayer(Vector3.zero);
        // A boss with 400 health: 100 damage leaves 300, a fill of 0.75.
        Enemy boss = SpawnEnemy(new Vector3(0f, 0f, 300f), 400f, true);
        EngineHost.Frame();

        // The boss bar shows while the boss lives and follows its hull.
        Assert.True(bar.HideObject.activeSelf);
        Assert.Equal("Enemy Boss: Erie", bar.BossName.text);
        boss.Health.Damage(100f);
        EngineHost.Frame();
        Assert.Equal(0.75f, bar.BossSlider.fillAmount, 3);
        Assert.True(bar.HideObject.activeSelf);
        boss.Health.Damage(1000f);
        EngineHost.Frame();
        // The bar hides once the boss has taken far more damage than it had health left.
        Assert.False(bar.HideObject.activeSelf);

        // Totals: picked-up gold and cash, and the damage the ship has taken.
        EventManager.Pickup(PickupType.Gold, 5f);
        EventManager.Pickup(PickupType.Cash, 120f);
        PlayerHealth health = player.GetComponent<PlayerHealth>();
        health.TakeDamage(42f, ProjectileType.Cannonball);
        Assert.Equal(5f, totals.TotalPickedUpGold);
        Assert.Equal(120f, totals.TotalPickedUpCash);
        // DamageCost is the rounded gap between start and current health, at least the 42 just
        // taken.
        Assert.Equal(Mathf.RoundToInt(health.StartHealth - health.CurrentHealth), totals.DamageCost);
        Assert.True(totals.DamageCost >= 42);
    }

    // ---- J7.19 ----

    [Fact]
    public void J7_19_AWhirlpoolPullsAndGrindsTheShip()
    {
        Player player = SpawnPlayer(Vector3.zero);
        GameObject pool = Inactive("WhirlPool");
        pool.transform.position = new Vector3(0f, 0f, 60f);
        // A trigger of radius 100 around a point 60 ahead, so the ship at the origin is inside it.
        pool.AddComponent<SphereCollider>().radius = 100f;
        WhirlPool whirl = pool.AddComponent<WhirlPool>();
        whirl.DamagePerSecond = 0.075f;
        whirl.whirlPool = Child("Vortex", pool.transform);
        pool.SetActive(true);
        EngineHost.Frame();

        PlayerHealth health = player.GetComponent<PlayerHealth>();
        float before = health.CurrentHealth;
        float distance = Vector3.Distance(player.transform.position, pool.transform.position);
        pool.SendMessage("OnTriggerEnter", player.GetComponentInChildren<BoxCollider>());
        // Flotsam drifting in and out of the vortex does not let the ship go.
        BoxCollider flotsam = new GameObject("Flotsam").AddComponent<BoxCollider>();
        pool.SendMessage("OnTriggerEnter", flotsam);
        pool.SendMessage("OnTriggerExit", flotsam);
        EngineHost.RunFor(1f);

        // Drawn toward the centre, and ground down by at most the strongest pull times DamagePerSecond in a second.
        Assert.True(Vector3.Distance(player.transform.position, pool.transform.position) < distance);
        // The upper bound takes the player's speed times 0.5 times 2.2 as the strongest pull,
        // times DamagePerSecond for one second, with 5 % slack; the lower bound of 0.01 shows some
        // damage was done.
        float strongestPull = player.Speed * 0.5f * 2.2f;
        float lost = before - health.CurrentHealth;
        Assert.InRange(lost, 0.01f, strongestPull * whirl.DamagePerSecond * 1.05f);

        // Out of it, the pull stops.
        pool.SendMessage("OnTriggerExit", player.GetComponentInChildren<BoxCollider>());
        // Health is read after the exit so the next second must show no further loss.
        float after = health.CurrentHealth;
        EngineHost.RunFor(1f);
        Assert.Equal(after, health.CurrentHealth);
    }

    [Fact]
    public void J7_19_TheWorldEdgeMarkerFollowsTheShip()
    {
        Player player = SpawnPlayer(new Vector3(30f, 0f, 10f));
        GameObject edge = Inactive("WorldEdge");
        // The edge box is 20 wide and 200 long around the origin, so its line runs from z -100 to
        // 100.
        edge.AddComponent<BoxCollider>().size = new Vector3(20f, 10f, 200f);
        WorldEdge worldEdge = edge.AddComponent<WorldEdge>();
        worldEdge.PlaneLengte = 20f;
        worldEdge.WorldEdgeObj = Child("Marker", edge.transform);
        worldEdge.WorldEdgeObj.SetActive(false);
        edge.SetActive(true);

        Collider hull = player.GetComponentInChildren<BoxCollider>();
        edge.SendMessage("OnTriggerEnter", hull);
        Assert.True(worldEdge.WorldEdgeObj.activeSelf);
        edge.SendMessage("OnTriggerStay", hull);
        // Player at (30, 0, 10): the marker sits on the edge line at x 0 with the ship's z of 10.
        Assert.Equal(new Vector3(0f, 0f, 10f), worldEdge.WorldEdgeObj.transform.position);
        // The marker stays within the edge's line.
        player.transform.position = new Vector3(30f, 0f, 500f);
        edge.SendMessage("OnTriggerStay", hull);
        // At z 500 the marker stops at 90, the box's half-length of 100 less half of PlaneLengte,
        // 10.
        Assert.Equal(new Vector3(0f, 0f, 90f), worldEdge.WorldEdgeObj.transform.position);
        edge.SendMessage("OnTriggerExit", hull);
        Assert.False(worldEdge.WorldEdgeObj.activeSelf);
    }
}
