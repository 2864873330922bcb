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

public class SeaMapTests : GameTest
{
    #region Scene building

    static GameObject s_prefabs;

    static GameObject Prefab(string name)
    {
        if (s_prefabs == null)
        {
            s_prefabs = new GameObject("Prefabs");
            s_prefabs.SetActive(false);
        }
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(s_prefabs.transform, false);
        return go;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Child<T>(string name, Transform parent) where T : Component
    {
        return Child(name, parent).AddComponent<T>();
    }

    static UIButton Button(string name, Transform parent)
    {
        UIButton button = Child<UIButton>(name, parent);
        SetField(button, "_text", Child<Text>("Text", button.transform));
        return button;
    }

    static void Click(UIButton button)
    {
        button.OnPointerClick(null);
    }

    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static T GetField<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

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
        public UIButton BattleButton, EscapeButton, WatchAdButton, UnlockLootButton;
        public Text BonusAmount;
        public RectTransform MenuRoot;
        public SettlementUI Settlement;
        public PortUI Port;
        public MissionMapHiddenTreasureUI Treasure;
    }

    // The hull art of the Erie, which the map ships show (Database keeps art in its Prefab field).
    static void ShipArt()
    {
        GameObject hull = Prefab("Erie");
        hull.AddComponent<ShipObject>().ShipData = Database.Instance.GetShip("Erie").Data;
        hull.AddComponent<ShipInfo>();
        hull.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 30f);
        Database.Instance.GetShip("Erie").Prefab = hull;
    }

    // An NPC map ship prefab: body, nav agent, mesh parent with its spawn tween, and its trigger.
    static GameObject NpcShipPrefab()
    {
        GameObject go = Prefab("MapShip");
        go.AddComponent<Rigidbody>();
        Child<NavMeshAgent>("Agent", go.transform);
        GameObject mesh = Child("Mesh", go.transform);
        DOTweenAnimation spawn = mesh.AddComponent<DOTweenAnimation>();
        spawn.duration = 0.5f;
        GameObject trigger = Child("Trigger", go.transform);
        trigger.AddComponent<SphereCollider>().radius = 40f;
        trigger.AddComponent<TriggerObject>();
        MapShip ship = go.AddComponent<MapShip>();
        ship.AgentSpeed = 5f;
        ship.Acceleration = 2f;
        ship.RotationSpeed = 2f;
        ship.RotationMultiplier = 5f;
        ship.ShipSpawnAnim = spawn;
        SetField(ship, "MeshParent", mesh.transform);
        return go;
    }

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
    SeaMap MapScene(int npcShips = 0)
    {
        ShipArt();
        SeaMap scene = new SeaMap();

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 800f, 0f);
        cam.transform.eulerAngles = new Vector3(90f, 0f, 0f);
        scene.Camera = cam.AddComponent<Camera>();

        GameObject water = new GameObject("Water");
        water.layer = Layer("MapWater");
        water.AddComponent<BoxCollider>().size = new Vector3(4000f, 1f, 4000f);

        scene.Panel = new GameObject("TouchPanel", typeof(RectTransform)).AddComponent<MissionMapTouchPanel>();

        // The player's map ship.
        GameObject start = new GameObject("DefaultLocation");
        GameObject player = new GameObject("PlayerMapShip");
        player.SetActive(false);
        player.AddComponent<Rigidbody>();
        Child<NavMeshAgent>("Agent", player.transform);
        GameObject mesh = Child("Mesh", player.transform);
        Child<LineRenderer>("Path", player.transform);
        SpriteRenderer target = Child<SpriteRenderer>("Target", player.transform);
        GameObject marker = Child("Marker", player.transform);
        GameObject trigger = Child("Trigger", player.transform);
        trigger.AddComponent<SphereCollider>().radius = 60f;
        trigger.AddComponent<TriggerObject>();
        PlayerMapShip ship = player.AddComponent<PlayerMapShip>();
        ship.AgentSpeed = 20f;
        ship.Acceleration = 2f;
        ship.RotationSpeed = 2f;
        ship.RotationMultiplier = 5f;
        ship.DefaultLocation = start.transform;
        ship.WaterLayer = 1 << Layer("MapWater");
        ship.EnemyLayer = 1 << Layer("MapEnemy");
        SetField(ship, "MeshParent", mesh.transform);
        SetField(ship, "targetSprite", target);
        SetField(ship, "playerMarker", marker.transform);
        player.SetActive(true);
        scene.Player = ship;

        Location("Port", LocationType.Hub, LocationID.Hub, new Vector3(0f, 0f, -300f));
        Location("Settlement A", LocationType.Settlement, (LocationID)1, new Vector3(300f, 0f, 0f));
        Location("Settlement B", LocationType.Settlement, (LocationID)2, new Vector3(-300f, 0f, 0f));

        scene.UI = MapUI(scene);

        GameObject mapObject = new GameObject("MissionMap");
        mapObject.SetActive(false);
        scene.Map = mapObject.AddComponent<MissionMap.MissionMap>();
        scene.Map.NPCShipPrefab = NpcShipPrefab();
        SetField(scene.Map, "maxShips", npcShips);
        SetField(scene.Map, "initialShipSpawns", npcShips);
        mapObject.SetActive(true);

        EngineHost.Frames(2);
        return scene;
    }

    // The map's canvas: the menu root with the shop frame, settlement and port panels, and the
    // combat, main quest and treasure panels.
    MissionMapUI MapUI(SeaMap scene)
    {
        GameObject canvas = new GameObject("MapCanvas", typeof(RectTransform));
        canvas.SetActive(false);

        RectTransform root = Child<RectTransform>("MenuRoot", canvas.transform);
        GameObject shopObject = Child("ShopMenu", root);
        shopObject.SetActive(false);
        WelbeVel.Hub.ShopMenuUI shop = shopObject.AddComponent<WelbeVel.Hub.ShopMenuUI>();
        shop.CloseButton = Button("Close", shopObject.transform);
        GameObject upgrade = Child("Upgrade", shopObject.transform);
        upgrade.SetActive(false);
        shop.HubMenuUpgrade = upgrade.AddComponent<WelbeVel.Hub.HubMenuUpgrade>();
        shopObject.AddComponent<DOTweenAnimation>();
        RectTransform menuParent = Child<RectTransform>("Menus", shopObject.transform);

        GameObject settlement = Prefab("SettlementUI");
        settlement.AddComponent<SettlementUI>();
        Child<ActiveQuests>("Quests", settlement.transform);
        GameObject port = Prefab("PortUI");
        port.AddComponent<PortUI>().ButtonEnterPort = Button("EnterPort", port.transform);

        // Engage combat panel.
        GameObject combatObject = Child("EngageCombat", canvas.transform);
        GameObject panel = Child("Panel", combatObject.transform);
        panel.SetActive(false);
        GameObject info = Child("Info", combatObject.transform);
        GameObject loot = Prefab("Loot");
        LootUI lootUI = loot.AddComponent<LootUI>();
        lootUI.Icon = Child<Image>("Icon", loot.transform);
        lootUI.Amount = Child<Text>("Amount", loot.transform);
        lootUI.QuestRequirement = Child("Quest", loot.transform);
        EngageCombatUI combat = combatObject.AddComponent<EngageCombatUI>();
        scene.BattleButton = Button("Battle", panel.transform);
        scene.EscapeButton = Button("Escape", panel.transform);
        scene.WatchAdButton = Button("WatchAdToEscape", panel.transform);
        scene.UnlockLootButton = Button("UnlockLoot", panel.transform);
        scene.ShipLevelText = Child<Text>("Level", panel.transform);
        scene.BonusAmount = Child<Text>("Bonus", panel.transform);
        SetField(combat, "BattleButton", scene.BattleButton);
        SetField(combat, "EscapeButton", scene.EscapeButton);
        SetField(combat, "WatchAdToEscapeButton", scene.WatchAdButton);
        SetField(combat, "UnlockLootButton", scene.UnlockLootButton);
        SetField(combat, "UnlockLootDisabled", Child("UnlockLootDisabled", panel.transform));
        SetField(combat, "UnlockLootGlow", new GameObject[0]);
        SetField(combat, "ShipNameText", Child<Text>("Name", panel.transform));
        SetField(combat, "ShipLevelText", scene.ShipLevelText);
        SetField(combat, "CrewCountText", Child<Text>("Crew", panel.transform));
        SetField(combat, "BonusAmount", scene.BonusAmount);
        SetField(combat, "FactionIcon", Child<Image>("Faction", panel.transform));
        SetField(combat, "CrewSlider", Child<Image>("CrewSlider", panel.transform));
        SetField(combat, "UnlockedLootIcon", Child<Image>("BonusIcon", panel.transform));
        SetField(combat, "BonusGlow", Child<Image>("BonusGlow", panel.transform));
        SetField(combat, "CrewGradient", new Gradient());
        SetField(combat, "EngageCombatPanel", panel);
        SetField(combat, "CombatInfo", info);
        SetField(combat, "LootPrefab", loot);
        SetField(combat, "LootContentParent", Child<RectTransform>("Loot", panel.transform));

        // Main quest panel.
        GameObject questObject = Child("MainQuest", canvas.transform);
        StartMainQuestUI quest = questObject.AddComponent<StartMainQuestUI>();
        SetField(quest, "EscapeButton", Button("Escape", questObject.transform));
        SetField(quest, "BattleButton", Button("Battle", questObject.transform));
        SetField(quest, "QuestNameText", Child<Text>("Name", questObject.transform));
        SetField(quest, "QuestDescriptionText", Child<Text>("Description", questObject.transform));
        SetField(quest, "MainQuestPanel", Child("Panel", questObject.transform));
        SetField(quest, "QuestInfo", Child("QuestInfo", questObject.transform));
        SetField(quest, "CombatInfo", Child("CombatInfo", questObject.transform));
        quest.ShipImage = Child("ShipImage", questObject.transform);

        GameObject treasureObject = Child("HiddenTreasure", canvas.transform);
        scene.Treasure = TreasureUI(treasureObject);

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
        scene.Settlement = GetField<SettlementUI>(ui, "settlementUI");
        scene.Port = GetField<PortUI>(ui, "portUI");
        return ui;
    }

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
        SetField(ui, "TreasureDescription", Child<Text>("Description", go.transform));
        return ui;
    }

    // What the touch panel hands on for a finger on the screen point over a world point.
    PointerEventData Pointer(SeaMap scene, Vector3 world)
    {
        PointerEventData data = new PointerEventData(null);
        Vector3 screen = scene.Camera.WorldToScreenPoint(world);
        data.position = new Vector2(screen.x, screen.y);
        return data;
    }

    void Tap(SeaMap scene, Vector3 world)
    {
        scene.Panel.OnPointerDown(Pointer(scene, world));
        scene.Panel.OnPointerUp(Pointer(scene, world));
    }

    #endregion

    public override void Dispose()
    {
        EngineHost.Reset(DataPath);
        base.Dispose();
    }

    [Fact]
    public void J9_1_SailTheSeaMap()
    {
        SeaMap scene = MapScene();
        Vector3 goal = new Vector3(150f, 0f, 200f);
        Tap(scene, goal);
        LineRenderer path = scene.Player.GetComponentInChildren<LineRenderer>();
        RaycastHit hit;
        Ray ray = scene.Camera.ScreenPointToRay(scene.Camera.WorldToScreenPoint(goal));
        Assert.True(false, "dbg " + scene.Player.transform.position + " ray " + ray.origin + ray.direction + " hit " + Physics.Raycast(ray, out hit, 1000f, scene.Player.WaterLayer) + hit.point + " set " + GetField<bool>(scene.Player, "targetSet") + GetField<Vector3>(scene.Player, "targetPos") + " cam " + Camera.main);
        EngineHost.Frame();
        Assert.True(path.enabled);
        Assert.Equal(goal.x, path.GetPosition(0).x, 1);

        float before = Vector3.Distance(scene.Player.transform.position, goal);
        EngineHost.RunFor(10f);
        Assert.True(Vector3.Distance(scene.Player.transform.position, goal) < before - 100f);
    }
}
