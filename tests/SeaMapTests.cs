/*
 * Exercises the sea map inside the EngineHost test engine. MapScene builds a camera, a water
 * collider, the touch panel, the player's map ship, three locations, the map UI and the MissionMap
 * with its pool of NPC ships. Objects whose components need Inspector fields are built inactive,
 * wired through Scene.SetField, then activated. Tests then play the map: Drag and Tap turn world
 * points into pointer events on the touch panel, SailTo and ChaseAnEnemy step frames until the
 * ship nears a target and then send the trigger message themselves, and assertions read
 * PlayerData, Account, the UI objects and the loaded scenes. PlayerData, QuestManager and the ad
 * flag are static and outlive a test, so Dispose puts them back.
 */
using System;
using System.Reflection;
using MissionMap;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using Xunit;
using static Scene;

/// <summary>
/// Extends GameTest, which supplies DataPath and the base Dispose that this class's Dispose calls
/// last.
/// </summary>
public class SeaMapTests : GameTest
{
    #region Scene building

    /// <summary>
    /// Because a method of the class is found before the using static import, every unqualified
    /// Child call in this class lands here and always gets a RectTransform; the generic component
    /// version is therefore always called as Scene.Child&lt;T&gt;.
    /// </summary>
    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Writes the new Text child into the button's private _text field by reflection, the way the
    /// Inspector would link it.
    /// </summary>
    static UIButton Button(string name, Transform parent)
    {
        UIButton button = Scene.Child<UIButton>(name, parent);
        SetField(button, "_text", Scene.Child<Text>("Text", button.transform));
        return button;
    }

    /// <summary>
    /// The component is added and set up while its object is inactive, so Unity runs its Awake and
    /// OnEnable only on activation, after setup has written the fields they read.
    /// </summary>
    static T Build<T>(string name, Action<T> setup) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setup(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>
    /// Gives the index of a named layer; MapScene shifts it into a one-bit mask for the ship's
    /// layer fields.
    /// </summary>
    static int Layer(string name)
    {
        return LayerMask.NameToLayer(name);
    }

    /// <summary>The sea map scene as the test builds it.</summary>
    class SeaMap
    {
        public Camera Camera;
        public MissionMapTouchPanel Panel;
        public PlayerMapShip Player;
        public MissionMap.MissionMap Map;
        public MissionMapUI UI;
        public EngageCombatUI Combat;
        public GameObject CombatPanel;
        public Text ShipLevelText;
        /// <summary>
        /// These four buttons are also written into EngineHost-built EngineCombatUI private fields
        /// in MapUI, so a Scene.Click on them reaches the same instances the engage panel holds.
        /// </summary>
        public UIButton BattleButton, EscapeButton, WatchAdButton, UnlockLootButton;
        public Text BonusAmount;
        public RectTransform MenuRoot;
        /// <summary>
        /// Settlement and Port are read back from MissionMapUI's settlementUI and portUI fields
        /// after the canvas is activated, so they are whatever that component stored there on
        /// waking.
        /// </summary>
        public SettlementUI Settlement;
        public PortUI Port;
        public MissionMapHiddenTreasureUI Treasure;
    }

    // The hull art of the Erie, which the map ships show (Database keeps art in its Prefab field),
    // and the Minekaze's entry, the NPC ship a power of 2 or 3 rolls, with the same art.
    static void ShipArt()
    {
        // The hull sits under the inactive holder; HullEntersPlayerTrigger later looks for a
        // ShipInfo under an NPC map ship and sends the BoxCollider beside it, so this hull is what
        // that lookup expects to find.
        GameObject hull = Prefab("Erie", true);
        hull.AddComponent<ShipObject>().ShipData = Database.Instance.GetShip("Erie").Data;
        hull.AddComponent<ShipInfo>();
        hull.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 30f);
        Database.Instance.GetShip("Erie").Prefab = hull;
        // MapScene calls ShipArt on every build, and each call appends another Minekaze entry to
        // Ships, all sharing the one hull.
        Database.Ship minekaze = new Database.Ship();
        minekaze.ID = "Minekaze";
        minekaze.Prefab = hull;
        Database.Instance.Ships.Add(minekaze);
    }

    // An NPC map ship prefab: body, nav agent, mesh parent with its spawn tween, and its trigger.
    static GameObject NpcShipPrefab()
    {
        // Kept under the inactive holder like every Prefab, so the prefab itself never wakes; the
        // map works from it through NPCShipPrefab.
        GameObject go = Prefab("MapShip", true);
        go.AddComponent<Rigidbody>();
        Scene.Child<NavMeshAgent>("Agent", go.transform);
        GameObject mesh = Child("Mesh", go.transform);
        // The mesh parent's DOTweenAnimation runs for half a second and is handed to the ship as
        // ShipSpawnAnim.
        DOTweenAnimation spawn = mesh.AddComponent<DOTweenAnimation>();
        spawn.duration = 0.5f;
        GameObject trigger = Child("Trigger", go.transform);
        // The NPC trigger sphere has radius 40, smaller than the player's 60.
        trigger.AddComponent<SphereCollider>().radius = 40f;
        trigger.AddComponent<TriggerObject>();
        MapShip ship = go.AddComponent<MapShip>();
        ship.AgentSpeed = 5f;
        ship.Acceleration = 2f;
        ship.RotationSpeed = 2f;
        ship.RotationMultiplier = 5f;
        ship.ShipSpawnAnim = spawn;
        // MeshParent is non-public, so it is set by reflection; SetField searches the base types
        // too, so the same name works here and on PlayerMapShip.
        SetField(ship, "MeshParent", mesh.transform);
        return go;
    }

    /// <summary>
    /// The location stays inactive until its type, ID and position are set, so MapLocation already
    /// sees them when it wakes. Place later finds these objects by name.
    /// </summary>
    static MapLocation Location(string name, LocationType type, LocationID id, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        MapLocation location = go.AddComponent<MapLocation>();
        location.LocationType = type;
        location.LocationID = id;
        go.SetActive(true);
        return location;
    }

    /// <summary>
    /// The MissionMap scene: camera above the sea, the water, the touch panel, the player's ship,
    /// two settlements and the port, the map with its pool of NPC ships, and the map UI.
    /// </summary>
    SeaMap MapScene(int npcShips = 0, Action<MissionMap.MissionMap> mapFields = null)
    {
        // The ship art must be in the Database before the map wakes and rolls its first ships.
        ShipArt();
        // The same traffic on every run: the ships' routes and rolls come from Random.
        UnityEngine.Random.InitState(15);
        SeaMap scene = new SeaMap();

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        // The camera hangs 800 units above the origin with a pitch of 90 degrees, looking straight
        // down, so Pointer maps x and z of the sea plane onto screen x and y.
        cam.transform.position = new Vector3(0f, 800f, 0f);
        cam.transform.eulerAngles = new Vector3(90f, 0f, 0f);
        scene.Camera = cam.AddComponent<Camera>();

        GameObject water = new GameObject("Water");
        // A 4000 by 4000 box on the MapWater layer, centred on the origin; the ship's WaterLayer
        // mask below is built from the same layer.
        water.layer = Layer("MapWater");
        water.AddComponent<BoxCollider>().size = new Vector3(4000f, 1f, 4000f);

        // The touch panel is not under any canvas; tests call its pointer handlers directly.
        scene.Panel = new GameObject("TouchPanel", typeof(RectTransform)).AddComponent<MissionMapTouchPanel>();

        // The player's map ship.
        GameObject start = new GameObject("DefaultLocation");
        // The ship stays inactive until every field below is set, then wakes with all of them in
        // place.
        GameObject player = new GameObject("PlayerMapShip");
        player.SetActive(false);
        player.AddComponent<Rigidbody>();
        Scene.Child<NavMeshAgent>("Agent", player.transform);
        GameObject mesh = Child("Mesh", player.transform);
        // The route line; J9_1 and the Route tests read whether it is enabled and where its first
        // point lies.
        Scene.Child<LineRenderer>("Path", player.transform).material = new Material(Shader.Find("Sprites/Default"));
        SpriteRenderer target = Scene.Child<SpriteRenderer>("Target", player.transform);
        GameObject marker = Child("Marker", player.transform);
        GameObject trigger = Child("Trigger", player.transform);
        // Radius 60. This is the only SphereCollider in the player's hierarchy, so SailTo's
        // GetComponentInChildren<SphereCollider> always finds it.
        trigger.AddComponent<SphereCollider>().radius = 60f;
        trigger.AddComponent<TriggerObject>();
        PlayerMapShip ship = player.AddComponent<PlayerMapShip>();
        ship.AgentSpeed = 20f;
        ship.Acceleration = 2f;
        ship.RotationSpeed = 2f;
        ship.RotationMultiplier = 5f;
        ship.DefaultLocation = start.transform;
        // A one-bit mask: if MapWater were layer 8, the mask would be 1 << 8 = 256.
        ship.WaterLayer = 1 << Layer("MapWater");
        ship.EnemyLayer = 1 << Layer("MapEnemy");
        SetField(ship, "MeshParent", mesh.transform);
        // targetSprite and playerMarker are private fields, set by reflection as the Inspector
        // would.
        SetField(ship, "targetSprite", target);
        SetField(ship, "playerMarker", marker.transform);
        player.SetActive(true);
        scene.Player = ship;

        // The port lies 300 units south of the origin and the settlements 300 east and west; Place
        // finds them by these names, and J9_3 expects Settlement A to carry Havanna's ID.
        Location("Port", LocationType.Hub, LocationID.Hub, new Vector3(0f, 0f, -300f));
        Location("Settlement A", LocationType.Settlement, LocationID.Settlement_Havanna, new Vector3(300f, 0f, 0f));
        Location("Settlement B", LocationType.Settlement, LocationID.Settlement_Nassau, new Vector3(-300f, 0f, 0f));

        // The UI canvas is built and activated before the MissionMap object, so it is awake by the
        // time the map wakes.
        scene.UI = MapUI(scene);

        GameObject mapObject = new GameObject("MissionMap");
        mapObject.SetActive(false);
        scene.Map = mapObject.AddComponent<MissionMap.MissionMap>();
        scene.Map.NPCShipPrefab = NpcShipPrefab();
        // Worked example: MapScene(15) gives maxShips 15 and initialShipSpawns 10, the ten J9_7
        // counts at start; MapScene(1) gives 1 and 1; the default 0 gives no NPC ships.
        SetField(scene.Map, "maxShips", npcShips);
        SetField(scene.Map, "initialShipSpawns", Math.Min(npcShips, 10));
        // mapFields runs while the map is still inactive, so extra fields such as DeathPilePrefab
        // or TreasureLocations are in place before it wakes.
        if (mapFields != null)
        {
            mapFields(scene.Map);
        }
        mapObject.SetActive(true);

        // Two frames let the new objects run Start and a first update before any test looks at
        // them.
        EngineHost.Frames(2);
        return scene;
    }

    // The map's canvas: the menu root with the shop frame, settlement and port panels, and the
    // combat, main quest and treasure panels.
    MissionMapUI MapUI(SeaMap scene)
    {
        // The canvas stays inactive until every panel is wired, so all its components wake
        // together at the end of MapUI.
        GameObject canvas = new GameObject("MapCanvas", typeof(RectTransform));
        canvas.SetActive(false);

        RectTransform root = Scene.Child<RectTransform>("MenuRoot", canvas.transform);
        // The shop menu and its upgrade child start inactive; the shop component becomes
        // MissionMapUI's ShopMenu and menuParent its UIMenuParent.
        GameObject shopObject = Child("ShopMenu", root);
        shopObject.SetActive(false);
        WelbeVel.Hub.ShopMenuUI shop = shopObject.AddComponent<WelbeVel.Hub.ShopMenuUI>();
        shop.CloseButton = Button("Close", shopObject.transform);
        GameObject upgrade = Child("Upgrade", shopObject.transform);
        upgrade.SetActive(false);
        shop.HubMenuUpgrade = upgrade.AddComponent<WelbeVel.Hub.HubMenuUpgrade>();
        shopObject.AddComponent<DOTweenAnimation>();
        RectTransform menuParent = Scene.Child<RectTransform>("Menus", shopObject.transform);

        // Settlement and port panels are prefabs under the inactive holder and are given to
        // MissionMapUI as SettlementUIPrefab and PortUIPrefab.
        GameObject settlement = Prefab("SettlementUI", true);
        settlement.AddComponent<SettlementUI>();
        // J9_3 reads this ActiveQuests child's LocationID from the settlement panel the map opens.
        Scene.Child<ActiveQuests>("Quests", settlement.transform);
        GameObject port = Prefab("PortUI", true);
        port.AddComponent<PortUI>().ButtonEnterPort = Button("EnterPort", port.transform);

        // Engage combat panel.
        GameObject combatObject = Child("EngageCombat", canvas.transform);
        GameObject panel = Child("Panel", combatObject.transform);
        panel.SetActive(false);
        GameObject combatInfo = Child("Info", combatObject.transform);
        // Loot entry prefab with icon, amount text and a quest-requirement child, given to the
        // combat panel as LootPrefab.
        GameObject loot = Prefab("Loot", true);
        LootUI lootUI = loot.AddComponent<LootUI>();
        lootUI.Icon = Scene.Child<Image>("Icon", loot.transform);
        lootUI.Amount = Scene.Child<Text>("Amount", loot.transform);
        lootUI.QuestRequirement = Child("Quest", loot.transform);
        EngageCombatUI combat = combatObject.AddComponent<EngageCombatUI>();
        scene.BattleButton = Button("Battle", panel.transform);
        scene.EscapeButton = Button("Escape", panel.transform);
        scene.WatchAdButton = Button("WatchAdToEscape", panel.transform);
        scene.UnlockLootButton = Button("UnlockLoot", panel.transform);
        scene.ShipLevelText = Scene.Child<Text>("Level", panel.transform);
        scene.BonusAmount = Scene.Child<Text>("Bonus", panel.transform);
        SetField(combat, "BattleButton", scene.BattleButton);
        SetField(combat, "EscapeButton", scene.EscapeButton);
        SetField(combat, "WatchAdToEscapeButton", scene.WatchAdButton);
        SetField(combat, "UnlockLootButton", scene.UnlockLootButton);
        SetField(combat, "UnlockLootDisabled", Child("UnlockLootDisabled", panel.transform));
        // An empty array: no glow objects for the unlock-loot button.
        SetField(combat, "UnlockLootGlow", new GameObject[0]);
        SetField(combat, "ShipNameText", Scene.Child<Text>("Name", panel.transform));
        SetField(combat, "ShipLevelText", scene.ShipLevelText);
        SetField(combat, "CrewCountText", Scene.Child<Text>("Crew", panel.transform));
        SetField(combat, "BonusAmount", scene.BonusAmount);
        SetField(combat, "FactionIcon", Scene.Child<Image>("Faction", panel.transform));
        SetField(combat, "CrewSlider", Scene.Child<Image>("CrewSlider", panel.transform));
        SetField(combat, "UnlockedLootIcon", Scene.Child<Image>("BonusIcon", panel.transform));
        SetField(combat, "BonusGlow", Scene.Child<Image>("BonusGlow", panel.transform));
        // A default Gradient, so the crew colour comes from an unconfigured gradient.
        SetField(combat, "CrewGradient", new Gradient());
        SetField(combat, "EngageCombatPanel", panel);
        SetField(combat, "CombatInfo", combatInfo);
        SetField(combat, "LootPrefab", loot);
        SetField(combat, "LootContentParent", Scene.Child<RectTransform>("Loot", panel.transform));

        // Main quest panel.
        GameObject questObject = Child("MainQuest", canvas.transform);
        // The main quest briefing; J9_8 reads MainQuestPanel, QuestNameText and BattleButton back
        // through Field.
        StartMainQuestUI quest = questObject.AddComponent<StartMainQuestUI>();
        SetField(quest, "EscapeButton", Button("Escape", questObject.transform));
        SetField(quest, "BattleButton", Button("Battle", questObject.transform));
        SetField(quest, "QuestNameText", Scene.Child<Text>("Name", questObject.transform));
        SetField(quest, "QuestDescriptionText", Scene.Child<Text>("Description", questObject.transform));
        SetField(quest, "MainQuestPanel", Child("Panel", questObject.transform));
        SetField(quest, "QuestInfo", Child("QuestInfo", questObject.transform));
        SetField(quest, "CombatInfo", Child("CombatInfo", questObject.transform));
        quest.ShipImage = Child("ShipImage", questObject.transform);

        // The floating ship info panels.
        GameObject info = Prefab("ShipInfoPanel", true);
        info.AddComponent<CanvasGroup>();
        MissionMapShipInfoUI infoUI = info.AddComponent<MissionMapShipInfoUI>();
        infoUI.LevelText = Scene.Child<Text>("Level", info.transform);
        infoUI.CrewBar = Scene.Child<Image>("CrewBar", info.transform);
        infoUI.CargoText = Scene.Child<Text>("Cargo", info.transform);
        infoUI.CargoQuestRequirement = Scene.Child<Image>("CargoQuest", info.transform);
        infoUI.FactionImage = Scene.Child<Image>("Faction", info.transform);
        infoUI.FactionQuestRequirement = Scene.Child<Image>("FactionQuest", info.transform);
        infoUI.CrewGradient = new Gradient();
        // RotationGroups gets an empty array, so there are no groups to rotate.
        SetField(infoUI, "RotationGroups", new RectTransform[0]);
        Scene.Child<MissionMapShipInfo>("ShipInfo", canvas.transform).ShipInfoPrefab = info;

        // Combat_StartsOnlyAfterTheEnemyStaysInRange reads this bar's fillAmount and the colour of
        // its one icon.
        CombatTimer timer = Scene.Child<CombatTimer>("CombatTimer", canvas.transform);
        timer.combatTimerBar = Scene.Child<Image>("Bar", timer.transform);
        timer.combatIcons = new[] { Scene.Child<Image>("Swords", timer.transform) };

        GameObject treasureObject = Child("HiddenTreasure", canvas.transform);
        scene.Treasure = TreasureUI(treasureObject);

        // MissionMapUI is added last, after every piece it points to exists, and only then is the
        // canvas activated.
        MissionMapUI ui = canvas.AddComponent<MissionMapUI>();
        SetField(ui, "UIMenuRoot", root);
        SetField(ui, "ShopMenu", shop);
        SetField(ui, "UIMenuParent", menuParent);
        SetField(ui, "SettlementUIPrefab", settlement);
        SetField(ui, "PortUIPrefab", port);
        SetField(ui, "engageCombatUI", combat);
        SetField(ui, "mainQuestUI", quest);
        SetField(ui, "hiddenTreasureUI", scene.Treasure);
        SetField(ui, "closeMenuButton", Button("CloseMenu", canvas.transform));
        canvas.SetActive(true);

        scene.Combat = combat;
        scene.CombatPanel = panel;
        scene.MenuRoot = root;
        // Read after activation, since these fields are filled by MissionMapUI itself rather than
        // by the test.
        scene.Settlement = Field<SettlementUI>(ui, "settlementUI");
        scene.Port = Field<PortUI>(ui, "portUI");
        return ui;
    }

    /// <summary>
    /// The Decline button goes into EscapeButton and Accept into BattleButton; the treasure panel
    /// starts hidden, and J9_9 checks it opens on arrival.
    /// </summary>
    static MissionMapHiddenTreasureUI TreasureUI(GameObject go)
    {
        MissionMapHiddenTreasureUI ui = go.AddComponent<MissionMapHiddenTreasureUI>();
        SetField(ui, "EscapeButton", Button("Decline", go.transform));
        SetField(ui, "BattleButton", Button("Accept", go.transform));
        GameObject panel = Child("Panel", go.transform);
        panel.SetActive(false);
        SetField(ui, "TreasurePanel", panel);
        SetField(ui, "TreasureInfo", Child("Info", go.transform));
        SetField(ui, "CombatInfo", Child("CombatInfo", go.transform));
        SetField(ui, "TreasureDescription", Scene.Child<Text>("Description", go.transform));
        return ui;
    }

    // What the touch panel hands on for a finger on the screen point over a world point.
    PointerEventData Pointer(SeaMap scene, Vector3 world)
    {
        // No EventSystem is given and only the position is set, so delta stays zero unless a test
        // sets it.
        PointerEventData data = new PointerEventData(null);
        // The depth in z is dropped. The origin, straight below the camera, lands on the centre of
        // the screen.
        Vector3 screen = scene.Camera.WorldToScreenPoint(world);
        data.position = new Vector2(screen.x, screen.y);
        return data;
    }

    // A finger put down on one point, drawn across the sea to another and lifted there.
    void Drag(SeaMap scene, Vector3 from, Vector3 to)
    {
        // One down, six drags at fractions 0, 0.2, 0.4, 0.6, 0.8 and 1 of the way, then an up.
        // From the origin to (150, 0, 200), the drag with i = 2 is at (60, 0, 80).
        scene.Panel.OnPointerDown(Pointer(scene, from));
        for (int i = 0; i <= 5; i++)
        {
            scene.Panel.OnDrag(Pointer(scene, Vector3.Lerp(from, to, i / 5f)));
        }
        scene.Panel.OnPointerUp(Pointer(scene, to));
    }

    /// <summary>
    /// Down and up on one point with no drag between; tests use it to pick ships, places and
    /// treasure, and to make the camera follow the ship again.
    /// </summary>
    void Tap(SeaMap scene, Vector3 world)
    {
        scene.Panel.OnPointerDown(Pointer(scene, world));
        scene.Panel.OnPointerUp(Pointer(scene, world));
    }

    #endregion

    public override void Dispose()
    {
        // Resets the engine host against the test's data path before the static fields below are
        // cleared.
        EngineHost.Reset(DataPath);
        PlayerData.LocationSet.Property = false;
        PlayerData.MapRotation = Vector3.zero;
        PlayerData.BonusLoot = null;
        PlayerData.CurrentTreasureID = default(TreasureID);
        GoogleMobileAds.Api.AdStandIn.CompleteNextVideo = false;
        // The map's UI initialised the quest manager (static): leave it as it was.
        ((System.Collections.IList)QuestManager.Quests).Clear();
        // The static TotalQuestsCount is set back to zero through reflection.
        typeof(QuestManager).GetProperty("TotalQuestsCount").SetValue(null, 0);
        QuestManager.ClearMainQuest();
        QuestManager.ClearStoryQuest();
        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
        // With the quest list emptied, the non-public static HandleRequirements is run once more
        // through reflection.
        typeof(QuestManager).GetMethod("HandleRequirements", flags).Invoke(null, null);
        // A delegate to the same static method compares equal to the one subscribed, so this
        // removes QuestManager's handler from HubEvents.OnItemAmountChanged.
        HubEvents.OnItemAmountChanged -= (EventManager.GenericDoubleDelegate<InventoryType, ItemType>)Delegate.CreateDelegate(
            typeof(EventManager.GenericDoubleDelegate<InventoryType, ItemType>), typeof(QuestManager).GetMethod("HubEvents_OnItemAmountChanged", flags));
        // Clearing the static init flag leaves QuestManager uninitialised for the next test;
        // base.Dispose runs only after all of this.
        typeof(QuestManager).GetField("init", flags).SetValue(null, false);
        base.Dispose();
    }

    /// <summary>
    /// The goal lies 250 units from the start (150 and 200 give a 3-4-5 triangle), so after ten
    /// seconds the ship must be under 150 units away.
    /// </summary>
    [Fact]
    public void J9_1_SailTheSeaMap()
    {
        SeaMap scene = MapScene();
        Vector3 goal = new Vector3(150f, 0f, 200f);
        Drag(scene, scene.Player.transform.position, goal);
        LineRenderer path = scene.Player.GetComponentInChildren<LineRenderer>();
        EngineHost.Frame();
        Assert.True(path.enabled);
        // The route's first point must be within 2 units of the goal, so the line is expected to
        // list the far end first.
        Assert.True(Vector3.Distance(goal, path.GetPosition(0)) < 2f, "route ends at " + path.GetPosition(0));

        float before = Vector3.Distance(scene.Player.transform.position, goal);
        EngineHost.RunFor(10f);
        Assert.True(Vector3.Distance(scene.Player.transform.position, goal) < before - 100f);
    }

    // A player of level 5: the ships of the sea map are rolled from the player's level.
    static void PlayerOfLevel5()
    {
        // Exits once Level is 5 or more, whichever level the last 300-point gain reaches.
        while (Account.Instance.Level < 5)
        {
            Account.Instance.GainExperience(300);
        }
    }

    // The engine's trigger message: the enemy's hull entered the player's trigger sphere.
    static void HullEntersPlayerTrigger(SeaMap scene, MapShip enemy)
    {
        // SendMessage calls OnTriggerEnter on any component of the player's TriggerObject
        // GameObject, passing the enemy hull's BoxCollider as the physics engine would.
        TriggerObject trigger = scene.Player.GetComponentInChildren<TriggerObject>();
        trigger.SendMessage("OnTriggerEnter", enemy.GetComponentInChildren<ShipInfo>().GetComponent<Collider>());
    }

    // Taps the enemy and sails after it until its hull enters the player's trigger.
    MapShip ChaseAnEnemy(SeaMap scene)
    {
        // With MapScene(1) there is exactly one MapShip, so taking the first one found picks it.
        MapShip enemy = UnityEngine.Object.FindObjectsOfType<MapShip>()[0];
        Tap(scene, enemy.transform.position);
        // Up to 1200 frames, stopping once the two ships are within 50 units; the trigger message
        // is sent either way.
        for (int i = 0; i < 1200 && Vector3.Distance(enemy.transform.position, scene.Player.transform.position) > 50f; i++)
        {
            EngineHost.Frame();
        }
        HullEntersPlayerTrigger(scene, enemy);
        return enemy;
    }

    [Fact]
    public void J9_4_EngageAnNpcShip()
    {
        PlayerOfLevel5();
        SeaMap scene = MapScene(1);
        MapShip enemy = ChaseAnEnemy(scene);
        // The engage panel is not open yet right after contact; it opens only after the two
        // seconds that follow.
        Assert.False(scene.CombatPanel.activeSelf);

        EngineHost.RunFor(2f);
        Assert.True(scene.CombatPanel.activeSelf);
        Assert.Same(enemy.ShipData, PlayerData.CurrentEnemy);
        // Ship levels count from 0 but are shown from 1, so a level-3 ship shows "4".
        Assert.Equal((enemy.ShipData.Level + 1).ToString(), scene.ShipLevelText.text);
        // The player's map position is saved as soon as the fight is offered.
        Assert.Equal(scene.Player.transform.position, PlayerData.MapLocation);

        Scene.Click(scene.BattleButton);
        EngineHost.Frames(5);
        // Within five frames Battle has the Essentials and MissionDestroy scenes loaded.
        Assert.True(SceneManager.GetSceneByName("Essentials").isLoaded);
        Assert.True(SceneManager.GetSceneByName("MissionDestroy").isLoaded);
    }

    // The engage panel open on an NPC ship the player has caught.
    SeaMap InCombat(out MapShip enemy)
    {
        // Level 5 is reached before MapScene so the one NPC ship is rolled for that level.
        PlayerOfLevel5();
        SeaMap scene = MapScene(1);
        enemy = ChaseAnEnemy(scene);
        EngineHost.RunFor(2f);
        return scene;
    }

    [Fact]
    public void J9_5_EscapeOrUnlockBonusLootByWatchingAVideo()
    {
        // The ad handler is built with rewarded-video preloading on and given two frames to wake
        // before the combat scene.
        Build<AdMobHandler>("Ads", a => SetField(a, "shouldPreloadRewardedVideo", true));
        EngineHost.Frames(2);
        MapShip enemy;
        SeaMap scene = InCombat(out enemy);

        // A video closed early unlocks nothing.
        Scene.Click(scene.UnlockLootButton);
        // CompleteNextVideo is still false here, so this video does not play to its end.
        EngineHost.RunFor(1.5f);
        Assert.Null(PlayerData.BonusLoot);
        Assert.True(scene.UnlockLootButton.gameObject.activeSelf);

        // The next tap loads a video; the tap after it plays it to the end.
        Scene.Click(scene.UnlockLootButton);
        EngineHost.Frames(2);
        GoogleMobileAds.Api.AdStandIn.CompleteNextVideo = true;
        Scene.Click(scene.UnlockLootButton);
        EngineHost.RunFor(1.5f);
        Assert.NotNull(PlayerData.BonusLoot);
        // The bonus amount shown must equal the rolled BonusLoot amount, and the unlock button
        // hides once loot is unlocked.
        Assert.Equal(PlayerData.BonusLoot.Amount.ToString(), scene.BonusAmount.text);
        Assert.False(scene.UnlockLootButton.gameObject.activeSelf);

        // Watching a video escapes for free: the panel closes and the map sails on.
        Scene.Click(scene.WatchAdButton);
        // The first tap only loads a video, so the panel is still open.
        EngineHost.Frames(2);
        Assert.True(scene.CombatPanel.activeSelf);
        GoogleMobileAds.Api.AdStandIn.CompleteNextVideo = true;
        Scene.Click(scene.WatchAdButton);
        // No frame runs between this click and the check: with CompleteNextVideo set, the panel
        // closes during the click itself.
        Assert.False(scene.CombatPanel.activeSelf);
        Vector3 position = enemy.transform.position;
        EngineHost.RunFor(1f);
        Assert.NotEqual(position, enemy.transform.position);
    }

    [Fact]
    public void J9_6_GenerateAnEnemyShipAndPayItsRewards()
    {
        PlayerOfLevel5();
        Account account = Account.Instance;
        // No map scene is needed: GenerateShip is called directly and rolls from the level-5
        // account.
        MissionMap.EnemyShipData enemy = MissionMapShipData.GenerateShip();
        Assert.InRange(enemy.Level, 2, 7);
        Assert.Equal(ShipType.Minekaze, enemy.ShipType);
        Assert.NotEmpty(enemy.Cargo);
        Assert.DoesNotContain(enemy.Cargo, x => x.Type == ItemType.None);

        // A kill quest for the enemy's faction; one successful combat must move its CurrentAmount
        // to 1.
        Quest hunt = QuestManager.CreateQuest(QuestType.Kill, enemy.Faction, 3, 100, ItemType.None, 10);
        int gold = account.HardCurrency;
        int level = account.Level, experience = account.Experience;
        enemy.ResolveSuccessfulCombat(false);
        Assert.Equal(1u, hunt.CurrentAmount);

        // Not boarded: half of each stack, rounded down.
        foreach (InventoryItem item in enemy.Cargo)
        {
            // Each cargo type is checked against the sum of its stacks, each halved and truncated
            // on its own. Stacks of 7 and 5 of one type expect 3 + 2 = 5, not 12 / 2 = 6; held
            // counts every kept stack of that type.
            float expected = 0f, held = 0f;
            foreach (InventoryItem other in enemy.Cargo)
            {
                if (other.Type == item.Type) expected += (int)(other.Amount / 2);
            }
            foreach (InventoryItem kept in account.GetInventoryItem(InventoryType.ShipInventory))
            {
                if (kept.Type == item.Type) held += kept.Amount;
            }
            Assert.Equal(expected, held);
        }
        // The gold reward is cast to int before it is added to the expected balance.
        Assert.Equal(gold + (int)enemy.GoldReward.Amount, account.HardCurrency);
        // If the experience caused a level-up, the raw experience is not compared; otherwise it
        // must have grown by exactly enemy.Experience.
        Assert.True(account.Level > level || account.Experience == experience + enemy.Experience);
    }

    // Taps a place on the map, sails there and, on arrival, the engine's trigger message: the
    // player's trigger entered the place's trigger.
    void SailTo(SeaMap scene, GameObject place)
    {
        // Up to 1500 frames, stopping within 45 units of the place; the trigger message and one
        // frame follow either way.
        Tap(scene, place.transform.position);
        for (int i = 0; i < 1500 && Vector3.Distance(place.transform.position, scene.Player.transform.position) > 45f; i++)
        {
            EngineHost.Frame();
        }
        place.SendMessage("OnTriggerEnter", scene.Player.GetComponentInChildren<SphereCollider>());
        EngineHost.Frame();
    }

    static GameObject Place(string name)
    {
        // GameObject.Find returns active objects only, so the place must be active when looked up.
        return GameObject.Find(name);
    }

    [Fact]
    public void J9_3_EnterASettlementOrReturnToPort()
    {
        SeaMap scene = MapScene();
        SailTo(scene, Place("Settlement A"));
        // Arriving at Settlement A opens the menu root and the settlement panel, and saves the
        // ship's position.
        Assert.True(scene.MenuRoot.gameObject.activeInHierarchy);
        Assert.True(scene.Settlement.gameObject.activeSelf);
        Assert.Equal(LocationID.Settlement_Havanna, scene.Settlement.GetComponentInChildren<ActiveQuests>().LocationID);
        Assert.Equal(scene.Player.transform.position, PlayerData.MapLocation);

        // The map stands still behind the menu; Escape closes it.
        Vector3 position = scene.Player.transform.position;
        EngineHost.RunFor(0.5f);
        Assert.Equal(position, scene.Player.transform.position);
        // The Escape key, then one frame, closes both the menu root and the settlement panel.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.False(scene.MenuRoot.gameObject.activeSelf);
        Assert.False(scene.Settlement.gameObject.activeSelf);

        SailTo(scene, Place("Port"));
        Assert.True(scene.Port.gameObject.activeInHierarchy);
        // Time is frozen on purpose: entering the port must set timeScale back to 1 while loading
        // the Hub scene.
        Time.timeScale = 0f;
        Scene.Click(scene.Port.ButtonEnterPort);
        EngineHost.Frames(5);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(SceneManager.GetSceneByName("Hub").isLoaded);
    }

    [Fact]
    public void J9_10_RecoverLostCargo()
    {
        Account account = Account.Instance;
        // Ten lumber go into the ship inventory, then drop at the saved map point, leaving the
        // inventory empty.
        account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 10));
        PlayerData.MapLocation = new Vector3(120f, 0f, 160f);
        account.DropInventoryOnDeath();
        Assert.Empty(account.GetInventoryItem(InventoryType.ShipInventory));
        // The player comes back to the map from the port, not from the wreck.
        PlayerData.LocationSet.Property = false;

        // The death pile prefab carries a DroppedLoot MapLocation and reaches the map through
        // DeathPilePrefab in mapFields.
        GameObject pile = Prefab("DeathPile", true);
        pile.AddComponent<DeathPile>();
        MapLocation location = pile.AddComponent<MapLocation>();
        location.LocationType = LocationType.DroppedLoot;
        location.LocationID = LocationID.Dropped_Loot;
        SeaMap scene = MapScene(0, map => SetField(map, "DeathPilePrefab", pile));

        // FindObjectOfType skips the inactive prefab, so this is the pile the map placed, expected
        // at the point where the cargo was dropped.
        GameObject dropped = UnityEngine.Object.FindObjectOfType<DeathPile>().gameObject;
        Assert.Equal(new Vector3(120f, 0f, 160f), dropped.transform.position);
        SailTo(scene, dropped);
        // Collecting the pile deactivates it, returns all ten lumber and leaves no death piles
        // counted.
        Assert.False(dropped.activeSelf);
        InventoryItem lumber = account.GetInventoryItem(InventoryType.ShipInventory).Find(x => x.Type == ItemType.Lumber);
        Assert.Equal(10f, lumber.Amount);
        Assert.Equal(0, account.DeathInventoryPileCount);
    }

    // An active treasure map, its spot among the map's treasure locations and the treasure art:
    // the map places the treasure on the spot.
    MapTreasure TreasureOnTheMap(TreasureID id, Vector3 at, out SeaMap scene)
    {
        // The treasure map is made active on the account before the map scene is built.
        Account.Instance.ActiveTreasureMaps.Property.Add(id);
        GameObject prefab = Prefab("Treasure", true);
        MapTreasure art = prefab.AddComponent<MapTreasure>();
        art.LocationType = LocationType.Treasure;
        // RendererGroup is a private nested type, so an empty array of it is made through
        // Array.CreateInstance.
        SetField(art, "fadeRenderers", Array.CreateInstance(typeof(MapTreasure).GetNestedType("RendererGroup", BindingFlags.NonPublic), 0));
        SetField(art, "faceCameraTransforms", new Transform[0]);
        GameObject spot = new GameObject(id + " spot");
        spot.transform.position = at;
        scene = MapScene(0, map =>
        {
            // TreasureLocation is a private nested type of MissionMap, so the single entry and its
            // one-element array are built and filled by reflection.
            Type entryType = typeof(MissionMap.MissionMap).GetNestedType("TreasureLocation", BindingFlags.NonPublic);
            Array entries = Array.CreateInstance(entryType, 1);
            object entry = Activator.CreateInstance(entryType);
            SetField(entry, "TreasureID", id);
            SetField(entry, "Transform", spot.transform);
            entries.SetValue(entry, 0);
            SetField(map, "TreasureLocations", entries);
            SetField(map, "TreasurePrefab", prefab);
        });
        // FindObjectOfType skips the inactive prefab, so this returns the treasure the map placed.
        return UnityEngine.Object.FindObjectOfType<MapTreasure>();
    }

    [Fact]
    public void J9_9_HuntAMapTreasure()
    {
        SeaMap scene;
        // The spot is 80 units from the ship's start at the origin, inside the 100-unit reach at
        // which treasure shows.
        MapTreasure treasure = TreasureOnTheMap(TreasureID.Treasure_2, new Vector3(0f, 0f, 80f), out scene);
        Assert.Equal(new Vector3(0f, 0f, 80f), treasure.transform.position);
        SailTo(scene, treasure.gameObject);
        // Arrival records the treasure's ID and opens the treasure panel.
        Assert.Equal(TreasureID.Treasure_2, PlayerData.CurrentTreasureID);
        GameObject panel = Field<GameObject>(scene.Treasure, "TreasurePanel");
        Assert.True(panel.activeSelf);

        // Declining closes the panel; accepting sails into the treasure mission.
        Scene.Click(Field<UIButton>(scene.Treasure, "EscapeButton"));
        Assert.False(panel.activeSelf);
        Scene.Click(Field<UIButton>(scene.Treasure, "BattleButton"));
        EngineHost.Frames(5);
        // Accepting loads both TreasureMission2 and MissionHiddenTreasure and leaves no current
        // enemy set.
        Assert.True(SceneManager.GetSceneByName("TreasureMission2").isLoaded);
        Assert.True(SceneManager.GetSceneByName("MissionHiddenTreasure").isLoaded);
        Assert.Null(PlayerData.CurrentEnemy);
    }

    [Fact]
    public void J9_7_SeeNpcShipTrafficAndShipInfo()
    {
        PlayerOfLevel5();
        SeaMap scene = MapScene(15);
        // The map's private list of ships now sailing; the test keeps the live list and reads it
        // again later.
        System.Collections.Generic.List<GameObject> sailing = Field<System.Collections.Generic.List<GameObject>>(scene.Map, "npcSpawnedShips");
        // Fifteen allowed, but the initial spawns stop at ten.
        Assert.Equal(10, sailing.Count);
        Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<MapShip>().Length);

        // The panel shows the ship nearest the player.
        MapShip nearest = null;
        // Picks the MapShip closest to the player by a plain distance comparison.
        foreach (MapShip ship in UnityEngine.Object.FindObjectsOfType<MapShip>())
        {
            if (nearest == null || Vector3.Distance(ship.transform.position, scene.Player.transform.position) < Vector3.Distance(nearest.transform.position, scene.Player.transform.position))
                nearest = ship;
        }
        MissionMapShipInfoUI panel = UnityEngine.Object.FindObjectOfType<MissionMapShipInfoUI>();
        Assert.NotNull(panel);
        Assert.Equal((nearest.ShipData.Level + 1).ToString(), panel.LevelText.text);
        Assert.Equal(nearest.ShipData.CargoAmount.ToString(), panel.CargoText.text);

        // A quest that needs the ship's first cargo marks its cargo.
        Assert.False(panel.CargoQuestRequirement.enabled);
        // A collect quest for the nearest ship's first cargo type, counted in the hub inventory.
        QuestManager.CreateQuest(QuestType.Collect, nearest.ShipData.Cargo[0].Type, 10, 100, ItemType.None, 10, InventoryType.HubInventory);
        EngineHost.Frame();
        Assert.True(panel.CargoQuestRequirement.enabled);

        // One more ship sets sail every 3 to 6 seconds.
        EngineHost.RunFor(6.1f);
        // With one ship every 3 to 6 seconds, 6.1 seconds add one or two ships, giving 11 or 12.
        Assert.InRange(sailing.Count, 11, 12);

        // A ship sails to the end of its path and goes back to the pool; sent out again, it sails
        // that path to its end too.
        MapShip done = sailing[0].GetComponent<MapShip>();
        int trips = 0;
        Action<Transform> onComplete = ship => trips += ship == done.transform ? 1 : 0;
        MissionMapEvents.OnShipPathComplete += onComplete;
        try
        {
            // At most 600 calls of Frames(10, 0.1f), stopping as soon as that ship has ended its
            // path twice.
            for (int s = 0; s < 600 && trips < 2; s++)
                EngineHost.Frames(10, 0.1f);
        }
        finally
        {
            MissionMapEvents.OnShipPathComplete -= onComplete;
        }
        Assert.Equal(2, trips);

        // Stopping the traffic (as the tutorial does): ships that end their path are not replaced and
        // no more set sail.
        scene.Map.StopSpawning();
        // The first three ships are copied into an array before their path-complete events are
        // raised, so the loop does not walk the live list.
        foreach (GameObject ended in sailing.GetRange(0, 3).ToArray())
            MissionMapEvents.ShipPathComplete(ended.transform);
        // Every ship left is deactivated; FindObjectsOfType skips inactive objects, so after 7
        // seconds, more than the 6-second longest gap, any MapShip found must be newly active.
        foreach (MapShip ship in UnityEngine.Object.FindObjectsOfType<MapShip>())
            ship.gameObject.SetActive(false);
        EngineHost.RunFor(7f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<MapShip>());
    }

    static Touch Finger(int id, Vector2 position, Vector2 delta)
    {
        // A touch in the Moved phase with the given finger id, position and per-frame delta.
        Touch touch = new Touch();
        touch.fingerId = id;
        touch.position = position;
        touch.deltaPosition = delta;
        touch.phase = TouchPhase.Moved;
        return touch;
    }

    [Fact]
    public void J9_2_MoveTheMapCameraAndSeeScreenMarkers()
    {
        SeaMap scene = MapScene();
        // The port is tagged MissionMapPort before the icons wake.
        GameObject.Find("Port").tag = "MissionMapPort";

        // A cloud over the sea, and the screen markers of the ship and the port.
        GameObject cloud = new GameObject("Cloud");
        cloud.SetActive(false);
        // The cloud's material starts at alpha 0.8; its fade curve runs linearly from 0 to 1.
        Material cloudMaterial = new Material(Shader.Find("Custom/Cloud"));
        cloudMaterial.SetFloat("_Alpha", 0.8f);
        MeshRenderer cloudRenderer = cloud.AddComponent<MeshRenderer>();
        cloudRenderer.material = cloudMaterial;
        cloud.AddComponent<CloudFade>().alphaCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        cloud.SetActive(true);
        GameObject iconsObject = new GameObject("MapIcons", typeof(RectTransform));
        iconsObject.SetActive(false);
        MissionMapPlayerIcon icons = iconsObject.AddComponent<MissionMapPlayerIcon>();
        icons.PlayerIcon = Scene.Child<RectTransform>("PlayerIcon", iconsObject.transform);
        icons.PlayerArrow = Scene.Child<RectTransform>("PlayerArrow", icons.PlayerIcon);
        icons.PortIcon = Scene.Child<RectTransform>("PortIcon", iconsObject.transform);
        icons.PortArrow = Scene.Child<RectTransform>("PortArrow", icons.PortIcon);
        icons.IconOffScreen = Child("OffScreen", icons.PlayerIcon);
        icons.IconOnScreen = Child("OnScreen", icons.PlayerIcon);
        icons.screenScale = Vector2.one;
        iconsObject.SetActive(true);

        // Added to an already active camera, so the follow component wakes at once with its target
        // set just after.
        MissionMapCamera follow = scene.Camera.gameObject.AddComponent<MissionMapCamera>();
        follow.Target = scene.Player.transform;
        follow.CameraLimits = new Vector3(50f, 0f, 50f);
        follow.MapLimitsMin = new Vector3(1000f, 0f, 1000f);
        follow.MapLimitsMax = new Vector3(2000f, 0f, 2000f);
        SetField(follow, "DragSpeedCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));
        // zoom starts at -1, so reading 0 later shows a zoom event arrived.
        float zoom = -1f;
        CameraTarget changed = CameraTarget.Player;
        Action<float> onZoom = z => zoom = z;
        Action<CameraTarget> onChanged = t => changed = t;
        MissionMapEvents.OnCameraZoom += onZoom;
        MissionMapEvents.OnCameraTargetChanged += onChanged;
        try
        {
            EngineHost.Frames(2);
            // Before any zoom the field of view is 80; the ship's icon shows on screen and the
            // port icon is hidden.
            Assert.Equal(80f, scene.Camera.fieldOfView, 1);
            Assert.True(icons.IconOnScreen.activeSelf);
            Assert.False(icons.IconOffScreen.activeSelf);
            Assert.False(icons.PortIcon.gameObject.activeSelf);
            Assert.True(cloudRenderer.enabled);

            // Dragging the sea away from the ship frees the camera, which slides away from the drag.
            Vector3 start = scene.Camera.transform.position;
            // A press over (300, 0, 300), away from the ship, then a drag with a delta 100 pixels
            // to the left.
            PointerEventData drag = Pointer(scene, new Vector3(300f, 0f, 300f));
            scene.Panel.OnPointerDown(drag);
            drag.delta = new Vector2(-100f, 0f);
            scene.Panel.OnDrag(drag);
            scene.Panel.OnPointerUp(drag);
            EngineHost.Frames(10);
            Assert.Equal(CameraTarget.Free, changed);
            // The camera must have moved more than 10 units in +x, opposite to the leftward drag.
            Assert.True(scene.Camera.transform.position.x > start.x + 10f);
            Assert.False(icons.IconOnScreen.activeSelf);

            // Two fingers spreading apart zoom in, down to a field of view of 50.
            for (int i = 0; i < 20; i++)
            {
                // Two fingers on y 540, starting 120 pixels apart at 900 and 1020, each moving 40
                // pixels outward per step; at i = 19 they are at 140 and 1780.
                EngineHost.SetTouches(Finger(0, new Vector2(900f - 40f * i, 540f), new Vector2(-40f, 0f)), Finger(1, new Vector2(1020f + 40f * i, 540f), new Vector2(40f, 0f)));
                scene.Panel.OnDrag(drag);
                EngineHost.Frame();
            }
            // Touches cleared, then 30 frames for the zoom to settle.
            EngineHost.SetTouches();
            EngineHost.Frames(30);
            // The field of view stops at 50, and the last zoom event reports 0.
            Assert.Equal(50f, scene.Camera.fieldOfView, 1);
            Assert.Equal(0f, zoom, 2);
            // Zoomed in, the cloud fades out of sight.
            Assert.False(cloudRenderer.enabled);
            Assert.Equal(0f, cloudRenderer.material.GetFloat("_Alpha"), 2);

            // A tap on the ship makes the camera follow it again.
            scene.Panel.OnPointerUp(drag);
            Tap(scene, scene.Player.transform.position);
            Assert.Equal(CameraTarget.Player, changed);
        }
        finally
        {
            MissionMapEvents.OnCameraZoom -= onZoom;
            MissionMapEvents.OnCameraTargetChanged -= onChanged;
        }
    }

    [Fact]
    public void J9_8_FindTheMainQuestOnTheMap()
    {
        PlayerOfLevel5();
        // A saved main quest acceptance, so the map shows the main quest marker.
        SecurePlayerPrefs.SetInt("AcceptedMainQuest", 1);
        GameObject quests = new GameObject("MainQuestLocations");
        quests.SetActive(false);
        MainQuestLocations locations = quests.AddComponent<MainQuestLocations>();
        GameObject marker = new GameObject("MainQuestMarker");
        MapLocation markerLocation = marker.AddComponent<MapLocation>();
        markerLocation.LocationType = LocationType.MainQuest;
        markerLocation.LocationID = LocationID.Main_Quest;
        locations.MainQuestMapLocation = markerLocation;
        GameObject first = new GameObject("MainQuest1 spot");
        first.transform.position = new Vector3(0f, 0f, 250f);
        GameObject second = new GameObject("MainQuest2 spot");
        second.transform.position = new Vector3(-200f, 0f, 100f);
        MainQuestLocations.MainQuest one = new MainQuestLocations.MainQuest();
        one.QuestID = MainQuestID.MainQuest1;
        one.QuestLocation = first.transform;
        MainQuestLocations.MainQuest two = new MainQuestLocations.MainQuest();
        two.QuestID = MainQuestID.MainQuest2;
        two.QuestLocation = second.transform;
        locations.MainQuests = new[] { one, two };
        quests.SetActive(true);
        // MainQuestLocations hides its marker as it wakes; the map then shows it at the first
        // quest's spot.
        Assert.False(marker.activeSelf);

        SeaMap scene = MapScene();
        Assert.True(marker.activeSelf);
        Assert.Equal(first.transform.position, marker.transform.position);

        // Reaching the marker opens the briefing with the Database title for MainQuest1.
        SailTo(scene, marker);
        StartMainQuestUI briefing = UnityEngine.Object.FindObjectOfType<StartMainQuestUI>();
        Assert.True(Field<GameObject>(briefing, "MainQuestPanel").activeSelf);
        Assert.Equal(Database.Instance.MainQuestline.GetQuestTitle(MainQuestID.MainQuest1), Field<Text>(briefing, "QuestNameText").text);

        // Battle starts a main quest fight against a Gearing and loads TreasureMapAnimation.
        Scene.Click(Field<UIButton>(briefing, "BattleButton"));
        EngineHost.Frames(5);
        Assert.True(PlayerData.CurrentEnemy.IsMainQuest);
        Assert.Equal(ShipType.Gearing, PlayerData.CurrentEnemy.ShipType);
        Assert.True(SceneManager.GetSceneByName("TreasureMapAnimation").isLoaded);
    }

    [Fact]
    public void MapEntry_PutsTheShipAtItsSavedPoseAndClearsLoadHub()
    {
        // LoadHub starts at 1; reading 0 back with a default of 1 proves the map wrote 0.
        SecurePlayerPrefs.SetInt("LoadHub", 1);
        PlayerData.MapLocation = new Vector3(-120f, 7f, 60f);
        PlayerData.MapRotation = new Vector3(0f, 90f, 0f);
        SeaMap scene = MapScene();
        Assert.Equal(0, SecurePlayerPrefs.GetInt("LoadHub", 1));
        // The saved point is put back on the map's plane.
        Assert.Equal(new Vector3(-120f, 0f, 60f), scene.Player.transform.position);
        // The heading is compared to one decimal place.
        Assert.Equal(90f, scene.Player.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void MapMenu_StopsTheShipsAndClosingItKeepsTheirSpeed()
    {
        SeaMap scene = MapScene();
        // A route 400 units north; three seconds later the ship must be moving faster than 1 unit
        // per second.
        Drag(scene, scene.Player.transform.position, new Vector3(0f, 0f, 400f));
        EngineHost.RunFor(3f);
        Vector3 velocity = scene.Player.Rigidbody.velocity;
        Assert.True(velocity.magnitude > 1f);

        // While the menu is open, the ship neither moves nor keeps any velocity.
        MissionMapEvents.OpenMenu();
        Vector3 position = scene.Player.transform.position;
        EngineHost.RunFor(1f);
        Assert.Equal(position, scene.Player.transform.position);
        Assert.Equal(Vector3.zero, scene.Player.Rigidbody.velocity);

        MissionMapEvents.CloseMenu();
        // Closing the menu puts back the exact velocity the ship had, before any frame runs.
        Assert.Equal(velocity, scene.Player.Rigidbody.velocity);
        EngineHost.RunFor(1f);
        Assert.True(scene.Player.transform.position.z > position.z);
    }

    [Fact]
    public void Route_ToAPointBesideTheShipIsIgnored()
    {
        SeaMap scene = MapScene();
        // A route within 40 units of the ship is no route.
        Drag(scene, scene.Player.transform.position, new Vector3(20f, 0f, 20f));
        EngineHost.RunFor(1f);
        Assert.False(scene.Player.GetComponentInChildren<LineRenderer>().enabled);
        Assert.Equal(Vector3.zero, scene.Player.transform.position);
    }

    [Fact]
    public void Route_ATapOnOpenWaterSailsThere()
    {
        SeaMap scene = MapScene();
        Vector3 goal = new Vector3(150f, 0f, 200f);
        Tap(scene, goal);
        EngineHost.Frame();
        LineRenderer path = scene.Player.GetComponentInChildren<LineRenderer>();
        Assert.True(path.enabled);
        Assert.True(Vector3.Distance(goal, path.GetPosition(0)) < 2f, "route ends at " + path.GetPosition(0));
        EngineHost.RunFor(5f);
        // The goal is 250 units off, so after five seconds the ship must be under 200 units away.
        Assert.True(Vector3.Distance(scene.Player.transform.position, goal) < Vector3.Distance(Vector3.zero, goal) - 50f);
    }

    [Fact]
    public void NpcShips_AreRolledForANewPlayer()
    {
        // A new player (level 0, shown as 1) meets ships of level 0 to 3; the weakest roll is still a ship.
        Assert.Equal(0, Account.Instance.Level);
        int weakest = 0;
        // Twenty rolls, with no seed set here, so they draw from Random's current state.
        for (int i = 0; i < 20; i++)
        {
            MissionMap.EnemyShipData enemy = MissionMapShipData.GenerateShip();
            Assert.InRange(enemy.Level, 0, 3);
            // Levels 0 and 1 must roll an Erie.
            if (enemy.Level <= 1)
            {
                Assert.Equal(ShipType.Erie, enemy.ShipType);
                weakest++;
            }
        }
        Assert.True(weakest > 0);
    }

    [Fact]
    public void Combat_StartsOnlyAfterTheEnemyStaysInRange()
    {
        PlayerOfLevel5();
        SeaMap scene = MapScene(1);
        MapShip enemy = ChaseAnEnemy(scene);
        CombatTimer timer = UnityEngine.Object.FindObjectOfType<CombatTimer>();
        EngineHost.RunFor(1f);
        // One second into the wait the bar is partly filled and the icon is fully white.
        Assert.InRange(timer.combatTimerBar.fillAmount, 0.3f, 0.9f);
        Assert.Equal(Color.white, timer.combatIcons[0].color);

        // The enemy gets away: the timer starts over and no fight begins.
        enemy.transform.position += new Vector3(0f, 0f, 500f);
        EngineHost.Frame();
        Assert.Equal(0f, timer.combatTimerBar.fillAmount);
        Assert.Equal(0f, timer.combatIcons[0].color.a);
        EngineHost.RunFor(1f);
        Assert.False(scene.CombatPanel.activeSelf);
        // A second later no panel has opened and no enemy is recorded.
        Assert.Null(PlayerData.CurrentEnemy);
    }

    [Fact]
    public void EngagePanel_EscapeKeyClosesItAndTheShipsSailOn()
    {
        MapShip enemy;
        SeaMap scene = InCombat(out enemy);
        Assert.True(scene.CombatPanel.activeSelf);
        Vector3 position = enemy.transform.position;
        // While the engage panel is open, the enemy stays still.
        EngineHost.RunFor(0.5f);
        Assert.Equal(position, enemy.transform.position);

        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.False(scene.CombatPanel.activeSelf);
        EngineHost.RunFor(0.5f);
        Assert.NotEqual(position, enemy.transform.position);
        // After Escape the ships sail on and no battle scene is loaded.
        Assert.False(SceneManager.GetSceneByName("Essentials").isLoaded);
    }

    [Fact]
    public void Treasure_OutOfSightCannotBeEntered()
    {
        SeaMap scene;
        MapTreasure treasure = TreasureOnTheMap(TreasureID.Treasure_1, new Vector3(0f, 0f, 400f), out scene);

        // Beyond 100 units the treasure is hidden: a tap on it sets no course for it.
        Assert.False(treasure.Selectable);
        Tap(scene, treasure.transform.position);
        Assert.False(treasure.isTargeted);
        treasure.SendMessage("OnTriggerEnter", scene.Player.GetComponentInChildren<SphereCollider>());
        Assert.False(Field<GameObject>(scene.Treasure, "TreasurePanel").activeSelf);
    }

    [Fact]
    public void DoubleResources_DoublesTheCargoOfTheShipsRolled()
    {
        // Built inactive so PowerUpsManager wakes with its one DoubleResources entry, lasting one
        // hour, already set.
        GameObject go = new GameObject("PowerUpsManager");
        go.SetActive(false);
        PowerUpsManager powerUps = go.AddComponent<PowerUpsManager>();
        PowerUpData data = new PowerUpData();
        data.PowerUpType = PowerUpType.DoubleResources;
        data.DurationHours = 1f;
        SetField(powerUps, "powerUpData", new[] { data });
        go.SetActive(true);
        PlayerOfLevel5();

        // Reseeding with 3 before each roll makes both draw the same random sequence, so the
        // active power-up is the only difference between plain and doubled.
        UnityEngine.Random.InitState(3);
        MissionMap.EnemyShipData plain = MissionMapShipData.GenerateShip();
        // The power-up is added before it is activated.
        powerUps.AddPowerUp(PowerUpType.DoubleResources);
        powerUps.ActivatePowerUp(PowerUpType.DoubleResources);
        UnityEngine.Random.InitState(3);
        MissionMap.EnemyShipData doubled = MissionMapShipData.GenerateShip();

        Assert.Equal(plain.Cargo.Length, doubled.Cargo.Length);
        for (int i = 0; i < plain.Cargo.Length; i++)
        {
            Assert.Equal(plain.Cargo[i].Type, doubled.Cargo[i].Type);
            // Each stack keeps its type and its amount doubles; the gold reward stays the same.
            Assert.Equal(plain.Cargo[i].Amount * 2, doubled.Cargo[i].Amount);
        }
        // Gold is not a resource: it is not doubled.
        Assert.Equal(plain.GoldReward.Amount, doubled.GoldReward.Amount);
    }
}
