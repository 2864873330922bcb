/*
 * Drives the game's hub screens end to end, building each scene from code instead of from prefab
 * assets. Each test wires up only the components it needs, activates them so their Awake and
 * OnEnable run, and then acts as a player would: clicks, slider moves, engine frames and real
 * waiting. It then checks the account, the save data and the screen text. Many tests end with
 * EngineHost.Restart and read Account.Instance again, so what they bought or built must come back
 * from storage. The shared builders below (Build, Prefab, Child, Button, BuildingData) are the
 * only way objects are assembled here, so a change to them reaches every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.Hub;
using WelbeVel.UI;
using Xunit;
using static Scene;

/// <summary>
/// Inherits a clean engine and emptied service stores from GameTest; tests here run one at a time
/// because the assembly turns off parallel runs.
/// </summary>
public class HubTests : GameTest
{
    /// <summary>
    /// Set by the quest tests only, so Dispose pays for re-initialising the static quest state just
    /// when a test touched it.
    /// </summary>
    bool _questsUsed;

    /// <summary>
    /// The first base.Dispose empties the profile and services before QuestManager reads it again.
    /// The second base.Dispose clears the engine and stores once more after those two calls.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        if (_questsUsed)
        {
            // QuestManager keeps its quest list in statics: it reads the now empty profile again,
            // and the random numbers the quest test seeded run free again.
            QuestManager.Initialise();
            // Random.InitState(4) in the quest test would leave every later test drawing the same
            // numbers, so the seed goes back to one taken from the clock.
            UnityEngine.Random.InitState(Environment.TickCount);
            base.Dispose();
        }
    }

    #region Scene building

    // An object built inactive, its fields set, then activated, so Awake runs on a whole object.
    static T Build<T>(string name, Action<T> setup, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // Unity runs Awake and OnEnable for a component added to an inactive object only when the
        // object is activated, so the setup callback sees no lifecycle call yet.
        go.SetActive(false);
        if (parent != null)
        {
            // The false keeps the child's local position, rotation and scale as they are, which
            // matters for RectTransforms under a canvas.
            go.transform.SetParent(parent, false);
        }
        T component = go.AddComponent<T>();
        if (setup != null)
        {
            setup(component);
        }
        // Activation is the point where the component wakes. By then every field the setup
        // callback set is in place, and so is every child it added.
        go.SetActive(true);
        return component;
    }

    // A prefab: a whole object kept under an inactive root, so it never wakes itself and its
    // clones wake where they are put, as Unity's prefab assets do.
    static T Prefab<T>(string name, Action<T> setup) where T : Component
    {
        GameObject go = Scene.Prefab(name, true);
        T component = go.AddComponent<T>();
        if (setup != null)
        {
            setup(component);
        }
        return component;
    }

    /// <summary>
    /// Adds a named child holding a RectTransform and one component of type T. The child is left
    /// active, so it wakes at once when its parent is already active.
    /// </summary>
    static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    // A button with its label, as the prefabs hold them.
    static UIButton Button(Component parent, string name)
    {
        // The button is created first so its label can be made as its own child, and then stored
        // in the private _text field through SetField.
        UIButton button = Child<UIButton>(parent, name);
        SetField(button, "_text", Child<Text>(button, "Text"));
        return button;
    }

    // A building's data asset: name and save id are its serialized fields, loaded as the asset's
    // OnEnable loads them.
    static T BuildingData<T>(string name, BuildingType type, int levels, params MenuTab[] tabs) where T : MenuBaseData
    {
        // ScriptableObject.CreateInstance runs OnEnable at once, before the serialized name
        // exists, which is why the name is written afterwards and Load is called by hand.
        T data = ScriptableObject.CreateInstance<T>();
        // The name goes into the JSON text unescaped, so it must hold no quote or backslash. The
        // save id is the name plus "_Save", so two assets built with the same name share one save:
        // the Blacksmith built again after a restart finds the level the first one saved.
        JsonUtility.FromJsonOverwrite("{\"_Name\":\"" + name + "\",\"_SaveId\":\"" + name + "_Save\"}", data);
        data.buildingType = type;
        data.ShopUpgrades = new ShopUpgrade[levels];
        // One ShopUpgrade per level, each with no treasure requirement, and all of them listing
        // the same tab objects. A tab added through one level therefore appears in all of them.
        for (int i = 0; i < levels; i++)
        {
            ShopUpgrade upgrade = ScriptableObject.CreateInstance<ShopUpgrade>();
            upgrade.TreasureRequirements = new TreasureID[0];
            upgrade.MenuTabs.AddRange(tabs);
            data.ShopUpgrades[i] = upgrade;
        }
        // Load runs only after buildingType and ShopUpgrades are set, so the save it reads in can
        // be matched against the level count.
        data.Load();
        return data;
    }

    // The list row prefab of the shop pages.
    static UpgradeListItem UpgradeRowPrefab()
    {
        // The row prefab holds every part the ammo, powers and gun pages write to: three texts and
        // the buy, select and level-required buttons.
        return Prefab<UpgradeListItem>("UpgradeRow", row =>
        {
            row.NameText = Child<Text>(row, "Name");
            row.DescriptionText = Child<Text>(row, "Description");
            row.EffectText = Child<Text>(row, "Effect");
            row.BuyButton = Button(row, "Buy");
            row.SelectButton = Button(row, "Select");
            row.LevelRequiredButton = Button(row, "LevelRequired");
        });
    }

    // The hub's MenuManager with the gold shop ("IAP") that an unpaid purchase opens.
    static MenuManager HubMenus(params MenuInfo[] more)
    {
        // "IAP" goes first, and the menus passed in follow in their given order. Pages look up the
        // gold shop by that name when the player lacks gold.
        List<MenuInfo> menus = new List<MenuInfo>();
        MenuInfo iap = new MenuInfo();
        iap.Name = "IAP";
        // The IAP menu's rect is a bare object outside any canvas; the tests only check that it
        // becomes the current menu, never draw it.
        iap.MenuRect = (RectTransform)new GameObject("IAP", typeof(RectTransform)).transform;
        menus.Add(iap);
        menus.AddRange(more);
        // Menus is filled before activation so MenuManager wakes with its full list.
        return Build<MenuManager>("MenuManager", m => m.Menus = menus.ToArray());
    }

    /// <summary>
    /// Lists a container's children in sibling order, which is the order the pages created their
    /// rows in. A child without an UpgradeListItem gives a null entry.
    /// </summary>
    static List<UpgradeListItem> Rows(Transform content)
    {
        List<UpgradeListItem> rows = new List<UpgradeListItem>();
        foreach (Transform child in content)
        {
            rows.Add(child.GetComponent<UpgradeListItem>());
        }
        return rows;
    }

    #endregion

    #region J4.1-J4.3 Buildings

    // The hub scene around one building: its model, its world button (drawn by the HUD's
    // WorldItemsUIDrawer), the shop camera and the menus with the shop and its upgrade page.
    class Hub
    {
        /// <summary>
        /// The ShopData asset behind the building, its button and its shop page; all three hold
        /// this same instance.
        /// </summary>
        public ShopData Data;
        public MenuManager Menus;
        public WelbeVel.Hub.ShopMenuUI ShopUI;
        public HubMenuUpgrade Upgrade;
        public ShopCamera Camera;
        public Building Building;
        public HubMenuButton WorldButton;

        /// <summary>
        /// Read anew at every access from whichever menu ShopUI shows now, so it follows the page
        /// across closes and reopens.
        /// </summary>
        public HubMenuBase Page
        {
            get { return ShopUI.CurrentMenu.GetComponent<HubMenuBase>(); }
        }

        /// <summary>
        /// Passing true finds the powers page even while its tab is switched off, so tests can
        /// check activeInHierarchy on it.
        /// </summary>
        public BuySpecialPowersPage PowersPage
        {
            get { return ShopUI.CurrentMenu.GetComponentInChildren<BuySpecialPowersPage>(true); }
        }
    }

    /// <summary>
    /// Builds the full blacksmith hub. buildSeconds is the build time of each level after the
    /// first: the tests pass 60, 2 for a build they wait out in real time, and 3600 for one only a
    /// video can skip.
    /// </summary>
    static Hub HubScene(int buildSeconds)
    {
        Hub hub = new Hub();

        // The blacksmith: 10 lumber for its next level (1600 xp x 5 % / 8 gold a lumber).
        SpecialPowersTab powersTab = ScriptableObject.CreateInstance<SpecialPowersTab>();
        // An empty Unlocks array gives the powers tab nothing to unlock from the tab itself; the
        // rows the tests read still appear.
        powersTab.Unlocks = new SpecialPowersTab.UnlockInfo[0];
        // Three levels, each offering only the special powers tab.
        hub.Data = BuildingData<ShopData>("Blacksmith", BuildingType.BlackSmith, 3, powersTab);
        hub.Data.ExperienceEarned = 1600;
        // One build time per level. Index 0 is zero and levels 1 and 2 take buildSeconds.
        hub.Data.BuildTimeInSeconds = new[] { 0, buildSeconds, buildSeconds };
        // Every level gets a lumber entry in its list of goods. The amount shown on the upgrade
        // page does not follow this 1; the J4.2 test expects 10.
        foreach (ShopUpgrade upgrade in hub.Data.ShopUpgrades)
        {
            upgrade.UpgradeItems.Add(new InventoryItem(ItemType.Lumber, 1));
        }

        // The shop page prefab: tier labels, the upgrade toggle and one tab, the special powers.
        UpgradeListItem row = UpgradeRowPrefab();
        // The shop page prefab: ShopMenuUI clones this under its "Pages" object when the
        // building's menu opens.
        hub.Data.ShopPrefab = Prefab<HubMenuBase>("BlacksmithShop", page =>
        {
            page.buildingType = BuildingType.BlackSmith;
            page.MenuName = Child<Text>(page, "Name");
            page.MenuLevel = Child<Text>(page, "Tier");
            page.MenuLevelNumber = Child<Text>(page, "TierNumber");
            page.UpgradeBtn = Button(page, "Upgrade");
            BuySpecialPowersPage powers = Child<BuySpecialPowersPage>(page, "Powers");
            powers.UpgradeListItem = row;
            powers.Content = Child<RectTransform>(powers, "Content");
            // The powers tab starts off; the page's UISwitchMenu is what turns it on when the page
            // opens.
            powers.gameObject.SetActive(false);
            page.UISwitchMenu = Child<UISwitchMenu>(page, "Tabs");
            // The switch menu's only tab is the powers page, so opening the shop shows it.
            page.UISwitchMenu.Menus = new[] { (RectTransform)powers.transform };
        }).gameObject;

        HubResourceItem resourcePrefab = Prefab<HubResourceItem>("Resource", r =>
        {
            r.Button = Button(r, "Button");
            r.AmountText = Child<Text>(r, "Amount");
            r.ItemIcon = Child<Image>(r, "Icon");
        });

        // The shop screen holds both the page area and the upgrade menu, with its resource list,
        // price button, skip-timer button and goods-transfer dialog.
        hub.ShopUI = Build<WelbeVel.Hub.ShopMenuUI>("Shop", ui =>
        {
            ui.Shop = Child<RectTransform>(ui, "Pages").gameObject;
            ui.HubMenuUpgrade = Child<HubMenuUpgrade>(ui, "UpgradeMenu");
            HubMenuUpgrade upgrade = ui.HubMenuUpgrade;
            upgrade.DescriptionText = Child<Text>(upgrade, "Description");
            upgrade.ResourceHolder = Child<RectTransform>(upgrade, "Resources");
            upgrade.ResourceItemPrefab = resourcePrefab;
            upgrade.UpgradeBtnText = Child<Text>(upgrade, "UpgradeLabel");
            upgrade.SkipBuildTimeBtn = Button(upgrade, "SkipBuildTime");
            upgrade.BackButton = Button(upgrade, "Back");
            upgrade.UpgradeBtn = Child<ButtonStateGroup>(upgrade, "UpgradeButton");
            upgrade.UpgradeBtn.Button = Button(upgrade.UpgradeBtn, "Button");
            upgrade.UpgradeBtn.Texts = new[] { Child<Text>(upgrade.UpgradeBtn, "Price") };
            upgrade.TransferGoodsUI = Child<TransferGoodsUI>(upgrade, "TransferGoods");
            TransferGoodsUI transfer = upgrade.TransferGoodsUI;
            transfer.CloseButtons = new[] { Button(transfer, "Close") };
            transfer.DeliverButton = Button(transfer, "Deliver");
            transfer.AmountText = Child<Text>(transfer, "Amount");
            transfer.DeliverAmountText = Child<Text>(transfer, "DeliverAmount");
            transfer.ItemImage = Child<Image>(transfer, "Item");
            transfer.DeliverSlider = Child<Slider>(transfer, "Slider");
        });
        // Kept as a shortcut because tests click through the upgrade menu often.
        hub.Upgrade = hub.ShopUI.HubMenuUpgrade;

        MenuInfo hubMenu = new MenuInfo();
        hubMenu.Name = "Hub";
        hubMenu.MenuRect = (RectTransform)new GameObject("HubHud", typeof(RectTransform)).transform;
        MenuInfo shop = new MenuInfo();
        shop.Name = "Shop";
        shop.MenuRect = (RectTransform)hub.ShopUI.transform;
        // The menu names "Hub" and "Shop" must match the MenuId and HubMenu strings on the
        // building button, or the click opens nothing.
        hub.Menus = HubMenus(hubMenu, shop);
        // The town HUD is what the menus start on, and what Escape returns to.
        hub.Menus.StartupMenu = "Hub";

        // The camera has a Camera component and a touch panel. The world-item drawer projects
        // building buttons through this Camera.
        hub.Camera = Build<ShopCamera>("Main Camera", c =>
        {
            c.gameObject.AddComponent<Camera>();
            c.TouchPanel = Child<CameraTouchPanel>(c, "TouchPanel");
        });
        Canvas canvas = Build<Canvas>("HUD", null);
        Build<WorldItemsUIDrawer>("WorldItems", d => d.MainCamera = hub.Camera.GetComponent<Camera>(), canvas.transform);

        // A prefab rather than a live button, because the building's WorldUIObject clones it into
        // the HUD.
        HubMenuButton buttonPrefab = Prefab<HubMenuButton>("BuildingButton", b =>
        {
            b.MenuId = "Shop";
            b.HubMenu = "Hub";
            b.MenuData = hub.Data;
            b.Button = Button(b, "Button");
            b.LevelSlider = Child<Image>(b, "LevelBar");
            // With a distance of 20, the J4.1 test expects the camera to settle 20 units from the
            // building once the shop opens.
            b.CameraSetting = new CameraSetting();
            b.CameraSetting.Distance = 20;
            b.CameraSetting.DurationOffset = 0.5f;
            b.CameraSetting.DurationDistance = 0.5f;
        });
        // Level models stay inactive prefabs, so only the clone that Building spawns shows up as
        // its child.
        GameObject level0 = Scene.Prefab("Smithy_Level0", true);
        GameObject level1 = Scene.Prefab("Smithy_Level1", true);
        hub.Building = Build<Building>("Blacksmith", b =>
        {
            b.buildingType = BuildingType.BlackSmith;
            b.menuData = hub.Data;
            // One model per level: level 0 shows Smithy_Level0, and levels 1 and 2 both show
            // Smithy_Level1.
            SetField(b, "buildings", new[] { level0, level1, level1 });
            b.transform.position = new Vector3(50, 0, 50);
            // Once the Building object is active, this component is what puts the building's
            // button on the HUD.
            SetField(b.gameObject.AddComponent<WorldUIObject>(), "_UIPrefab", buttonPrefab.gameObject);
        });
        // The button is already under the canvas here, before any frame has run, so the lookup
        // comes straight after Build.
        hub.WorldButton = canvas.GetComponentInChildren<HubMenuButton>();
        // One frame lets Start and the first Update run, so the page, the camera and the button
        // are in their opening state when the test takes over.
        EngineHost.Frame();
        return hub;
    }

    /// <summary>
    /// Gives the name of the building's first child, the level model it spawned, or null when it
    /// has none.
    /// </summary>
    static string Model(Building building)
    {
        foreach (Transform child in building.transform)
        {
            return child.name;
        }
        return null;
    }

    [Fact]
    public void J4_1_OpenABuildingsShopFromTheTown()
    {
        // The analytics log is a static list that GameTest's reset does not empty, so it is
        // cleared here before the screen_view check.
        Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Clear();
        List<string> opened = new List<string>();
        EventManager.GenericDelegate<string> onOpened = id => opened.Add(id);
        // HubEvents handlers are static and would outlive the test, so the finally block removes
        // the handler again.
        HubEvents.OnMenuOpened += onOpened;
        try
        {
            Hub hub = HubScene(60);
            // The HUD button is tied to the building's transform, which the camera later centres
            // on.
            Assert.Equal(hub.Building.transform, hub.WorldButton.Target);

            Click(hub.WorldButton.Button);
            // One second of engine time lets the camera move and the town buttons shrink.
            EngineHost.RunFor(1f);

            Assert.Equal("Shop", hub.Menus.CurrentMenu.Name);
            HubMenuBase page = hub.Page;
            Assert.Same(hub.Data, page.MenuData);
            Assert.Same(hub.Data, hub.PowersPage.MenuData);
            Assert.True(hub.PowersPage.gameObject.activeInHierarchy);
            // The tier shows level + 1: a level-0 building reads "1".
            Assert.Equal("1", page.MenuLevelNumber.text);
            Assert.Contains("Shop", opened);
            Assert.Contains("Blacksmith", opened);
            // Each shop open logs a screen_view whose first parameter joins the menu name and the
            // building type, here "Shop: BlackSmith".
            Assert.Contains(Firebase.Analytics.FirebaseAnalytics.LoggedEvents, e => e.Name == "screen_view" && e.Parameters[0].Value == "Shop: BlackSmith");

            // The camera closes in on the building and the town's buttons shrink away.
            Assert.Equal(hub.Building.transform, hub.Camera.Target);
            // The last argument is a precision in decimal places, so the distance must round to
            // 20.00.
            Assert.Equal(20f, Vector3.Distance(hub.Camera.transform.position, hub.Building.transform.position), 2);
            // A scale of zero hides the town button; the test expects it to stop taking clicks as
            // well.
            Assert.Equal(Vector3.zero, hub.WorldButton.transform.localScale);
            Assert.False(hub.WorldButton.Button.Interactable);
        }
        finally
        {
            HubEvents.OnMenuOpened -= onOpened;
        }
    }

    [Fact]
    public void J4_2_UpgradeABuildingWithGoods()
    {
        Account account = Account.Instance;
        // 15 lumber: 10 go into the upgrade and 5 stay in the warehouse after the delivery.
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Lumber, 15));
        // 200 gold against a 160 price leaves 40, and the Ropewalk later must leave it at 40.
        account.HardCurrencyProperty.AddCurrency(200);
        List<int> upgraded = new List<int>();
        EventManager.GenericDoubleDelegate<BuildingType, int> onUpgraded = (type, level) => upgraded.Add(level);
        HubEvents.OnBuildingUpgraded += onUpgraded;
        try
        {
            Hub hub = HubScene(2);
            // An extra goods entry of ItemType.None is added to level 0 after the scene was built;
            // the resource list is still read through its first HubResourceItem, the lumber.
            hub.Data.ShopUpgrades[0].UpgradeItems.Add(new InventoryItem(ItemType.None, 2));
            Assert.Equal("Smithy_Level0(Clone)", Model(hub.Building));
            Click(hub.WorldButton.Button);
            EngineHost.Frame();
            // Row 1 of the powers tab is locked at level 0; the same button must show once the
            // building reaches level 1.
            UIButton torpedo = Rows(hub.PowersPage.Content)[1].BuyButton;
            Assert.False(torpedo.gameObject.activeSelf);

            // The upgrade page asks for 10 lumber and 160 gold; the player delivers the lumber from the warehouse.
            Click(hub.Page.UpgradeBtn);
            Assert.Equal("160", hub.Upgrade.UpgradeBtn.Texts[0].text);
            HubResourceItem lumber = hub.Upgrade.ResourceHolder.GetComponentInChildren<HubResourceItem>();
            // The amount reads as delivered over required, with the delivered part in red until it
            // is complete. The price button stays off until then.
            Assert.Equal("<color=red>0</color>/10", lumber.AmountText.text);
            Assert.False(hub.Upgrade.UpgradeBtn.Button.Interactable);
            Click(lumber.Button);
            // A slider at 1 asks for the most the dialog allows: the 10 still missing, out of the
            // 15 held.
            hub.Upgrade.TransferGoodsUI.DeliverSlider.value = 1f;
            Click(hub.Upgrade.TransferGoodsUI.DeliverButton);
            Assert.Equal(5, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
            Assert.Equal(10f, hub.Data.GetUpgradeItemAmount(ItemType.Lumber));
            Assert.True(hub.Upgrade.UpgradeBtn.Button.Interactable);

            // The build runs on the clock (stamped in seconds since 2000, so no wrap at New Year), shown on the button.
            Click(hub.Upgrade.UpgradeBtn.Button);
            // 200 − 160 = 40: gold is paid when the build starts, not when it ends.
            Assert.Equal(40, account.HardCurrencyProperty.Property);
            // EndTime is in whole seconds counted in UTC from 1 January 2000. With a 2-second
            // build it must lie 1 to 2 seconds past now, whatever rounding happens in between.
            Assert.InRange(hub.Data.SaveData.EndTime - (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds, 1, 2);
            // LevelBuffer leads Level during a build: the target is 1 while GetLevel still reads
            // 0.
            Assert.Equal(1, hub.Data.SaveData.LevelBuffer);
            Assert.Equal(0, hub.Data.GetLevel());
            Assert.True(hub.Upgrade.SkipBuildTimeBtn.gameObject.activeSelf);

            // The player goes back to the tabs, to the town, and into the shop again while it builds.
            Click(hub.Page.UpgradeBtn);
            // Escape closes the shop page, and after a second of engine time the menus are back on
            // "Hub".
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFor(1f);
            Assert.Equal("Hub", hub.Menus.CurrentMenu.Name);
            Click(hub.WorldButton.Button);
            EngineHost.Frame();
            Assert.True(hub.PowersPage.gameObject.activeInHierarchy);
            DateTime until = DateTime.Now.AddSeconds(6);
            // The build ends on the wall clock, not on engine time. The loop advances the engine
            // by half a second and sleeps 100 ms for real, for up to 6 real seconds, until the
            // level turns 1.
            while (hub.Data.GetLevel() == 0 && DateTime.Now < until)
            {
                EngineHost.RunFor(0.5f);
                System.Threading.Thread.Sleep(100);
            }

            Assert.Equal(1, hub.Data.GetLevel());
            // The upgrade event must fire exactly once, with the new level 1.
            Assert.Equal(new[] { 1 }, upgraded.ToArray());
            // The model swap shows only after one more frame.
            EngineHost.Frame();
            Assert.Equal("Smithy_Level1(Clone)", Model(hub.Building));
            Assert.Equal("2", hub.Page.MenuLevelNumber.text);
            Assert.True(torpedo.gameObject.activeSelf);

            // Back in town the player opens a building whose upgrade asks no gold, and builds it for free.
            ShopData ropewalk = BuildingData<ShopData>("Ropewalk", BuildingType.Atelier, 2, hub.Data.ShopUpgrades[0].MenuTabs[0]);
            ropewalk.ShopPrefab = hub.Data.ShopPrefab;
            // Built live in the scene rather than drawn by the HUD, with a default CameraSetting;
            // clicking it still opens the same "Shop" menu.
            HubMenuButton ropewalkButton = Build<HubMenuButton>("RopewalkButton", b =>
            {
                b.MenuId = "Shop";
                b.HubMenu = "Hub";
                b.MenuData = ropewalk;
                b.Button = Button(b, "Button");
                b.LevelSlider = Child<Image>(b, "LevelBar");
                b.CameraSetting = new CameraSetting();
            });
            // Escape plus a second of engine time returns to the hub before the other building is
            // opened.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFor(1f);
            Click(ropewalkButton.Button);
            EngineHost.Frame();
            Click(hub.Page.UpgradeBtn);
            // With nothing earned toward the next level, the price reads "0" and the gold stays at
            // 40 after the build starts.
            Assert.Equal("0", hub.Upgrade.UpgradeBtn.Texts[0].text);
            Click(hub.Upgrade.UpgradeBtn.Button);
            Assert.Equal(1, ropewalk.SaveData.LevelBuffer);
            Assert.Equal(40, account.HardCurrencyProperty.Property);

            // After the restart the scene is built again with the same "Blacksmith" name, so it
            // loads the same save id and finds level 1.
            EngineHost.Restart();
            Hub again = HubScene(2);
            Assert.Equal(1, again.Data.GetLevel());
            Assert.Equal("Smithy_Level1(Clone)", Model(again.Building));
            Assert.Equal(5, Account.Instance.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
        }
        finally
        {
            HubEvents.OnBuildingUpgraded -= onUpgraded;
        }
    }

    [Fact]
    public void J4_3_SkipABuildTimerByWatchingAVideo()
    {
        Account.Instance.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Lumber, 10));
        // Preloading is switched on before the hub exists, so a video can be requested as soon as
        // the skip button is tapped.
        Build<AdMobHandler>("Ads", a => SetField(a, "shouldPreloadRewardedVideo", true));
        // An hour of build time, far longer than the test runs, so only the video can finish the
        // build.
        Hub hub = HubScene(3600);
        Click(hub.WorldButton.Button);
        EngineHost.Frame();
        Click(hub.Page.UpgradeBtn);
        Click(hub.Upgrade.ResourceHolder.GetComponentInChildren<HubResourceItem>().Button);
        hub.Upgrade.TransferGoodsUI.DeliverSlider.value = 1f;
        Click(hub.Upgrade.TransferGoodsUI.DeliverButton);
        // The build starts as in J4.2: deliver all the lumber from the warehouse, then press the
        // upgrade button.
        Click(hub.Upgrade.UpgradeBtn.Button);
        Assert.Equal(0, hub.Data.GetLevel());
        Assert.Equal(1, hub.Data.SaveData.LevelBuffer);

        // A video closed early grants nothing.
        Click(hub.Upgrade.SkipBuildTimeBtn);
        // Five frames give the ad calls time to report back before the level is checked.
        EngineHost.Frames(5);
        Assert.Equal(0, hub.Data.GetLevel());

        // The next tap finds no video loaded and loads one; the tap after that plays it.
        Click(hub.Upgrade.SkipBuildTimeBtn);
        EngineHost.Frames(5);
        // Only the video played after this flag is set counts as watched to the end; the earlier
        // one closed early and granted nothing.
        GoogleMobileAds.Api.AdStandIn.CompleteNextVideo = true;
        Click(hub.Upgrade.SkipBuildTimeBtn);
        EngineHost.Frames(5);
        Assert.Equal(1, hub.Data.GetLevel());
        Assert.False(hub.Upgrade.SkipBuildTimeBtn.gameObject.activeSelf);
        Assert.Equal("Smithy_Level1(Clone)", Model(hub.Building));
    }

    [Fact]
    public void AWarehouseUpgradeRaisesItsStackSize()
    {
        Account account = Account.Instance;
        // 50 is the warehouse stack size on a fresh profile and the start of the 50-to-500 range.
        Assert.Equal(50, account.WarehouseStackSize.Property);
        // The warehouse page needs the warehouse and hold inventories, which only WarehouseScene
        // builds.
        Warehouse w = WarehouseScene();
        ShopData data = BuildingData<ShopData>("Warehouse", BuildingType.WareHouse, 5);
        // Five zero build times make every level instant, so the level changes within a frame or
        // two.
        data.BuildTimeInSeconds = new int[5];
        WarehouseMenu menu = Build<WarehouseMenu>("WarehouseShop", m =>
        {
            m.buildingType = BuildingType.WareHouse;
            m.MenuLevel = Child<Text>(m, "Tier");
            m.MenuLevelNumber = Child<Text>(m, "TierNumber");
            m.WarehouseInventory = w.Stock;
            m.ShipInventory = w.Hold;
        });
        menu.MenuData = data;
        Build<Building>("WarehouseBuilding", b =>
        {
            b.buildingType = BuildingType.WareHouse;
            b.menuData = data;
            SetField(b, "buildings", new[] { Scene.Prefab("Store0", true), Scene.Prefab("Store1", true) });
        });

        // The upgrade button starts an instant build: level 1 of 0..4 holds a quarter of the way
        // from 50 to 500.
        data.UpgradeShop();
        // Two frames let the finished build come through to the level, the tier text and the
        // account.
        EngineHost.Frames(2);
        Assert.Equal(1, data.GetLevel());
        Assert.Equal("2", menu.MenuLevelNumber.text);
        // Levels run 0 to 4, so level 1 is a quarter of the way: 50 + (500 − 50) × 1/4 = 162.5,
        // kept as 162.
        Assert.Equal(162, account.WarehouseStackSize.Property);

        // The raised stack size is stored with the account and read again after the restart.
        EngineHost.Restart();
        Assert.Equal(162, Account.Instance.WarehouseStackSize.Property);
    }

    #endregion

    #region J4.4 Ammo and special powers

    [Fact]
    public void J4_4_BuyAmmoAndSpecialPowers()
    {
        Account account = Account.Instance;
        // 500 gold pays for three buys: 40 for the fireball, 50 for the repair and 100 for the
        // airstrike.
        account.HardCurrencyProperty.Property = 500;
        AmmoTab ammoTab = ScriptableObject.CreateInstance<AmmoTab>();
        AmmoTab.UnlockInfo fire = new AmmoTab.UnlockInfo();
        fire.Type = ProjectileType.Fireball;
        fire.Price = 0.8f;
        ammoTab.Unlocks = new[] { fire };
        // Five levels, all offering the ammo tab with the fireball priced at a 0.8 factor.
        ShopData armory = BuildingData<ShopData>("Armory", BuildingType.BlackSmith, 5, ammoTab);

        // Rows land in a bare container outside the page, and Rows reads them back in order.
        Transform content = new GameObject("Content", typeof(RectTransform)).transform;
        UpgradeListItem prefab = UpgradeRowPrefab();
        BuyAmmoPage page = Build<BuyAmmoPage>("BuyAmmoPage", p => { p.UpgradeListItem = prefab; p.Content = content; });
        page.MenuData = armory;
        // One frame lets the page build its rows before they are counted.
        EngineHost.Frame();

        // Cannonball is unlimited and not sold: Fireball (0.8 x 100 x 0.5 = 40) and Chain (tier 3).
        List<UpgradeListItem> rows = Rows(content);
        Assert.Equal(2, rows.Count);
        Assert.Equal(40, rows[0].price);
        // The effect text shows how many the player owns, in red while that is zero.
        Assert.Equal("<size=30><color=red>0</color></size>", rows[0].EffectText.text);
        Assert.False(rows[1].BuyButton.gameObject.activeSelf);
        Assert.True(rows[1].LevelRequiredButton.gameObject.activeSelf);
        // Chain shot needs building level 2, which the shop shows as tier 3.
        Assert.Equal(I2.Loc.ScriptLocalization.Get("General/Tier") + " 3", rows[1].LevelRequiredButton.Text.text);

        Click(rows[0].BuyButton);
        // 500 − 40 = 460, and one fireball goes into the account's ammo counts.
        Assert.Equal(460, account.HardCurrencyProperty.Property);
        Assert.Equal(1, account.AmmoAmounts.Property[ProjectileType.Fireball]);
        Assert.Equal("<size=30>1</size>", rows[0].EffectText.text);

        // Special powers: Repair costs 1 x 100 x 0.5 = 50.
        SpecialPowersTab powersTab = ScriptableObject.CreateInstance<SpecialPowersTab>();
        powersTab.Unlocks = new SpecialPowersTab.UnlockInfo[0];
        // The tavern's special powers, on five levels with no unlock entries of their own.
        ShopData tavern = BuildingData<ShopData>("Powers", BuildingType.Tavern, 5, powersTab);
        Transform powersContent = new GameObject("PowersContent", typeof(RectTransform)).transform;
        BuySpecialPowersPage powers = Build<BuySpecialPowersPage>("BuySpecialPowersPage", p => { p.UpgradeListItem = prefab; p.Content = powersContent; });
        powers.MenuData = tavern;
        // Row 0 is Repair. Row 1 needs level 1, shown as tier 2; the powers page fills its rows
        // without a frame.
        UpgradeListItem repair = Rows(powersContent)[0];
        Assert.Equal(I2.Loc.ScriptLocalization.Get("General/Tier") + " 2", Rows(powersContent)[1].LevelRequiredButton.Text.text);
        Click(repair.BuyButton);
        // 460 − 50 = 410 for one Repair.
        Assert.Equal(410, account.HardCurrencyProperty.Property);
        Assert.Equal(1, account.SpecialPowerAmounts.Property[SpecialType.Repair]);

        // A quick-buy button for a special power.
        PurchaseSpecialPower hudButton = Build<PurchaseSpecialPower>("BuyAirstrike", b =>
        {
            // The quick-buy is clicked through the UIButton on its own object, and the 100 is
            // taken from hard currency.
            b.gameObject.AddComponent<UIButton>();
            b.SpecialType = SpecialType.Airstrike;
            b.Price = 100;
            b.currencyType = CurrencyType.HardCurrency;
        });
        Click(hudButton.GetComponent<UIButton>());
        Assert.Equal(310, account.HardCurrencyProperty.Property);
        Assert.Equal(1, account.SpecialPowerAmounts.Property[SpecialType.Airstrike]);

        // Bought stock outlives a restart of the game.
        EngineHost.Restart();
        // 410 − 100 = 310: the gold and both stocks come back from storage after the restart.
        Assert.Equal(310, Account.Instance.HardCurrencyProperty.Property);
        Assert.Equal(1, Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball]);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts.Property[SpecialType.Repair]);
    }

    [Fact]
    public void BuyingAmmoWithTooLittleGoldOpensTheGoldShop()
    {
        Account account = Account.Instance;
        // 30 gold is less than the fireball's 40.
        account.HardCurrencyProperty.Property = 30;
        // A MenuManager must exist for the page to open the gold shop by the name "IAP".
        MenuManager menus = HubMenus();
        AmmoTab ammoTab = ScriptableObject.CreateInstance<AmmoTab>();
        ammoTab.Unlocks = new AmmoTab.UnlockInfo[0];
        ShopData armory = BuildingData<ShopData>("Armory", BuildingType.BlackSmith, 5, ammoTab);
        Transform content = new GameObject("Content", typeof(RectTransform)).transform;
        BuyAmmoPage page = Build<BuyAmmoPage>("BuyAmmoPage", p => { p.UpgradeListItem = UpgradeRowPrefab(); p.Content = content; });
        page.MenuData = armory;
        EngineHost.Frame();

        // Row 0 is the fireball even though this ammo tab lists no unlock entries.
        Click(Rows(content)[0].BuyButton);

        // A failed purchase takes no gold and adds no ammo; it only switches the menus to "IAP".
        Assert.Equal(30, account.HardCurrencyProperty.Property);
        Assert.Equal(0, account.AmmoAmounts.Property[ProjectileType.Fireball]);
        Assert.Equal("IAP", menus.CurrentMenu.Name);
    }

    #endregion

    #region J4.5 Gun upgrades

    /// <summary>
    /// Builds the gun page on a five-level Blacksmith with no tabs and returns its rows' container.
    /// Calling it again after a restart builds a fresh page over the same save.
    /// </summary>
    static GunUpgradePage GunPage(out Transform content)
    {
        Transform rows = new GameObject("Content", typeof(RectTransform)).transform;
        UpgradeListItem prefab = UpgradeRowPrefab();
        GunUpgradePage page = Build<GunUpgradePage>("GunUpgradePage", p => { p.UpgradeListItem = prefab; p.Content = rows; });
        page.MenuData = BuildingData<ShopData>("Blacksmith", BuildingType.BlackSmith, 5);
        content = rows;
        return page;
    }

    [Fact]
    public void J4_5_BuyAndPickAGunUpgrade()
    {
        Account account = Account.Instance;
        // 500 − 300 for the iron cannons leaves 200.
        account.HardCurrencyProperty.Property = 500;
        Transform content;
        GunUpgradePage page = GunPage(out content);
        List<UpgradeListItem> rows = Rows(content);

        // Standard cannons are free, iron cannons cost 0.3 x 1000, golden ones wait for a treasure.
        Assert.True(rows[0].SelectButton.gameObject.activeSelf);
        Assert.True(rows[1].BuyButton.gameObject.activeSelf);
        // 0.3 × 1000 = 300, shown on the buy button.
        Assert.Equal("300", rows[1].BuyButton.Text.text);
        Assert.False(rows[2].gameObject.activeSelf);

        Click(rows[1].BuyButton);
        // After buying, the row swaps its buy button for a select button.
        Assert.Equal(200, account.HardCurrencyProperty.Property);
        Assert.True(rows[1].SelectButton.gameObject.activeSelf);

        // Selecting stores the upgrade's id as the current gun upgrade, and the row shows as
        // selected.
        Click(rows[1].SelectButton);
        Assert.Equal("IronCannons", account.CurrentGunUpgradeId.Property);
        Assert.True(rows[1].Select);

        EngineHost.Restart();
        Assert.Equal("IronCannons", Account.Instance.CurrentGunUpgradeId.Property);
        Assert.Equal(200, Account.Instance.HardCurrencyProperty.Property);
        // A page built after the restart reads the stored id and marks row 1 selected again.
        GunPage(out content);
        Assert.True(Rows(content)[1].Select);
    }

    [Fact]
    public void GunUpgradesWaitForTheirTreasureAndTier()
    {
        // With Treasure_1 collected, the golden cannons row shows, but it is locked by tier.
        Account.Instance.CollectedTreasures.Property.Add(TreasureID.Treasure_1);
        Transform content;
        GunPage(out content);
        List<UpgradeListItem> rows = Rows(content);

        // Golden cannons show once their treasure is found, and need tier 3.
        Assert.True(rows[2].gameObject.activeSelf);
        Assert.True(rows[2].LevelRequiredButton.gameObject.activeSelf);
        Assert.Equal(I2.Loc.ScriptLocalization.Get("General/Tier") + " 3", rows[2].LevelRequiredButton.Text.text);
    }

    #endregion

    #region J4.6 Flags

    /// <summary>
    /// Three levels offering a flags tab: national flags at a 0.5 factor, and special flags locked
    /// to level 2, shown as tier 3.
    /// </summary>
    static ShopData Atelier()
    {
        FlagsTab flags = ScriptableObject.CreateInstance<FlagsTab>();
        FlagsTab.UnlockInfo national = new FlagsTab.UnlockInfo();
        national.FlagCategory = FlagCategory.National;
        national.Price = 0.5f;
        FlagsTab.UnlockInfo special = new FlagsTab.UnlockInfo();
        special.FlagCategory = FlagCategory.Special;
        special.LockedLevel = 2;
        flags.Unlocks = new[] { national, special };
        return BuildingData<ShopData>("Atelier", BuildingType.Atelier, 3, flags);
    }

    /// <summary>
    /// The row prefab stays inactive, and the page clones one row per flag into its own Content.
    /// </summary>
    static FlagsPage FlagsShop(ShopData atelier)
    {
        FlagListItem prefab = Prefab<FlagListItem>("FlagRow", row =>
        {
            row.FlagIconImage = Child<Image>(row, "Icon");
            row.BuyButton = Button(row, "Buy");
            row.SelectButton = Button(row, "Select");
            row.LevelRequiredButton = Button(row, "LevelRequired");
        });
        FlagsPage page = Build<FlagsPage>("FlagsPage", p =>
        {
            p.ListItem = prefab;
            p.Content = Child<RectTransform>(p, "Content");
        });
        page.MenuData = atelier;
        return page;
    }

    /// <summary>
    /// Returns the first parameter of the last event logged with this name, or null when there is
    /// none.
    /// </summary>
    static string LastAction(string eventName)
    {
        List<Firebase.Analytics.FirebaseAnalytics.LoggedEvent> events = Firebase.Analytics.FirebaseAnalytics.LoggedEvents.FindAll(e => e.Name == eventName);
        return events.Count == 0 ? null : events[events.Count - 1].Parameters[0].Value;
    }

    [Fact]
    public void J4_6_BuyPickAndEquipShipFlags()
    {
        // Cleared first so LastAction can only find flag events from this test.
        Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Clear();
        Account account = Account.Instance;
        account.HardCurrencyProperty.Property = 500;
        // Flags belong to the current ship, which only the shipyard carousel provides; the test
        // uses the "Erie".
        GarageMenu garage = Shipyard();
        GaragePlayer erie = garage.GetItem("Erie");
        ShopData atelier = Atelier();
        FlagsPage page = FlagsShop(atelier);
        Transform rows = page.Content;
        // Rows are created in a fixed order: 0 is the default flag, 1 the British flag, and 6 the
        // tier-locked Pirate flag.
        FlagListItem british = rows.GetChild(1).GetComponent<FlagListItem>();
        FlagListItem defaultFlag = rows.GetChild(0).GetComponent<FlagListItem>();

        // The ship flies the default flag; national flags cost 0.5 x 200, the Pirate flag needs tier 3.
        Assert.True(defaultFlag.Select);
        Assert.Equal("100", british.BuyButton.Text.text);
        Assert.Equal(I2.Loc.ScriptLocalization.Get("General/Tier") + " 3", rows.GetChild(6).GetComponent<FlagListItem>().LevelRequiredButton.Text.text);

        Click(british.BuyButton);
        // 500 − 100 = 400. Buying also puts the flag on the ship and marks the row selected.
        Assert.Equal(400, account.HardCurrencyProperty.Property);
        Assert.Equal("UnitedKingdom", erie.ShipSaveStats.FlagId);
        Assert.True(british.Select);
        Assert.Equal("UnitedKingdom", LastAction("bought_flags_flags_customization"));

        Click(defaultFlag.SelectButton);
        Assert.Equal("Default", erie.ShipSaveStats.FlagId);
        Assert.Equal("Default", LastAction("set_flags_flags_customization"));

        // The garage's flag picker previews the bought flags on the ship and equips one.
        FlagsCustomize customize = Build<FlagsCustomize>("FlagsCustomize", c =>
        {
            c.NextButton = Button(c, "Next");
            c.PreviousButton = Button(c, "Previous");
            c.EquipButton = Button(c, "Equip");
        });
        // The picker shows the next button while another bought flag is there to preview.
        customize.MenuData = atelier;
        Assert.True(customize.NextButton.gameObject.activeSelf);
        // Next puts the British flag on the ship as a preview; the equip button shows because it
        // is not yet equipped.
        Click(customize.NextButton);
        Assert.Equal("UnitedKingdom", erie.ShipSaveStats.FlagId);
        Assert.True(customize.EquipButton.gameObject.activeSelf);
        Click(customize.EquipButton);
        // Equipping hides the button and logs the same set event as picking from the shop.
        Assert.False(customize.EquipButton.gameObject.activeSelf);
        Assert.Equal("UnitedKingdom", LastAction("set_flags_flags_customization"));

        // The flag is read from the database's stored ship stats, not from the live ship.
        EngineHost.Restart();
        Assert.Equal("UnitedKingdom", Database.Instance.GetShipData("Erie").GetShipStats().FlagId);
        Assert.Equal(400, Account.Instance.HardCurrencyProperty.Property);
        Shipyard();
        FlagsPage again = FlagsShop(Atelier());
        Assert.True(again.Content.GetChild(1).GetComponent<FlagListItem>().Select);
        Assert.True(again.Content.GetChild(2).GetComponent<FlagListItem>().BuyButton.gameObject.activeSelf);
    }

    [Fact]
    public void AFlagOnlyPreviewedIsPutBack()
    {
        GarageMenu garage = Shipyard();
        GaragePlayer erie = garage.GetItem("Erie");
        ShopData atelier = Atelier();
        // The stored list of bought flags is written straight to preferences as XML, so Spain
        // counts as bought without spending gold.
        SecurePlayerPrefs.SetString("FlagUnlocks", WelbeVel.Serialize.SerializeToString.XmlSerializeToString(new List<string> { "Spain" }));
        FlagsPage page = FlagsShop(atelier);
        // Row 0 sets the default flag before the picker opens.
        Click(page.Content.GetChild(0).GetComponent<FlagListItem>().SelectButton);

        // A flag browsed to but not equipped is taken down when the picker closes.
        FlagsCustomize customize = Build<FlagsCustomize>("FlagsCustomize", c =>
        {
            c.NextButton = Button(c, "Next");
            c.PreviousButton = Button(c, "Previous");
            c.EquipButton = Button(c, "Equip");
        });
        customize.MenuData = atelier;
        Click(customize.NextButton);
        Assert.Equal("Spain", erie.ShipSaveStats.FlagId);
        // Switching the picker off puts back the flag the ship had when it opened.
        customize.gameObject.SetActive(false);
        Assert.Equal("Default", erie.ShipSaveStats.FlagId);

        // A ship that never picked a flag (empty id, as a new ship) gets its empty flag back too.
        erie.ShipSaveStats.FlagId = string.Empty;
        // Reopening the picker takes the empty id as the one to restore.
        customize.gameObject.SetActive(true);
        Click(customize.NextButton);
        customize.gameObject.SetActive(false);
        Assert.Equal(string.Empty, erie.ShipSaveStats.FlagId);
    }

    #endregion

    #region J4.7 Crew and first mates

    // The shipyard carousel ("Shop") that the tavern's pages ask for the current ship.
    static GarageMenu Shipyard()
    {
        // The boat prefab carries only a GaragePlayer; the carousel clones it once for each ship.
        GameObject boat = Prefab<GaragePlayer>("Boat", null).gameObject;
        GarageMenu garage = Build<GarageMenu>("Shop", g =>
        {
            g.BoatPrefab = boat;
            g.ItemParent = new GameObject("Boats").transform;
        });
        // Two frames let the carousel create its boats before GetItem("Erie") is used.
        EngineHost.Frames(2);
        return garage;
    }

    /// <summary>
    /// Returns a three-level tavern at the given level. Level and LevelBuffer are equal, so no
    /// build is running, and Save stores them where the pages read them.
    /// </summary>
    static ShopData Tavern(int level)
    {
        ShopData tavern = BuildingData<ShopData>("Tavern", BuildingType.Tavern, 3);
        tavern.SaveData.Level = level;
        tavern.SaveData.LevelBuffer = level;
        tavern.Save();
        return tavern;
    }

    [Fact]
    public void J4_7_HireCrewAndFirstMates()
    {
        Account account = Account.Instance;
        account.HardCurrencyProperty.Property = 5000;
        GarageMenu garage = Shipyard();
        ShopData tavern = Tavern(1);

        CrewPage crew = Build<CrewPage>("CrewPage", c =>
        {
            c.CrewAmmountSlider = Child<Slider>(c, "Slider");
            c.CurrentFill = Child<Image>(c, "Fill");
            c.CrewAmmountText = Child<Text>(c, "Amount");
            c.RecruitButton = Button(c, "Recruit");
        });
        crew.MenuData = tavern;
        // The slider starts at the crew on board, 20 of a 45 limit, so there is nobody to pay for
        // and the button is off.
        Assert.Equal("20 / 45", crew.CrewAmmountText.text);
        Assert.False(crew.RecruitButton.Interactable);

        // 25 more hands at 12.5 gold each (half way from 20 to 5 at the tavern's middle tier).
        crew.CrewAmmountSlider.value = 1f;
        Assert.Equal("45 / 45", crew.CrewAmmountText.text);
        // 25 × 12.5 = 312.5; the button shows 312.
        Assert.Equal("312", crew.RecruitButton.Text.text);
        Click(crew.RecruitButton);
        // 5000 − 312 = 4688, and the Erie's crew becomes 45.
        Assert.Equal(4688, account.HardCurrencyProperty.Property);
        Assert.Equal(45, garage.GetItem("Erie").ShipSaveStats.CurrentCrew);

        // Morgan is for sale at 500 x 1.5 (his boosts' average) x 2; Anne is free.
        FirstMatesPage mates = FirstMates(tavern);
        CommanderUI anne = mates.Content.GetChild(0).GetComponent<CommanderUI>();
        CommanderUI morgan = mates.Content.GetChild(1).GetComponent<CommanderUI>();
        Assert.Equal("1500", morgan.HardCurrencyButton.Text.text);
        Click(morgan.HardCurrencyButton);
        // 4688 − 1500 = 3188. Buying Morgan also makes him the current first mate (index 1).
        Assert.Equal(3188, account.HardCurrencyProperty.Property);
        Assert.True(account.CommandorUnlocked(1));
        Assert.Equal(1, account.CurrentCommandorIndex.Property);
        Assert.True(morgan.Selected.gameObject.activeSelf);
        Assert.True(morgan.SelectButton.gameObject.activeSelf);

        Click(anne.SelectButton);
        Assert.Equal(0, account.CurrentCommandorIndex.Property);
        Assert.False(morgan.Selected.gameObject.activeSelf);

        EngineHost.Restart();
        Assert.Equal(3188, Account.Instance.HardCurrencyProperty.Property);
        Assert.Equal(45, Database.Instance.GetShipData("Erie").GetShipStats().CurrentCrew);
        Assert.True(Account.Instance.CommandorUnlocked(1));
        Assert.Equal(0, Account.Instance.CurrentCommandorIndex.Property);
    }

    static FirstMatesPage FirstMates(ShopData tavern)
    {
        FirstMatesPage mates = Build<FirstMatesPage>("FirstMatesPage", p =>
        {
            p.Content = Child<RectTransform>(p, "Content");
            p.FirstMatesPrefab = Prefab<CommanderUI>("FirstMate", m =>
            {
                m.Name = Child<Text>(m, "Name");
                m.Selected = Child<Image>(m, "Selected");
                m.HardCurrencyButton = Button(m, "Buy");
                m.SelectButton = Button(m, "Select");
                m.LevelRequiredButton = Button(m, "LevelRequired");
            });
        });
        mates.MenuData = tavern;
        return mates;
    }

    /// <summary>
    /// At level 0 Morgan shows only the level-required button, reading tier 2.
    /// </summary>
    [Fact]
    public void HiringWaitsForTheTavernsTier()
    {
        Shipyard();
        ShopData tavern = Tavern(0);

        // Morgan needs the tavern's second tier.
        CommanderUI morgan = FirstMates(tavern).Content.GetChild(1).GetComponent<CommanderUI>();
        Assert.True(morgan.LevelRequiredButton.gameObject.activeSelf);
        Assert.False(morgan.HardCurrencyButton.gameObject.activeSelf);
        Assert.Equal(I2.Loc.ScriptLocalization.Get("General/Tier") + " 2", morgan.LevelRequiredButton.Text.text);

        // The crew slider can't drop below the hands on board; 25 more cost 20 each at tier 1.
        CrewPage crew = Build<CrewPage>("CrewPage", c =>
        {
            c.CrewAmmountSlider = Child<Slider>(c, "Slider");
            c.CurrentFill = Child<Image>(c, "Fill");
            c.CrewAmmountText = Child<Text>(c, "Amount");
            c.RecruitButton = Button(c, "Recruit");
        });
        crew.MenuData = tavern;
        // A slider at 0 still reads the 20 already aboard.
        crew.CrewAmmountSlider.value = 0f;
        Assert.Equal("20 / 45", crew.CrewAmmountText.text);
        Assert.False(crew.RecruitButton.Interactable);
        crew.CrewAmmountSlider.value = 1f;
        // At the lowest tier a hand costs 20, so 25 × 20 = 500.
        Assert.Equal("500", crew.RecruitButton.Text.text);

        // The first mates page closed and opened again still follows the tavern: at tier 2 Morgan is for sale.
        morgan.transform.root.gameObject.SetActive(false);
        morgan.transform.root.gameObject.SetActive(true);
        tavern.SaveData.Level = 1;
        tavern.SaveData.LevelBuffer = 1;
        tavern.Save();
        Assert.True(morgan.HardCurrencyButton.gameObject.activeSelf);
    }

    #endregion

    #region J4.8 / J4.9 Market

    // The market page with its tier rows, the current-item picker and the hold/warehouse toggle.
    static T MarketPage<T>(ShopData market) where T : MarketBuyPage
    {
        // Only the buy page is built here; the product and tier prefabs stay inactive and are
        // cloned per tier and per item.
        MarketResourceItem product = Prefab<MarketResourceItem>("Product", p =>
        {
            p.Button = Button(p, "Button");
            p.Price = Child<Text>(p, "Price");
        });
        MarketTier tier = Prefab<MarketTier>("Tier", t =>
        {
            t.TierText = Child<Text>(t, "TierText");
            t.Content = Child<RectTransform>(t, "Products");
            t.MarketProductPrefab = product;
        });
        MarketCurrentItem current = Build<MarketCurrentItem>("CurrentItem", c =>
        {
            c.AmountText = Child<Text>(c, "Amount");
            c.OwendText = Child<Text>(c, "Owned");
            c.AddButton = Button(c, "Add");
            c.SubtractButton = Button(c, "Subtract");
            c.AddAll = Button(c, "AddAll");
            c.RemoveAll = Button(c, "RemoveAll");
        });
        UIToggleGroup toggle = Build<UIToggleGroup>("Inventories", g =>
        {
            g.UIButtons = new[] { Button(g, "Warehouse"), Button(g, "Hold") };
        });
        T page = Build<T>("MarketPage", p =>
        {
            p.MarketTierPrefab = tier;
            // The tier container is a loose object; tests reach the rows through the page, not
            // through this transform.
            p.Content = new GameObject("Tiers", typeof(RectTransform)).transform;
            p.MarketCurrentItem = current;
            p.ToggleGroup = toggle;
            p.BuyButton = Button(p, "Buy");
            p.ShipHold = Child<Text>(p, "Hold");
        });
        // The page reads its tabs from MenuData. The frame after it lets it lay out its tiers and
        // pick the first item.
        page.MenuData = market;
        EngineHost.Frame();
        return page;
    }

    /// <summary>
    /// Five levels, with the buy tab pricing lumber at the given factor and the sell tab at 0.5.
    /// </summary>
    static ShopData Market(float lumberMultiplier)
    {
        MarketBuyTab buy = ScriptableObject.CreateInstance<MarketBuyTab>();
        MarketBuyTab.MarketItem lumber = new MarketBuyTab.MarketItem();
        lumber.ItemType = ItemType.Lumber;
        lumber.Multiplier = lumberMultiplier;
        buy.ItemMultipliere = new[] { lumber };
        MarketSellTab sell = ScriptableObject.CreateInstance<MarketSellTab>();
        MarketBuyTab.MarketItem lumberSold = new MarketBuyTab.MarketItem();
        lumberSold.ItemType = ItemType.Lumber;
        lumberSold.Multiplier = 0.5f;
        sell.ItemMultipliere = new[] { lumberSold };
        return BuildingData<ShopData>("Market", BuildingType.Market, 5, buy, sell);
    }

    /// <summary>
    /// A pointer down and then up with no event data, with no click event in between.
    /// </summary>
    static void Press(UIButton button)
    {
        button.OnPointerDown(null);
        button.OnPointerUp(null);
    }

    [Fact]
    public void J4_8_BuyGoodsAtTheMarket()
    {
        Account account = Account.Instance;
        account.HardCurrencyProperty.Property = 1000;
        // The market opens the gold shop when the basket costs too much, so a MenuManager is built
        // even though this test never sees it.
        HubMenus();
        MarketBuyPage page = MarketPage<MarketBuyPage>(Market(1.2f));

        // Lumber (tier 1, 10 gold x 1.2) is picked first; the warehouse holds 50 of it.
        page.MarketCurrentItem.AddAll.OnPointerClick(null);
        // Lumber costs 10 × 1.2 = 12; the warehouse has room for 50, so the basket costs 600.
        Assert.Equal("600", page.BuyButton.Text.text);
        Assert.True(page.BuyButton.Interactable);

        Click(page.BuyButton);
        // 1000 − 600 = 400. The basket empties, so the price reads "0".
        Assert.Equal(400, account.HardCurrencyProperty.Property);
        Assert.Equal(50, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
        Assert.Equal("0", page.BuyButton.Text.text);

        // Into the ship's hold: 3 lumber for 36.
        Click(page.ToggleGroup.UIButtons[1]);
        // With the hold toggled, each press adds one lumber: 3 × 12 = 36, and 400 − 36 = 364.
        Press(page.MarketCurrentItem.AddButton);
        Press(page.MarketCurrentItem.AddButton);
        Press(page.MarketCurrentItem.AddButton);
        Click(page.BuyButton);
        Assert.Equal(364, account.HardCurrencyProperty.Property);
        Assert.Equal(3, account.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));

        EngineHost.Restart();
        Assert.Equal(364, Account.Instance.HardCurrencyProperty.Property);
        Assert.Equal(50, Account.Instance.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
        Assert.Equal(3, Account.Instance.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));
    }

    [Fact]
    public void MarketBasketStopsAtTheRoomLeft()
    {
        HubMenus();
        MarketBuyPage page = MarketPage<MarketBuyPage>(Market(1.2f));

        // A press past the warehouse's room adds nothing to the basket.
        page.MarketCurrentItem.AddAll.OnPointerClick(null);
        Press(page.MarketCurrentItem.AddButton);
        // The basket stays at 50, the warehouse's stack size, and the price at 600.
        Assert.Equal(50, page.MarketCurrentItem.Amount);
        Assert.Equal("600", page.BuyButton.Text.text);
    }

    [Fact]
    public void J4_9_SellGoodsAtTheMarket()
    {
        Account account = Account.Instance;
        account.HardCurrencyProperty.Property = 100;
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Lumber, 7));
        HubMenus();
        MarketSellPage page = MarketPage<MarketSellPage>(Market(1.2f));

        // 9 lumber asked of the 7 owned: the 7 are sold at 10 x 0.5 = 5 each.
        for (int i = 0; i < 9; i++)
        {
            Press(page.MarketCurrentItem.AddButton);
        }
        Click(page.BuyButton);

        // The presses ask for 9, but only the 7 owned are sold: 100 + 7 × 5 = 135.
        Assert.Equal(135, account.HardCurrencyProperty.Property);
        Assert.Equal(0, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
        Assert.Equal("0", page.BuyButton.Text.text);

        EngineHost.Restart();
        Assert.Equal(135, Account.Instance.HardCurrencyProperty.Property);
        Assert.Equal(0, Account.Instance.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
    }

    #endregion

    #region J4.11 Hub quests

    /// <summary>
    /// Each quest row's parts sit in private fields, filled by name. The quest and waiting objects
    /// switch between an open offer and a countdown.
    /// </summary>
    static QuestObjectiveUI QuestRow(Component board, string name)
    {
        QuestObjectiveUI row = Child<QuestObjectiveUI>(board, name);
        SetField(row, "questObjectiveText", Child<Text>(row, "Objective"));
        SetField(row, "rewardAmountText", Child<Text>(row, "Reward"));
        SetField(row, "acceptQuestButton", Child<UnityEngine.UI.Button>(row, "Accept"));
        SetField(row, "claimQuestButton", Child<UnityEngine.UI.Button>(row, "Claim"));
        SetField(row, "timer", Child<Text>(row, "Timer"));
        row.questDisplay = Child<RectTransform>(row, "Quest").gameObject;
        row.questWaitTimer = Child<RectTransform>(row, "Wait").gameObject;
        return row;
    }

    /// <summary>
    /// Six slots, filled before the page wakes so it can deal an offer to each.
    /// </summary>
    static DailyQuestPage DailyQuests()
    {
        return Build<DailyQuestPage>("DailyQuests", page =>
        {
            QuestObjectiveUI[] rows = new QuestObjectiveUI[6];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = QuestRow(page, "Quest" + i);
            }
            SetField(page, "QuestSlots", rows);
        });
    }

    static UnityEngine.UI.Button AcceptButton(QuestObjectiveUI row)
    {
        return Field<UnityEngine.UI.Button>(row, "acceptQuestButton");
    }

    static Text Timer(QuestObjectiveUI row)
    {
        return Field<Text>(row, "timer");
    }

    [Fact]
    public void J4_11_SeeAndTakeHubQuests()
    {
        // Tells Dispose to re-initialise the quest statics after this test.
        _questsUsed = true;
        // Reads the clean profile so no quest from an earlier test is held.
        QuestManager.Initialise();
        // One treasure map in hand, which the map badge counts later.
        Account.Instance.ActiveTreasureMaps.Property.Add(TreasureID.Treasure_2);

        // A delivery taken at a settlement earlier.
        QuestManager.CreateQuest(QuestType.Deliver, ItemType.Rum, LocationID.Settlement_Java, 5, 100, ItemType.None, 50, InventoryType.ShipInventory);

        // The daily board offers six quests; the player takes the first one for the hub (not a
        // delivery).
        UnityEngine.Random.InitState(4);
        // The seed fixes which six offers the board deals.
        DailyQuestPage page = DailyQuests();
        QuestObjectiveUI[] rows = Field<QuestObjectiveUI[]>(page, "QuestSlots");
        Assert.All(rows, row => Assert.True(row.questDisplay.activeSelf));
        // The first offer that is not a delivery; the test expects the seed to deal at least one,
        // or the index is −1.
        int taken = Array.FindIndex(rows, row => !Field<Text>(row, "questObjectiveText").text.StartsWith("Deliver"));
        string offer = Field<Text>(rows[taken], "questObjectiveText").text;
        AcceptButton(rows[taken]).onClick.Invoke();
        // The delivery already held plus the one just taken.
        Assert.Equal(2, QuestManager.TotalQuestsCount);
        Assert.Contains(QuestManager.Quests.Cast<Quest>(), q => q.Description == offer);

        // The slot waits 24 hours for its next offer, counting down, and remembers it.
        Assert.False(rows[taken].questDisplay.activeSelf);
        // The slot shows 24 hours as hh:mm:ss; 2 seconds of engine time take it to 23:59:58.
        Assert.Equal("24:00:00", Timer(rows[taken]).text);
        EngineHost.RunFor(2f);
        Assert.Equal("23:59:58", Timer(rows[taken]).text);
        // Switching the page off saves the timers.
        page.gameObject.SetActive(false);
        // Timers are saved in seconds, one per slot, joined by '%'. The taken slot's 86400 less
        // the 2 seconds run leaves 86397 or 86398; the other five are "0".
        string[] saved = SecurePlayerPrefs.GetString("AllDailyQuestTimers", string.Empty).Split('%');
        Assert.InRange(int.Parse(saved[taken]), 86397, 86398);
        Assert.Equal(5, saved.Count(t => t == "0"));

        // The hub's quest page lists the hub quests (collect and kill) that the player holds.
        ActiveQuests hubQuests = Build<ActiveQuests>("HubQuests", q =>
        {
            q.LocationID = LocationID.Hub;
            SetField(q, "QuestSlots", new[] { QuestRow(q, "Row0"), QuestRow(q, "Row1") });
        });
        QuestObjectiveUI[] hubRows = Field<QuestObjectiveUI[]>(hubQuests, "QuestSlots");
        Assert.True(hubRows[0].gameObject.activeSelf);
        Assert.False(hubRows[1].gameObject.activeSelf);
        Assert.Equal(offer, Field<Text>(hubRows[0], "questObjectiveText").text);

        // The map's badge counts the treasure maps in hand.
        ActiveTreasureQuestsCount badge = Build<ActiveTreasureQuestsCount>("MapBadge", b =>
        {
            SetField(b, "TreasureQuestsText", Child<Text>(b, "Count"));
            SetField(b, "NotificationObject", Child<RectTransform>(b, "Notification").gameObject);
        });
        Assert.Equal("1", Field<Text>(badge, "TreasureQuestsText").text);

        // Reopened 1.5 h after the save (stamped in seconds since 2000, so also across New Year),
        // the taken quest is still held and the slot waits 1.5 h less.
        EngineHost.Restart();
        // Sets the last save 5400 seconds, 1.5 hours, before now in the same seconds-since-2000
        // clock, so the timer loads with that time gone.
        SecurePlayerPrefs.SetInt("TotalSecondsSinceLastSave", (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds - 5400);
        QuestManager.Initialise();
        Assert.Equal(2, QuestManager.TotalQuestsCount);
        QuestObjectiveUI[] again = Field<QuestObjectiveUI[]>(DailyQuests(), "QuestSlots");
        Assert.False(again[taken].questDisplay.activeSelf);
        // About 86398 − 5400 = 80998 seconds is left, so the timer starts with 22:29.
        Assert.StartsWith("22:29", Timer(again[taken]).text);
        Assert.Equal(5, again.Count(row => row.questDisplay.activeSelf));
    }

    [Fact]
    public void AFullQuestListTakesNoMoreAndNoMapsHideTheBadge()
    {
        _questsUsed = true;
        QuestManager.Initialise();
        // Fills the quest list to its limit with collect quests.
        for (int i = 0; i < QuestManager.QUESTS_MAX; i++)
        {
            QuestManager.CreateQuest(QuestType.Collect, ItemType.Stone, 5, 100, ItemType.None, 50, InventoryType.HubInventory);
        }
        QuestObjectiveUI[] rows = Field<QuestObjectiveUI[]>(DailyQuests(), "QuestSlots");
        // With the list full the accept does nothing: the count stays the same, the offer stays
        // shown, and no timer starts.
        AcceptButton(rows[0]).onClick.Invoke();
        Assert.Equal(QuestManager.QUESTS_MAX, QuestManager.TotalQuestsCount);
        Assert.True(rows[0].questDisplay.activeSelf);
        // The default passed here equals the expected text, so a missing key also passes; a saved
        // entry must be all zeros.
        Assert.Equal("0%0%0%0%0%0", SecurePlayerPrefs.GetString("AllDailyQuestTimers", "0%0%0%0%0%0"));

        ActiveTreasureQuestsCount badge = Build<ActiveTreasureQuestsCount>("MapBadge", b =>
        {
            SetField(b, "TreasureQuestsText", Child<Text>(b, "Count"));
            SetField(b, "NotificationObject", Child<RectTransform>(b, "Notification").gameObject);
        });
        // With no treasure maps the badge's notification object is off.
        Assert.False(Field<GameObject>(badge, "NotificationObject").activeSelf);
    }

    #endregion

    #region J4.12 Cargo

    /// <summary>
    /// An inactive slot prefab with an icon, a capacity bar and an amount text.
    /// </summary>
    static InventorySlot SlotPrefab(string name)
    {
        return Prefab<InventorySlot>(name, slot =>
        {
            slot.Spritefield = Child<Image>(slot, "Icon");
            slot.CapacitySlider = Child<Image>(slot, "Capacity");
            slot.AmountText = Child<Text>(slot, "Amount");
        });
    }

    /// <summary>
    /// The parts of the warehouse page that the cargo tests drive: the transfer dialog and the two
    /// inventories.
    /// </summary>
    class Warehouse
    {
        public InventoryTransfer Transfer;
        public WarehouseInventory Stock;
        public ShipInventory Hold;
    }

    // The warehouse page: the transfer screen, the warehouse's five tiers and the ship's hold.
    static Warehouse WarehouseScene()
    {
        Warehouse w = new Warehouse();
        w.Transfer = Build<InventoryTransfer>("TransferGoods", t =>
        {
            t.TransferScreen = Child<RectTransform>(t, "TransferScreen").gameObject;
            t.ThrowOverboardScreen = Child<RectTransform>(t, "ThrowOverboard").gameObject;
            t.ItemStats = Database.Instance.GlobalStats;
            t.Amount = Child<Text>(t, "Amount");
            t.CurrentSelectedIcon = Child<Image>(t, "Icon");
            t.CurrentSelectedAmount = Child<Text>(t, "SelectedAmount");
            t.CurrentSelectedCapacitySlider = Child<Image>(t, "Capacity");
            t.CurrentSelectedName = Child<Text>(t, "Name");
            t.TitleText = Child<Text>(t, "Title");
        });
        InventorySlot tierSlot = SlotPrefab("TierSlot");
        WarehouseTierUI tierPrefab = Prefab<WarehouseTierUI>("Tier", tier =>
        {
            tier.TierText = Child<Text>(tier, "TierText");
            tier.InventorySlots = new InventorySlot[4];
            // The four slots are cloned into each tier prefab before the inventory clones the tier
            // itself.
            for (int i = 0; i < 4; i++)
            {
                tier.InventorySlots[i] = UnityEngine.Object.Instantiate(tierSlot, tier.transform);
            }
        });
        w.Stock = Build<WarehouseInventory>("Warehouse", inv =>
        {
            inv.gameObject.AddComponent<ScrollRect>();
            inv.InventoryType = InventoryType.HubInventory;
            SetField(inv, "WarehouseTierPrefab", tierPrefab.gameObject);
            SetField(inv, "TierParent", Child<RectTransform>(inv, "Tiers"));
        });
        InventorySlot holdSlot = SlotPrefab("HoldSlot");
        w.Hold = Build<ShipInventory>("Hold", inv =>
        {
            inv.gameObject.AddComponent<ScrollRect>();
            inv.InventoryType = InventoryType.ShipInventory;
            SetField(inv, "SlotPrefab", holdSlot.gameObject);
            SetField(inv, "SlotParent", Child<RectTransform>(inv, "Slots"));
        });
        // One frame lets both inventories fill their slots from the account.
        EngineHost.Frame();
        return w;
    }

    /// <summary>
    /// The first slot that holds this item, or null when none does.
    /// </summary>
    static InventorySlot SlotOf(Inventory inventory, ItemType type)
    {
        return inventory.InventorySlotsClone.Find(slot => slot.Type == type && slot.CurrentAmount > 0);
    }

    [Fact]
    public void J4_12_MoveCargoBetweenHoldAndWarehouse()
    {
        Account account = Account.Instance;
        account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 6));
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Stone, 10));
        List<string> changes = new List<string>();
        // Records each change as inventory and item names joined by ':', in the order they fire.
        EventManager.GenericDoubleDelegate<InventoryType, ItemType> onChanged = (inventory, item) => changes.Add(inventory + ":" + item);
        HubEvents.OnItemAmountChanged += onChanged;
        try
        {
            Warehouse w = WarehouseScene();

            // 4 of the 6 lumber go ashore: all, then two back.
            SlotOf(w.Hold, ItemType.Lumber).OnClick();
            Assert.True(w.Transfer.TransferScreen.activeSelf);
            Assert.True(w.Transfer.ThrowOverboardScreen.activeSelf);
            // All six, less two with the arrow, leaves 4 to move ashore.
            w.Transfer.OnAllClick();
            w.Transfer.OnArrowClick(-2);
            Assert.Equal("x4", w.Transfer.Amount.text);
            w.Transfer.DoTransfer();
            Assert.False(w.Transfer.TransferScreen.activeSelf);
            Assert.Equal(2, account.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));
            Assert.Equal(4, account.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
            Assert.Contains("HubInventory:Lumber", changes);
            Assert.Contains("ShipInventory:Lumber", changes);

            // Stone comes aboard, one at a time with the arrow held down.
            SlotOf(w.Stock, ItemType.Stone).OnClick();
            Assert.False(w.Transfer.ThrowOverboardScreen.activeSelf);
            w.Transfer.OnArrowDown(1);
            // Holding the arrow for 0.6 s adds stone one at a time. The test takes the amount
            // shown and only needs 2 to 10.
            EngineHost.RunFor(0.6f);
            w.Transfer.OnArrowUp(1);
            int moved = int.Parse(w.Transfer.Amount.text.Substring(1));
            Assert.InRange(moved, 2, 10);
            w.Transfer.DoTransfer();
            Assert.Equal(moved, account.GetItemCount(InventoryType.ShipInventory, ItemType.Stone));
            Assert.Equal(10 - moved, account.GetItemCount(InventoryType.HubInventory, ItemType.Stone));

            // The last lumber goes over the side.
            SlotOf(w.Hold, ItemType.Lumber).OnClick();
            w.Transfer.OnAllClick();
            w.Transfer.ThrowOverboard();
            Assert.Equal(0, account.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));

            // The warehouse's stone is sold off at its base price of 10.
            InventorySlot stone = SlotOf(w.Stock, ItemType.Stone);
            int gold = account.HardCurrencyProperty.Property;
            w.Transfer.ConvertItemToCurrency(stone, stone.CurrentAmount);
            // Whatever stone is still in the warehouse sells at 10 each.
            Assert.Equal(gold + (10 - moved) * 10, account.HardCurrencyProperty.Property);

            // 30 stone aboard, two stacks of the hold, all unloaded at once into the warehouse.
            bool taken;
            int left, stock = account.GetItemCount(InventoryType.HubInventory, ItemType.Stone);
            // Tops the hold up to 30 stone, filling two slots. The warehouse count is taken first
            // so the unload is measured against it.
            w.Hold.ReceiveItem(ItemType.Stone, 30 - moved, out taken, out left);
            // Moves everything from the hold into the warehouse at once.
            Build<InventoryTransferSimple>("TransferAll", t => { t.Left = w.Stock; t.Right = w.Hold; }).TransferAll();
            Assert.Equal(stock + 30, account.GetItemCount(InventoryType.HubInventory, ItemType.Stone));

            // The restart shows the 4 lumber ashore, the stone, and the empty hold were all
            // stored.
            EngineHost.Restart();
            Assert.Equal(4, Account.Instance.GetItemCount(InventoryType.HubInventory, ItemType.Lumber));
            Assert.Equal(stock + 30, Account.Instance.GetItemCount(InventoryType.HubInventory, ItemType.Stone));
            Assert.Equal(0, Account.Instance.GetItemCount(InventoryType.ShipInventory, ItemType.Stone));
            Assert.Equal(0, Account.Instance.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));
        }
        finally
        {
            HubEvents.OnItemAmountChanged -= onChanged;
        }
    }

    [Fact]
    public void CargoMovesOnlyIntoTheRoomLeft()
    {
        Account account = Account.Instance;
        // The Erie's hold: 4 slots of 19, three of them full of lumber.
        account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 57));
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Stone, 25));
        Warehouse w = WarehouseScene();

        // One slot of stone fits; the picker stops there.
        SlotOf(w.Stock, ItemType.Stone).OnClick();
        // Asking for 25 stops at 19: the hold has 4 slots of 19 (76), and 57 lumber fill three of
        // them.
        w.Transfer.OnArrowClick(25);
        Assert.Equal("x19", w.Transfer.Amount.text);
        w.Transfer.DoTransfer();
        Assert.Equal(19, account.GetItemCount(InventoryType.ShipInventory, ItemType.Stone));
        Assert.Equal(6, account.GetItemCount(InventoryType.HubInventory, ItemType.Stone));

        // A full hold takes nothing: the transfer screen stays shut.
        SlotOf(w.Stock, ItemType.Stone).OnClick();
        // With no room left, clicking the stone does not open the dialog.
        Assert.False(w.Transfer.TransferScreen.activeSelf);

        // Nothing picked, nothing moved.
        SlotOf(w.Hold, ItemType.Lumber).OnClick();
        // With nothing picked, the transfer moves nothing and closes the dialog.
        w.Transfer.OnNoneClick();
        w.Transfer.DoTransfer();
        Assert.Equal(57, account.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));
        Assert.False(w.Transfer.TransferScreen.activeSelf);
    }

    #endregion

    #region J4.13 Pedestrians

    /// <summary>
    /// A marker at ground height at the given x and z.
    /// </summary>
    static Transform Point(string name, float x, float z)
    {
        Transform point = new GameObject(name).transform;
        point.position = new Vector3(x, 0, z);
        return point;
    }

    [Fact]
    public void J4_13_TownPedestriansWalkTheHub()
    {
        GameObject body = Scene.Prefab("Sailor", true);
        body.AddComponent<Animator>();
        GameObject drunkBody = Scene.Prefab("Drunk", true);
        drunkBody.AddComponent<Animator>();
        Pedestrian prefab = Prefab<Pedestrian>("Pedestrian", p =>
        {
            p.agent = p.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
            p.PedestrianSpawn = Child<RectTransform>(p, "Spawn");
            p.NormalSpeed = new Vector2(1, 2);
            p.DrunkSpeed = new Vector2(0.5f, 1);
            p.NormalPedestrians.Add(body);
            p.DrunkPedestrians.Add(drunkBody);
        });
        List<Transform> market = new List<Transform> { Point("Market", 100, 0), Point("Harbour", 100, 100) };
        List<Transform> tavern = new List<Transform> { Point("Tavern", -100, 0) };
        TownPedestriansManager town = Build<TownPedestriansManager>("Pedestrians", m =>
        {
            m.amountOfNormalPedestrians = 2;
            m.amountOfDrunkPedestrians = 1;
            m.PedestrianPrefab = prefab.gameObject;
            m.PederstrianParent = new GameObject("Walkers");
            m.Buildings = new TownPedestriansManager.TownBuildings();
            m.Buildings.NormalSpawnPoints.AddRange(new[] { Point("Street1", 0, 10), Point("Street2", 0, 20) });
            m.Buildings.DrunkSpawnPoints.Add(Point("Alley", 0, -10));
            m.Buildings.NormalDestinations.AddRange(market);
            m.Buildings.DrunkDestinations.AddRange(tavern);
            m.Buildings.HouseSpawnPoints.Add(Point("House", 0, 0));
        });
        EngineHost.Frame();

        Pedestrian[] walkers = town.PederstrianParent.GetComponentsInChildren<Pedestrian>();
        // Two normal walkers and one drunk one; the test expects the drunk to come last.
        Assert.Equal(3, walkers.Length);
        Pedestrian drunk = walkers[2];
        Assert.Equal(new Vector3(-100, 0, 0), drunk.agent.destination);
        Assert.InRange(drunk.agent.speed, 0.5f, 1f);
        // The body is cloned as the walker's last child.
        Assert.Equal(drunkBody.name + "(Clone)", drunk.transform.GetChild(drunk.transform.childCount - 1).name);
        for (int i = 0; i < 2; i++)
        {
            Assert.Contains(walkers[i].agent.destination, market.ConvertAll(t => t.position));
            Assert.InRange(walkers[i].agent.speed, 1f, 2f);
        }

        // The fastest walker gets way first.
        List<Pedestrian> bySpeed = new List<Pedestrian>(walkers);
        // Sorted fastest first, the walkers' avoidance priorities must read 0, 1, 2, so the
        // fastest has the lowest priority value.
        bySpeed.Sort((a, b) => b.agent.speed.CompareTo(a.agent.speed));
        for (int i = 0; i < bySpeed.Count; i++)
        {
            Assert.Equal(i, bySpeed[i].agent.avoidancePriority);
        }

        // They walk toward their goals.
        float before = Vector3.Distance(drunk.transform.position, drunk.agent.destination);
        EngineHost.RunFor(5f);
        // At least 0.5 units a second for 5 seconds gives 2.5 units, so more than 2 of the
        // distance should be gone.
        Assert.True(Vector3.Distance(drunk.transform.position, drunk.agent.destination) < before - 2f);
    }

    #endregion

    #region J4.10 Repair

    [Fact]
    public void J4_10_RepairTheShip()
    {
        Account account = Account.Instance;
        account.HardCurrencyProperty.Property = 1000;
        // The ship is down to three quarters of its health.
        PlayerData.SetHealthModifier(0.75f);

        ShipHealthUI ui = Build<ShipHealthUI>("ShipHealth", h =>
        {
            SetField(h, "shipHealthBar", Child<Image>(h, "Bar"));
            SetField(h, "repairShipButton", Button(h, "Repair"));
            SetField(h, "shipRepairCostText", Child<Text>(h, "Cost"));
            SetField(h, "GoldLocation", h.transform);
            SetField(h, "canvasGroup", h.gameObject.AddComponent<CanvasGroup>());
        });
        // The cost text and repair button are private fields, read by name.
        Text cost = Field<Text>(ui, "shipRepairCostText");
        UIButton repair = Field<UIButton>(ui, "repairShipButton");

        // 20 % of 1000 gold is 200 (under the hull cap), a quarter of it missing: 50.
        Assert.Equal("50", cost.text);
        Assert.True(repair.Interactable);

        Click(repair);
        // 20 % of 1000 is 200, and a quarter of it is 50: 1000 − 50 = 950. The ship is back to
        // full health, so the cost reads 0 and the button is off.
        Assert.Equal(950, account.HardCurrencyProperty.Property);
        Assert.Equal(1f, PlayerData.GetHealthModifier());
        Assert.Equal("0", cost.text);
        Assert.False(repair.Interactable);

        // The gold and the repaired health are read again after the restart.
        EngineHost.Restart();
        Assert.Equal(950, Account.Instance.HardCurrencyProperty.Property);
        Assert.Equal(1f, PlayerData.GetHealthModifier());
    }

    #endregion
}
