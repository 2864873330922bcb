/*
 * Tests for the shop features: the flag shop, free currency for rewarded videos, real-money store
 * products, spending gems, the rotating daily offer, the shipyard carousel with its buy, select
 * and upgrade controls, and the shop preview. Each test builds its scene in code from inactive
 * GameObjects, wires the serialized fields, then activates them and steps the engine with
 * EngineHost.Frame, Frames or RunFor. Every check goes through the Account singleton's currencies
 * and SecurePlayerPrefs. EngineHost.Restart checks that state outlives a restart, and the scene
 * must then be built again before asserting on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.UI;
using Xunit;
using static Scene;

/// <summary>
/// Each fact starts from the fresh account that GameTest provides. The tests rely on it starting
/// with 0 gold and 5 gems: GemShop_TooFewGemsBuysNothingAndOpensTheShop asserts exactly those
/// amounts before any purchase.
/// </summary>
public class ShopTests : GameTest
{
    public override void Dispose()
    {
        // The shipyard's OnDisable/OnDestroy call Account and MenuManager: take it down while they
        // still exist, so the engine reset does not bring them back mid-teardown.
        foreach (var ui in UnityEngine.Object.FindObjectsOfType<ShipStatsBaseUI>())
            UnityEngine.Object.DestroyImmediate(ui.gameObject);
        foreach (var menu in UnityEngine.Object.FindObjectsOfType<WelbeVel.Garage.GarageMenu>())
            UnityEngine.Object.DestroyImmediate(menu.gameObject);
        base.Dispose();
    }

    // ---------- scene helpers ----------

    /// <summary>The store singleton; its products are listed with the store on the next frame.</summary>
    private static IAPManager Store()
    {
        IAPManager iap = IAPManager.Instance;
        EngineHost.Frame();
        return iap;
    }

    /// <summary>
    /// Unity runs Awake and OnEnable on an active GameObject as soon as a component is added.
    /// Creating the object inactive lets callers fill serialized fields first and then call
    /// SetActive(true), so those callbacks see a wired component. With rect set, the object gets a
    /// RectTransform for UI parents.
    /// </summary>
    private static GameObject Inactive(string name, Transform parent = null, bool rect = false)
    {
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.SetActive(false);
        // worldPositionStays is false, so the child keeps its local position, rotation and scale
        // instead of being adjusted to keep its world pose.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Unlike Inactive, the object is created active and always with a RectTransform. It is used
    /// for plain pages and containers that carry no component needing setup.
    /// </summary>
    private static RectTransform Rect(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    /// <summary>A MenuManager holding the shop menu ("IAP") that Account opens when money runs out.</summary>
    private static MenuManager ShopMenus()
    {
        GameObject go = Inactive("Menus");
        MenuManager manager = go.AddComponent<MenuManager>();
        GameObject shop = new GameObject("IAP", typeof(RectTransform));
        shop.transform.SetParent(go.transform, false);
        manager.Menus = new[] { new MenuInfo { Name = "IAP", MenuRect = (RectTransform)shop.transform } };
        // Activated only after Menus is assigned, so the manager's enable logic finds the "IAP"
        // entry that Account opens when a purchase lacks money.
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Calls the UIButton's click handler directly with an event that has no EventSystem, so a
    /// click runs without raycasts or input. The component passed must share its GameObject with a
    /// UIButton, or GetComponent returns null and the call throws.
    /// </summary>
    private static void Tap(Component button)
    {
        button.GetComponent<UIButton>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
    }

    /// <summary>
    /// Gold is the hard currency and Gems the IAP currency. The test names use these words
    /// throughout.
    /// </summary>
    private static int Gold
    {
        get { return Account.Instance.HardCurrencyProperty.Property; }
    }

    private static int Gems
    {
        get { return Account.Instance.IapCurrencyProperty.Property; }
    }

    // ---------- J5.10 flag shop ----------

    private static FlagShop FlagShopScene(int slots)
    {
        // Builds the flag shop with a given number of icon slots. Owned relies on each slot being
        // a parent holding "Purchase", "Owned" and "Icon" children.
        GameObject root = Inactive("FlagShop", null, true);
        FlagShop shop = root.AddComponent<FlagShop>();
        shop.CurrentFlagImage = Child<Image>("Current", root.transform);
        shop.TextPageCount = Child<Text>("Pages", root.transform);
        shop.NextButton = Child<UIButton>("Next", root.transform);
        shop.PreviousButton = Child<UIButton>("Previous", root.transform);
        shop.Icons = new Image[slots];
        for (int i = 0; i < slots; i++)
        {
            GameObject slot = new GameObject("Slot" + i, typeof(RectTransform));
            slot.transform.SetParent(root.transform, false);
            new GameObject("Purchase", typeof(RectTransform)).transform.SetParent(slot.transform, false);
            new GameObject("Owned", typeof(RectTransform)).transform.SetParent(slot.transform, false);
            shop.Icons[i] = Child<Image>("Icon", slot.transform);
        }
        // All fields are wired before activation, and the following frame lets Start run so the
        // first page and the page count are drawn before the caller asserts.
        root.SetActive(true);
        EngineHost.Frame();
        return shop;
    }

    /// <summary>
    /// Reads ownership from the "Owned" sibling of the slot's icon. It checks activeSelf, which
    /// reflects the flag the shop sets, not whether a parent is active.
    /// </summary>
    private static bool Owned(FlagShop shop, int slot)
    {
        return shop.Icons[slot].transform.parent.Find("Owned").gameObject.activeSelf;
    }

    /// <summary>
    /// With 50 gold, buying Spain leaves 30, so a flag costs 20. The other flag-shop tests use the
    /// same price: 19 gold is one short and 20 gold buys exactly one.
    /// </summary>
    [Fact]
    public void J5_10_BuyAndFlyAFlag()
    {
        Account.Instance.HardCurrencyProperty.AddCurrency(50);
        FlagShop shop = FlagShopScene(2);

        // National page 1: UnitedKingdom, Spain; page 3: France, Default (always owned).
        Assert.Equal("1 / 3", shop.TextPageCount.text);
        Assert.False(Owned(shop, 1));
        // Slot 1 on page 1 is Spain, so buying it both charges and equips it.
        shop.Purchase(1);

        Assert.Equal(30, Gold);
        Assert.True(Owned(shop, 1));
        Assert.Equal("Spain", SecurePlayerPrefs.GetString("CurrentFlag", "Default"));

        // Equipping an owned flag is free.
        shop.Next();
        // Two Next calls move from page 1 to page 3 of 3.
        shop.Next();
        Assert.Equal("3 / 3", shop.TextPageCount.text);
        // Slot 1 on page 3 is Default, already owned, so the gold stays at 30.
        shop.Purchase(1);
        Assert.Equal(30, Gold);
        // The fallback here is the empty string, not "Default", so the assert only passes if
        // "Default" was really saved as the current flag.
        Assert.Equal("Default", SecurePlayerPrefs.GetString("CurrentFlag", string.Empty));

        EngineHost.Restart();
        // After the restart the scene is rebuilt and opens on page 1 again. Spain in slot 1 is
        // still owned, while UnitedKingdom in slot 0 was never bought.
        shop = FlagShopScene(2);
        Assert.True(Owned(shop, 1));
        Assert.False(Owned(shop, 0));
        Assert.Equal(30, Gold);
    }

    /// <summary>
    /// Uses 19 gold, one short of the 20-gold price seen in J5_10, to check the not-enough-money
    /// path.
    /// </summary>
    [Fact]
    public void FlagShop_TooLittleGoldBuysNothingAndOpensTheShop()
    {
        MenuManager menus = ShopMenus();
        Account.Instance.HardCurrencyProperty.AddCurrency(19);
        FlagShop shop = FlagShopScene(4);
        // ShowSpecial switches to another page set before slot 0 is bought. Four slots are built
        // so that set's page can be filled.
        shop.ShowSpecial();

        shop.Purchase(0);

        Assert.Equal(19, Gold);
        Assert.False(Owned(shop, 0));
        // Because the fallback is "Default", this passes whether nothing or "Default" was saved.
        // What it rules out is the special flag being equipped.
        Assert.Equal("Default", SecurePlayerPrefs.GetString("CurrentFlag", "Default"));
        // The failed purchase is expected to open the "IAP" menu through the MenuManager built by
        // ShopMenus.
        Assert.Equal("IAP", menus.CurrentMenu.Name);
    }

    // ---------- J5.11 free currency for a video ----------

    private static FreeMoneyButton FreeMoneyScene(CurrencyType currency, out ReceivedCurrencyMessage message)
    {
        // The ad handler is built inactive so the private preload flag can be set by reflection
        // before it wakes. Otherwise no rewarded video would be loaded ahead of the first tap.
        GameObject ads = Inactive("Ads");
        AdMobHandler admob = ads.AddComponent<AdMobHandler>();
        SetField(admob, "shouldPreloadRewardedVideo", true);
        ads.SetActive(true);

        GameObject menus = Inactive("Menus");
        MenuManager manager = menus.AddComponent<MenuManager>();
        GameObject popup = new GameObject("Received", typeof(RectTransform));
        popup.transform.SetParent(menus.transform, false);
        message = popup.AddComponent<ReceivedCurrencyMessage>();
        message.AmountText = Child<Text>("Amount", popup.transform);
        // The menu entry name must match the button's MessageMenu value below. The reward popup is
        // found by that name.
        manager.Menus = new[] { new MenuInfo { Name = "Received", MenuRect = (RectTransform)popup.transform } };
        menus.SetActive(true);

        GameObject go = Inactive("FreeGold", null, true);
        go.AddComponent<UIButton>();
        FreeMoneyButton button = go.AddComponent<FreeMoneyButton>();
        button.currencyType = currency;
        button.MessageMenu = "Received";
        go.SetActive(true);
        // Two frames let the ad handler, menus and button finish Awake and Start, and let the
        // preload complete, before the first tap.
        EngineHost.Frames(2);
        return button;
    }

    /// <summary>
    /// Expected reward for one fully watched video: 25 of the configured currency, here gems. The
    /// popup shows "+25" and the "Received" menu becomes current.
    /// </summary>
    [Fact]
    public void J5_11_FreeCurrencyForAWatchedVideo()
    {
        ReceivedCurrencyMessage message;
        FreeMoneyButton button = FreeMoneyScene(CurrencyType.IAPCurrency, out message);

        int gems = Gems;
        // Only the next video is marked as watched to the end. Without this flag the video counts
        // as closed early.
        GoogleMobileAds.Api.AdStandIn.CompleteNextVideo = true;
        Tap(button);

        Assert.Equal(gems + 25, Gems);
        // Only the chosen currency grows: with CurrencyType.IAPCurrency, gold stays 0.
        Assert.Equal(0, Gold);
        Assert.Equal("+25", message.AmountText.text);
        Assert.Equal("Received", MenuManager.Instance.CurrentMenu.Name);
    }

    /// <summary>
    /// Three taps: an early close grants nothing, and then a tap with no video loaded grants
    /// nothing. The 25 gold only arrives on the third tap, after a frame has passed.
    /// </summary>
    [Fact]
    public void FreeMoney_VideoClosedEarlyOrNotLoadedGrantsNothing()
    {
        ReceivedCurrencyMessage message;
        FreeMoneyButton button = FreeMoneyScene(CurrencyType.HardCurrency, out message);

        // Closed before the end.
        Tap(button);
        // The popup stays inactive as well as the gold staying at 0, so nothing tells the player
        // about a reward that was never given.
        Assert.Equal(0, Gold);
        Assert.False(message.gameObject.activeSelf);

        // No video loaded yet: the tap only loads one; the next tap plays it.
        GoogleMobileAds.Api.AdStandIn.CompleteNextVideo = true;
        Tap(button);
        Assert.Equal(0, Gold);
        // The frame between the second and third taps gives the video requested by the second tap
        // time to load.
        EngineHost.Frame();
        Tap(button);
        Assert.Equal(25, Gold);
    }

    // ---------- J5.5 / J5.6 real-money purchases ----------

    private static GemPack GemPackScene(string productId, out IAPGetPrice price)
    {
        // The pack and the IAPGetPrice banner read the same product ID from separate components.
        // This lets one test check that both show the same store price. The object is activated
        // here but not stepped, so callers must run frames before reading any text.
        GameObject go = Inactive("GemPack", null, true);
        GemPack pack = go.AddComponent<GemPack>();
        pack.ProductId = productId;
        pack.PriceText = Child<Text>("Price", go.transform);
        pack.DescriptionText = Child<Text>("Amount", go.transform);
        GameObject banner = new GameObject("Banner", typeof(RectTransform));
        banner.transform.SetParent(go.transform, false);
        price = banner.AddComponent<IAPGetPrice>();
        price.IAPProduct = productId;
        price.PriceText = Child<Text>("Price", banner.transform);
        go.SetActive(true);
        return pack;
    }

    [Fact]
    public void J5_5_BuyGemsWithRealMoney()
    {
        // Registers store metadata for "gems_small": a localized price string, a title, a
        // description and a decimal price in EUR. Both price labels are expected to show the
        // localized string unchanged.
        StandInStore.SetMetadata("gems_small", new ProductMetadata("1,99 EUR", "Gems", "100 gems", "EUR", 1.99m));
        IAPGetPrice price;
        GemPack pack = GemPackScene("gems_small", out price);
        EngineHost.Frames(2);

        // The pack's amount text shows 100, the number of gems that product grants, as the later
        // paid purchase confirms.
        Assert.Equal("100", pack.DescriptionText.text);
        Assert.Equal("1,99 EUR", pack.PriceText.text);
        Assert.Equal("1,99 EUR", price.PriceText.text);

        int gems = Gems;
        int failed = 0;
        // Counts failures raised by the product itself. This tells an answered but unpaid purchase
        // apart from one that never reached the store.
        pack.IAPProduct.OnPurchaseFailed += () => failed++;

        // The store answers unpaid: nothing is granted.
        pack.Purchase();
        EngineHost.Frame();
        Assert.Equal(1, failed);
        Assert.Equal(gems, Gems);

        // SetPaid marks only "gems_small" as paid. J5_6 instead uses AnswerPaid, which makes every
        // purchase paid.
        StandInStore.SetPaid("gems_small");
        pack.Purchase();
        EngineHost.Frame();
        Assert.Equal(gems + 100, Gems);
        // Expected bookkeeping after one paid purchase of 100 gems: the total IAP currency bought
        // is saved as 100, and ads are no longer allowed.
        Assert.Equal(100, SecurePlayerPrefs.GetInt("PurchasedIAPCurrency", 0));
        Assert.False(Account.Instance.CanShowAd);
        // A consumable is never owned: it can be bought again.
        Assert.False(pack.IAPProduct.IsPurchased);

        // A chest bought with real money where no treasure scene loader is present: its gold is saved.
        WelbeVel.MiniGames.Treasury.TreasureSceneLoaderUI.Instance = null;
        // TreasureSceneLoaderUI.Instance was cleared on the line above, so no loader exists. The
        // test expects the chest's gold to be added and saved, not to wait for a treasure scene.
        int gold = Gold;
        StandInStore.SetPaid("chest_pack");
        IAPManager.Instance.BuyProduct("chest_pack");
        EngineHost.Frame();
        Assert.True(Gold > gold);
        gold = Gold;
        EngineHost.Restart();
        // After Restart the store is fetched again before Gold is read. This mirrors the rest of
        // the file, where every restart is followed by rebuilding what is read next.
        Store();
        Assert.Equal(gold, Gold);
    }

    [Fact]
    public void J5_6_ShipPurchaseUnlocksTheShipAndIsKept()
    {
        // Starting from a fresh account, the ship product is not yet owned, so the later true
        // result must come from the offer purchase.
        IAPManager iap = Store();
        IAPProduct ship = iap.GetProduct("ship_nicholas");
        Assert.False(ship.IsPurchased);

        StandInStore.AnswerPaid = true;
        iap.BuyProduct("ship_nicholas_offer");
        EngineHost.Frame();

        // The offer belongs to the ship's product group: the ship counts as bought.
        Assert.True(ship.IsPurchased);
        Assert.True(Database.Instance.GetShipData("Nicholas").GetShipStats().Unlocked);
        // Starting from 0 gold, the ship purchase grants 2000 gold as well as unlocking the ship.
        Assert.Equal(2000, Gold);
        Assert.False(Account.Instance.CanShowAd);

        // Ownership outlives a restart, also for the group's offer product.
        EngineHost.Restart();
        iap = Store();
        Assert.True(iap.GetProduct("ship_nicholas").IsPurchased);
        // Both the ship and its offer product report as bought after the restart, so ownership is
        // restored for the whole product group, not just the ID that was bought.
        Assert.True(iap.GetProduct("ship_nicholas_offer").IsPurchased);
        Assert.True(Database.Instance.GetShipData("Nicholas").GetShipStats().Unlocked);
    }

    // ---------- J5.7 spending gems in the shop ----------

    private static T PackScene<T>(string productId, Action<T> setup = null) where T : WelbeVel.IAP.UI.IAPButtonDefault
    {
        GameObject go = Inactive(productId, null, true);
        T pack = go.AddComponent<T>();
        pack.ProductId = productId;
        pack.PriceText = Child<Text>("Price", go.transform);
        if (setup != null)
            setup(pack);
        go.SetActive(true);
        return pack;
    }

    [Fact]
    public void J5_7_SpendGemsOnGoldShipStarterAndChestPack()
    {
        // Gems start at 5, so after adding 995 there are 1000. The trace is: gold pack −50 → 950,
        // Nicholas −500 → 450, starter −200 → 250, chest −100 → 150.
        Store();
        Account.Instance.IapCurrencyProperty.AddCurrency(995);
        var fx = new List<int>();
        // Only fx events with atPosition set are recorded, so fx lists the gold amounts animated
        // from a pack's fx position: 5000 for the gold pack, then 10000 for the starter pack.
        Account.Instance.HardCurrencyProperty.OnAddCurrencyFx += (amount, atPosition, pos) => { if (atPosition) fx.Add(amount); };

        GoldPack gold = PackScene<GoldPack>("gold_small");
        gold.AddFxPosition = gold.transform;
        gold.SubtractFxPosition = gold.transform;
        // The price text shows the gem cost (50), not a money string, for packs paid in gems.
        Assert.Equal("50", gold.PriceText.text);
        gold.Purchase();
        Assert.Equal(950, Gems);
        Assert.Equal(5000, Gold);
        Assert.Equal(new[] { 5000 }, fx.ToArray());

        ShipPack ship = PackScene<ShipPack>("ship_nicholas");
        Assert.Equal("500", ship.PriceText.text);
        ship.Purchase();
        Assert.Equal(450, Gems);
        Assert.True(Database.Instance.GetShipData("Nicholas").GetShipStats().Unlocked);
        // A second purchase of a ship already owned is expected to leave gems unchanged at 450.
        ship.Purchase();
        Assert.Equal(450, Gems);

        var starter = PackScene<WelbeVel.IAP.UI.IAPStarterPackButton>("starter_pack", b =>
        {
            // An empty array is needed so the starter pack has ammo entries to iterate without any
            // UI rows to fill. The fx positions are also set because the purchase triggers both fx
            // animations.
            b.AmmoUIItems = new WelbeVel.IAP.UI.IAPStarterPackButton.AmmoUIItem[0];
            b.SubtractFxPosition = b.transform;
            b.AddFxPosition = b.transform;
        });
        starter.Purchase();
        Assert.Equal(250, Gems);
        Assert.Equal(15000, Gold);
        Assert.Equal(new[] { 5000, 10000 }, fx.ToArray());
        // Unlike the consumable packs, the starter pack stays purchased after one buy.
        Assert.True(starter.IAPProduct.IsPurchased);

        // The chest pack opens its chest at once: its gold comes on top.
        var loader = Inactive("TreasureSceneLoader").AddComponent<WelbeVel.MiniGames.Treasury.TreasureSceneLoaderUI>();
        // The loader's Window and LoadingFinish are set before activation, since it is created
        // inactive and its enable logic may use them. With a loader present, the chest pack opens
        // its chest at once.
        loader.Window = new GameObject("Window");
        loader.LoadingFinish = new UnityEngine.Events.UnityEvent();
        loader.gameObject.SetActive(true);
        TreasurePack chest = PackScene<TreasurePack>("chest_pack");
        Assert.Equal("100", chest.PriceText.text);
        // A chest won since the store started waits in the player's slots, and stays there.
        var slots = ScriptableObject.CreateInstance<WelbeVel.MiniGames.Treasury.TreasuryItemsData>();
        // One saved treasure slot entry exists before the purchase. The later Assert.Single checks
        // that the chest opened by the pack adds no entry and that the existing one is kept.
        slots.TreasureSaveData.Add(new WelbeVel.MiniGames.Treasury.TreasuryItemsData.TreasureInfo());
        slots.Save();
        chest.Purchase();
        Assert.Equal(150, Gems);
        // The opened chest's gold is random, so only growth above the 15000 gold reached after the
        // starter pack is checked.
        Assert.True(Gold > 15000);
        Assert.Single(slots.Load());
    }

    /// <summary>
    /// With the starting 5 gems, the 50-gem gold pack cannot be bought. Both currencies stay
    /// unchanged and the "IAP" menu opens.
    /// </summary>
    [Fact]
    public void GemShop_TooFewGemsBuysNothingAndOpensTheShop()
    {
        MenuManager menus = ShopMenus();
        Store();
        GoldPack gold = PackScene<GoldPack>("gold_small");
        gold.SubtractFxPosition = gold.transform;

        gold.Purchase();

        Assert.Equal(5, Gems);
        Assert.Equal(0, Gold);
        Assert.Equal("IAP", menus.CurrentMenu.Name);
    }

    // ---------- J5.9 rotating special offers ----------

    [Fact]
    public void J5_9_TodaysOfferRunsUntilBought()
    {
        // The store is fetched first so its products exist before the special offer looks up its
        // product.
        IAPManager iap = Store();
        WelbeVel.IAP.SpecialOffers.SpecialOfferBase offer = IAPInfo.LoadIAPInfo().GetSpecialOffer("daily_offer");

        // Today's (UTC weekday) entry is running and saved.
        Assert.True(offer.IsSpecialOffer);
        Assert.Equal("ship_nicholas_offer", offer.GetProduct().ID);
        // The saved offer index is the UTC weekday number (Sunday 0 to Saturday 6), so today's
        // entry in the daily list is the one running.
        Assert.Equal((int)DateTime.UtcNow.DayOfWeek, SecurePlayerPrefs.GetInt("DailyOffer_Index_daily_offer", -1));
        // The saved offer list is a serialized string checked only for the "DailyOfferData" text,
        // not parsed.
        Assert.Contains("DailyOfferData", SecurePlayerPrefs.GetString("DailyOffer_OffersDataList_daily_offer", string.Empty));
        Assert.True(offer.GetEndTime() > DateTime.UtcNow);

        // A restart resumes the same offer.
        EngineHost.Restart();
        iap = Store();
        offer = IAPInfo.LoadIAPInfo().GetSpecialOffer("daily_offer");
        Assert.True(offer.IsSpecialOffer);

        var events = new List<bool>();
        // Subscribed only after the restart, so events records just what the purchase below
        // triggers.
        offer.OnNewOffer += (o, running) => events.Add(running);
        StandInStore.SetPaid("ship_nicholas_offer");
        iap.BuyProduct("ship_nicholas_offer");
        // Two frames let the purchase complete and the offer react. A single OnNewOffer with
        // running set to false is expected, and the offer falls back to "ship_nicholas".
        EngineHost.Frames(2);

        // Bought: the offer ends and the offer falls back to its default product.
        Assert.False(offer.IsSpecialOffer);
        Assert.Equal(new[] { false }, events.ToArray());
        Assert.Equal("ship_nicholas", offer.GetProduct().ID);
    }

    // ---------- J5.1 - J5.4 shipyard ----------

    private class Shipyard
    {
        /// <summary>
        /// Holder for the pieces of a shipyard scene that tests press or inspect after
        /// ShipyardScene returns.
        /// </summary>
        public MenuManager Menus;
        public MessageMenu Message;
        public ShopCamera Camera;
        public WelbeVel.Garage.GarageMenu Menu;
        public WelbeVel.Garage.ShopBuyButton Buy;
        public WelbeVel.Garage.ShopSelectButton Select;
        public WelbeVel.Garage.GarageLevelRequiredUI LevelRequired;
        public WelbeVel.Hub.MenuBaseData Data;
        public UICamera View;
    }

    /// <summary>The shipyard as the hub scene holds it: the carousel named "Shop" and its buttons.</summary>
    private static Shipyard ShipyardScene(int shipyardLevel = 0, Action<WelbeVel.Garage.GarageMenu> more = null)
    {
        // The order of steps matters: the camera and menus exist first, then the menu data is
        // loaded and given its level, then the carousel and its buttons are wired inactive. More
        // fields can be added through the callback, and only then is the root activated and two
        // frames run.
        var yard = new Shipyard();

        GameObject cam = new GameObject("ShopCamera");
        cam.AddComponent<Camera>();
        yard.Camera = cam.AddComponent<ShopCamera>();

        // Four menus are registered by name. "Shipyard" carries the UICamera whose CameraSetting
        // the ShopCamera is expected to adopt, "IAP" is opened on missing money, and "YesNo" is
        // the confirm box used when cargo must be discarded.
        GameObject menus = Inactive("Menus");
        yard.Menus = menus.AddComponent<MenuManager>();
        GameObject hub = new GameObject("Hub", typeof(RectTransform));
        hub.transform.SetParent(menus.transform, false);
        GameObject shopMenu = new GameObject("IAP", typeof(RectTransform));
        shopMenu.transform.SetParent(menus.transform, false);
        GameObject view = new GameObject("Shipyard", typeof(RectTransform));
        view.transform.SetParent(menus.transform, false);
        yard.View = view.AddComponent<UICamera>();
        yard.View.CameraSetting = new CameraSetting();
        GameObject box = new GameObject("YesNo", typeof(RectTransform));
        box.transform.SetParent(menus.transform, false);
        yard.Message = box.AddComponent<MessageMenu>();
        yard.Message.MessageType = MessageType.YesNo;
        yard.Menus.Menus = new[]
        {
            new MenuInfo { Name = "Hub", MenuRect = (RectTransform)hub.transform },
            new MenuInfo { Name = "IAP", MenuRect = (RectTransform)shopMenu.transform },
            new MenuInfo { Name = "Shipyard", MenuRect = (RectTransform)view.transform },
            new MenuInfo { Name = "YesNo", MenuRect = (RectTransform)box.transform },
        };
        menus.SetActive(true);

        // The boat prefab sits under an inactive parent, so its GaragePlayer does not run. The
        // carousel instantiates its items from it.
        GameObject prefabs = Inactive("Prefabs");
        GameObject boat = new GameObject("Boat");
        boat.transform.SetParent(prefabs.transform, false);
        boat.AddComponent<GaragePlayer>();

        var tab = ScriptableObject.CreateInstance<WelbeVel.Hub.ShipyardTab>();
        var upgrade = ScriptableObject.CreateInstance<WelbeVel.Hub.ShopUpgrade>();
        upgrade.MenuTabs.Add(tab);
        yard.Data = ScriptableObject.CreateInstance<WelbeVel.Hub.MenuBaseData>();
        // The save ID and name are private serialized fields and can only be set by reflection.
        // Load presumably reads saved data under the "Shipyard" ID, so it runs after they are set
        // and before Level is changed.
        SetField(yard.Data, "_SaveId", "Shipyard");
        SetField(yard.Data, "_Name", "Shipyard");
        // Five entries share the same upgrade asset with one ShipyardTab. Only the count and order
        // of levels matter to these tests.
        yard.Data.ShopUpgrades = new[] { upgrade, upgrade, upgrade, upgrade, upgrade };
        yard.Data.Load();
        // The level is set after Load, so it is not replaced by saved data. J5_2 passes 3, and the
        // Gearing buy button is then shown instead of the tier requirement.
        yard.Data.SaveData.Level = shipyardLevel;

        GameObject root = Inactive("Shop", null, true);
        var menu = yard.Menu = root.AddComponent<WelbeVel.Garage.GarageMenu>();
        menu.BoatPrefab = boat;
        menu.ItemParent = new GameObject("Items").transform;
        menu.FocusPoint = new GameObject("Focus").transform;
        menu.ItemName = Child<Text>("Name", root.transform);
        menu.RammingAbility = new GameObject("Ram", typeof(RectTransform));
        menu.RammingAbility.transform.SetParent(root.transform, false);
        menu.ChestChanceAbility = new GameObject("Neptune", typeof(RectTransform));
        menu.ChestChanceAbility.transform.SetParent(root.transform, false);
        menu.NextButton = Child<UIButton>("Next", root.transform);
        menu.PreviousButton = Child<UIButton>("Previous", root.transform);
        menu.ItemUnlocked = new WelbeVel.Garage.BoolEvent();
        menu.Itemlocked = new WelbeVel.Garage.BoolEvent();
        menu.MenuData = yard.Data;

        GameObject buy = new GameObject("Buy", typeof(RectTransform));
        buy.transform.SetParent(root.transform, false);
        buy.AddComponent<UIButton>();
        yard.Buy = buy.AddComponent<WelbeVel.Garage.ShopBuyButton>();
        // The buy button, select button and level notice all point back to the same GarageMenu.
        // They react to which item is current, so the menu must be assigned before activation.
        yard.Buy.GarageMenu = menu;
        yard.Buy.CurrencyText = Child<Text>("Price", buy.transform);
        menu.BuyButton = yard.Buy;

        GameObject select = new GameObject("Select", typeof(RectTransform));
        select.transform.SetParent(root.transform, false);
        select.AddComponent<UIButton>();
        yard.Select = select.AddComponent<WelbeVel.Garage.ShopSelectButton>();
        yard.Select.GarageMenu = menu;

        GameObject tier = new GameObject("TierRequired", typeof(RectTransform));
        tier.transform.SetParent(root.transform, false);
        yard.LevelRequired = tier.AddComponent<WelbeVel.Garage.GarageLevelRequiredUI>();
        yard.LevelRequired.GarageMenu = menu;
        yard.LevelRequired.LevelRequiredText = Child<Text>("Text", tier.transform);
        // Runs while the root is still inactive, so extra components added by the callback are
        // wired before any of them wake.
        if (more != null)
            more(menu);

        root.SetActive(true);
        // Two frames let the carousel instantiate its items and show the first ship before the
        // caller asserts.
        EngineHost.Frames(2);
        return yard;
    }

    /// <summary>
    /// The carousel lists Erie, Gearing and Nicholas in that order and wraps around. Itemlocked
    /// reports each item's locked state, and the last entry in locked belongs to the item just
    /// shown.
    /// </summary>
    [Fact]
    public void J5_1_BrowseShipsInTheShipyard()
    {
        IAPManager iap = Store();
        Shipyard yard = ShipyardScene();
        var locked = new List<bool>();
        yard.Menu.Itemlocked.AddListener(locked.Add);

        // Opening the shipyard menu moves the camera to the shipyard view.
        yard.Menus.OpenMenu("Shipyard");
        // Same instance, not equal values: the ShopCamera holds the CameraSetting of the opened
        // menu's UICamera.
        Assert.Same(yard.View.CameraSetting, yard.Camera.CurrentCameraSettings);

        Assert.Equal("Erie", yard.Menu.ItemName.text);
        Assert.Equal(new[] { "Erie", "Gearing", "Nicholas" }, yard.Menu.Items.ConvertAll(i => i.ShipID).ToArray());
        // Erie is the current ship on a fresh account, so no buy button is shown.
        Assert.False(yard.Buy.gameObject.activeSelf);

        // Gearing: locked behind shipyard tier 4.
        Tap(yard.Menu.NextButton);
        Assert.Equal("Gearing", yard.Menu.ItemName.text);
        // Moving to a ship switches the camera to that ship's own shop camera settings.
        Assert.Same(yard.Menu.CurrentItem.PlayerShipData.ShopCameraSettings, yard.Camera.CurrentCameraSettings);
        Assert.True(locked[locked.Count - 1]);
        Assert.True(yard.LevelRequired.gameObject.activeSelf);
        // Only the end of the text is checked, so the assert does not depend on the wording before
        // the level number 4.
        Assert.EndsWith(" 4", yard.LevelRequired.LevelRequiredText.text);
        Assert.False(yard.Buy.gameObject.activeSelf);
        Assert.False(yard.Select.gameObject.activeSelf);
        // Only the current carousel item is active. The previous one is turned off.
        Assert.True(yard.Menu.Items[1].gameObject.activeSelf);
        Assert.False(yard.Menu.Items[0].gameObject.activeSelf);

        // Nicholas: sold in the store only, a rammer; owned once the store product is bought.
        Tap(yard.Menu.NextButton);
        Assert.Equal("Nicholas", yard.Menu.ItemName.text);
        Assert.True(yard.Menu.RammingAbility.activeSelf);
        Assert.True(locked[locked.Count - 1]);
        Assert.False(yard.LevelRequired.gameObject.activeSelf);

        // Bought in the store while Gearing is browsed: Nicholas is unlocked and made current.
        Tap(yard.Menu.PreviousButton);
        // The purchase is made while Gearing is current, showing that the store grant unlocks and
        // equips Nicholas without it being browsed. Gearing stays locked.
        StandInStore.SetPaid("ship_nicholas");
        iap.BuyProduct("ship_nicholas");
        EngineHost.Frame();
        Assert.Equal("Nicholas", Account.Instance.CurrentShipId.Property);
        Assert.True(yard.Menu.Items[2].ShipSaveStats.Unlocked);
        Assert.False(yard.Menu.Items[1].ShipSaveStats.Unlocked);
        Assert.False(Database.Instance.GetShipData("Gearing").GetShipStats().Unlocked);
        Tap(yard.Menu.NextButton);
        // When Nicholas is shown again, its latest Itemlocked value is false.
        Assert.False(locked[locked.Count - 1]);

        // Back to the start: the carousel wraps.
        Tap(yard.Menu.NextButton);
        Assert.Equal("Erie", yard.Menu.ItemName.text);
        Assert.False(yard.Menu.RammingAbility.activeSelf);
    }

    /// <summary>
    /// Gold starts at 2000, the price is shown in the buy button's text, and after buying, Gearing
    /// is unlocked and current. It takes the current crew count of 7 with it, and both the ship
    /// choice and the gold survive a restart.
    /// </summary>
    [Fact]
    public void J5_2_BuyAShipWithGold()
    {
        Store();
        Account.Instance.HardCurrencyProperty.AddCurrency(2000);
        Shipyard yard = ShipyardScene(3);
        // Crew is set on the current ship's save data before the switch. The assert on
        // gearing.CurrentCrew then shows the crew carried over to the new ship.
        Account.Instance.CurrentShipSaveData.CurrentCrew = 7;
        yard.Buy.CurrencyType = CurrencyType.HardCurrency;

        Tap(yard.Menu.NextButton);
        Assert.True(yard.Buy.gameObject.activeSelf);
        Assert.False(yard.LevelRequired.gameObject.activeSelf);
        // The expected price is rounded the same way as the check: for example, a
        // CombinedPurchaseCost of 1000 gives RoundToInt(1500f) = 1500. The test with 1499 gold
        // expects this price to be more than 1499.
        int price = Mathf.RoundToInt(Database.Instance.GlobalStats.CombinedPurchaseCost * 1.5f);
        Assert.Equal(WelbeVel.Utility.UtilityFunctions.ConvertToMoney(price), yard.Buy.CurrencyText.text);

        Tap(yard.Buy);

        Assert.Equal(2000 - price, Gold);
        Assert.False(yard.Buy.gameObject.activeSelf);
        Assert.Equal("Gearing", Account.Instance.CurrentShipId.Property);
        ShipStats gearing = Database.Instance.GetShipData("Gearing").GetShipStats();
        Assert.True(gearing.Unlocked);
        Assert.Equal(7, gearing.CurrentCrew);

        EngineHost.Restart();
        Assert.Equal("Gearing", Account.Instance.CurrentShipId.Property);
        Assert.Equal(2000 - price, Gold);
    }

    /// <summary>
    /// With 1499 gold the Gearing purchase is refused. Gold, the current ship and the lock stay as
    /// they were, the buy button stays visible, and the "IAP" menu opens.
    /// </summary>
    [Fact]
    public void ShipyardBuy_TooLittleGoldLeavesTheShipLocked()
    {
        Store();
        Account.Instance.HardCurrencyProperty.AddCurrency(1499);
        Shipyard yard = ShipyardScene(3);
        yard.Buy.CurrencyType = CurrencyType.HardCurrency;
        Tap(yard.Menu.NextButton);

        Tap(yard.Buy);

        Assert.Equal(1499, Gold);
        Assert.Equal("Erie", Account.Instance.CurrentShipId.Property);
        Assert.False(Database.Instance.GetShipData("Gearing").GetShipStats().Unlocked);
        Assert.True(yard.Buy.gameObject.activeSelf);
        Assert.Equal("IAP", yard.Menus.CurrentMenu.Name);
    }

    /// <summary>Gearing owned and current, carrying the given cargo; a warehouse of stacks of 50.</summary>
    private static Shipyard ShipyardWithCargo(params InventoryItem[] cargo)
    {
        // Gearing is unlocked and made current before the scene is built, so the carousel opens on
        // Gearing. Going back once reaches Erie, and since Erie is owned but not current, the
        // select button shows. The asserts check these preconditions for the callers.
        Store();
        ShipStats.UnlockShip("Gearing", false);
        Account.Instance.CurrentShipId.Property = "Gearing";
        Account.Instance.WarehouseStackSize.Property = 50;
        Account.Instance.ShipInventory.Property.AddRange(cargo);
        Shipyard yard = ShipyardScene();
        Tap(yard.Menu.PreviousButton);
        Assert.Equal("Erie", yard.Menu.ItemName.text);
        Assert.True(yard.Select.gameObject.activeSelf);
        return yard;
    }

    /// <summary>
    /// Amounts are stored as floats. Rounding gives whole numbers for exact equality checks.
    /// </summary>
    private static int Stored(List<InventoryItem> inventory, ItemType type)
    {
        return Mathf.RoundToInt(inventory.GetInventoryAmount(type));
    }

    [Fact]
    public void J5_3_MakeAShipCurrentMovingCargoThatNoLongerFits()
    {
        // 100 lumber aboard Gearing with a warehouse stack size of 50. After switching, 50 goes to
        // the warehouse and 50 stays aboard Erie, with no confirm box.
        Shipyard yard = ShipyardWithCargo(new InventoryItem(ItemType.Lumber, 100));

        Tap(yard.Select);

        // Erie holds less than Gearing: what the warehouse takes (a stack of 50) moves there.
        Assert.Equal("Erie", Account.Instance.CurrentShipId.Property);
        Assert.Equal(50, Stored(Account.Instance.HubInventory.Property, ItemType.Lumber));
        Assert.Equal(50, Stored(Account.Instance.ShipInventory.Property, ItemType.Lumber));
        Assert.False(yard.Select.gameObject.activeSelf);
        Assert.False(yard.Message.gameObject.activeSelf);
    }

    [Fact]
    public void ShipSelect_CargoTooBigForShipAndWarehouseAsksToDiscard()
    {
        // Gearing carries 60 lumber and 60 stone, and the warehouse already holds 45 of each. It
        // can take 5 more of each (up to 50), which leaves 55 + 55 = 110 to go aboard Erie.
        Shipyard yard = ShipyardWithCargo(new InventoryItem(ItemType.Lumber, 60), new InventoryItem(ItemType.Stone, 60));
        Account.Instance.HubInventory.Property.AddInventoryItem(ItemType.Lumber, 45, 50, false, 0);
        Account.Instance.HubInventory.Property.AddInventoryItem(ItemType.Stone, 45, 50, false, 0);

        Tap(yard.Select);

        // Nothing moves until the player answers.
        Assert.True(yard.Message.gameObject.activeSelf);
        Assert.Equal("Gearing", Account.Instance.CurrentShipId.Property);
        Assert.Equal(45, Stored(Account.Instance.HubInventory.Property, ItemType.Lumber));

        // Confirming the YesNo box is what performs the switch. Before this, the ship and the
        // warehouse are unchanged.
        yard.Message.OnConfirm();

        // The warehouse is filled, Erie takes what it can hold, the rest is dropped.
        Assert.Equal("Erie", Account.Instance.CurrentShipId.Property);
        Assert.Equal(50, Stored(Account.Instance.HubInventory.Property, ItemType.Lumber));
        Assert.Equal(50, Stored(Account.Instance.HubInventory.Property, ItemType.Stone));
        int aboard = Stored(Account.Instance.ShipInventory.Property, ItemType.Lumber) + Stored(Account.Instance.ShipInventory.Property, ItemType.Stone);
        // Out of the 110 that did not fit the warehouse, Erie is expected to keep at least 1 and
        // drop at least 1. The exact split depends on its hold, so only the range and the slot
        // limit on the next line are checked.
        Assert.InRange(aboard, 1, 109);
        Assert.True(Account.Instance.ShipInventory.Property.Count <= Account.Instance.GetShipInventorySpace());
    }

    [Fact]
    public void J5_4_UpgradeShipStats()
    {
        Store();
        Account.Instance.HardCurrencyProperty.AddCurrency(1000);
        Shipyard yard = ShipyardScene();

        // The hull tab button is the toggle group's only entry, at index 0. The row's
        // ToggleGroupIndex 0 selects it, so ShipStatsUI previews the hull slot.
        GameObject panel = Inactive("Upgrades", null, true);
        UIToggleGroup toggles = panel.AddComponent<UIToggleGroup>();
        toggles.UIButtons = new[] { Child<UIButton>("HullTab", panel.transform) };
        ShipStatsUI stats = panel.AddComponent<ShipStatsUI>();
        stats.GarageMenu = yard.Menu;
        stats.SlotType = UpgradeSlotType.Hull;
        stats.Level = Child<Text>("Level", panel.transform);
        stats.Captain = Child<Image>("Captain", panel.transform);
        stats.LevelSliderCurrent = Child<Image>("Current", panel.transform);
        stats.LevelSliderUpgrade = Child<Image>("Upgrade", panel.transform);
        GameObject row = new GameObject("HullRow", typeof(RectTransform));
        row.transform.SetParent(panel.transform, false);
        UpgradeItemUI hull = row.AddComponent<UpgradeItemUI>();
        hull.GarageMenu = yard.Menu;
        hull.SlotType = UpgradeSlotType.Hull;
        hull.UIToggleGroup = toggles;
        hull.ToggleGroupIndex = 0;
        hull.ShipStatsUI = stats;
        hull.UpgradeText = new Text[0];
        hull.UpgradeBarImages = new Image[4];
        for (int i = 0; i < 4; i++)
            hull.UpgradeBarImages[i] = Child<Image>("Bar" + i, row.transform);
        // The price label is the button's child. The button's Text is expected to resolve to it,
        // since the assert below parses its text as an integer.
        hull.UpradeButton = Child<UIButton>("Buy", row.transform);
        Child<Text>("Price", hull.UpradeButton.transform);
        panel.SetActive(true);
        // Running 1.5 seconds of engine time lets the time-based updates of the bars and labels
        // settle before they are read.
        EngineHost.RunFor(1.5f);

        // Level 0: one bar previewed, the price shown, the next level previewed on the stats bar.
        int price = int.Parse(hull.UpradeButton.Text.text);
        Assert.True(price > 0);
        Assert.True(hull.UpgradeBarImages[0].gameObject.activeSelf);
        Assert.False(hull.UpgradeBarImages[1].gameObject.activeSelf);
        float before = stats.LevelSliderCurrent.fillAmount;
        // Before buying, the upgrade fill is ahead of the current fill: it previews the next
        // level.
        Assert.True(stats.LevelSliderUpgrade.fillAmount > before);

        Tap(hull.UpradeButton);
        EngineHost.RunFor(1.5f);

        Assert.Equal(1000 - price, Gold);
        Assert.Equal(1, yard.Menu.CurrentItem.ShipSaveStats.GetUpgrade(UpgradeSlotType.Hull).Level);
        Assert.True(stats.LevelSliderCurrent.fillAmount > before);
        // After buying, level 1 costs more than level 0, and the current fill has grown past its
        // old value.
        Assert.True(int.Parse(hull.UpradeButton.Text.text) > price);
        // The upgrade is written to the ship's saved stats in the Database, not only to the
        // carousel item's copy.
        Assert.Equal(1, Database.Instance.GetShipData("Erie").GetShipStats().GetUpgrade(UpgradeSlotType.Hull).Level);
    }

    /// <summary>
    /// One tap with no gold leaves the hull at level 0. With ample gold, six taps stop at level 4,
    /// the number of upgrade bars, and the button then becomes non-interactive.
    /// </summary>
    [Fact]
    public void ShipUpgrade_StopsAtTheLastLevelAndNeedsTheGold()
    {
        Store();
        Shipyard yard = ShipyardScene();
        GameObject row = Inactive("HullRow", null, true);
        UIToggleGroup toggles = row.AddComponent<UIToggleGroup>();
        UpgradeItemUI hull = row.AddComponent<UpgradeItemUI>();
        hull.GarageMenu = yard.Menu;
        hull.SlotType = UpgradeSlotType.Hull;
        hull.UIToggleGroup = toggles;
        // ToggleGroupIndex is 1 while the group has no buttons, so no tab selects this row.
        hull.ToggleGroupIndex = 1;
        hull.UpgradeText = new Text[0];
        hull.UpgradeBarImages = new Image[4];
        for (int i = 0; i < 4; i++)
            hull.UpgradeBarImages[i] = Child<Image>("Bar" + i, row.transform);
        hull.UpradeButton = Child<UIButton>("Buy", row.transform);
        Child<Text>("Price", hull.UpradeButton.transform);
        row.SetActive(true);
        EngineHost.Frame();

        // No gold: nothing bought.
        Tap(hull.UpradeButton);
        Assert.Equal(0, yard.Menu.CurrentItem.ShipSaveStats.GetUpgrade(UpgradeSlotType.Hull).Level);

        Account.Instance.HardCurrencyProperty.AddCurrency(1000000);
        for (int i = 0; i < 6; i++)
            Tap(hull.UpradeButton);

        Assert.Equal(4, yard.Menu.CurrentItem.ShipSaveStats.GetUpgrade(UpgradeSlotType.Hull).Level);
        Assert.False(hull.UpradeButton.Interactable);
    }

    // ---------- J5.8 shop preview ----------

    private static IAPPurchaceInfo PreviewScene(IAPManager iap, GameObject model)
    {
        // Five tabs, five pages and five bookkeeper entries are built in parallel. StartIAP holds
        // one product per tab index, with null for the last tab. StartIndex 1 opens on the gems
        // tab.
        GameObject root = Inactive("IAPPreview", null, true);
        UISwitchMenu tabs = root.AddComponent<UISwitchMenu>();
        tabs.StartIndex = 1;
        tabs.Menus = new RectTransform[5];
        tabs.Buttons = new UIButton[5];
        for (int i = 0; i < 5; i++)
        {
            tabs.Menus[i] = Rect("Page" + i, root.transform);
            tabs.Buttons[i] = Child<UIButton>("Tab" + i, root.transform);
        }
        IAPPurchaceInfo info = root.AddComponent<IAPPurchaceInfo>();
        info.PreviewImage = Child<Image>("Image", root.transform);
        info.PreviewRawImage = Child<RawImage>("Raw", root.transform);
        info.PreviewText = Child<Text>("Text", root.transform);
        info.PreviewPrice = Child<Text>("Price", root.transform);
        info.PreviewTitle = Child<Text>("Title", root.transform);
        info.PurchaseBtn = Child<UIButton>("Purchase", root.transform);
        info.PreviewBonusContainer = Child<Image>("Bonus", root.transform);
        info.PreviewBonusImage = Child<Image>("BonusImage", root.transform);
        info.PreviewBonusText = Child<Text>("BonusText", root.transform);
        info.PreviewBonusOnlyText = Child<Text>("BonusOnly", root.transform);
        info.BookKeeper = Child<Image>("BookKeeper", root.transform);
        info.BookKeeperText = Child<Text>("BookKeeperText", root.transform);
        info.PackItems = Rect("PackItems", root.transform).gameObject;
        info.PreviewShipStatsObject = Rect("ShipStats", root.transform).gameObject;
        for (int i = 0; i < 5; i++)
        {
            info.BookKeeperColors.Add(new Color32(0, 0, 0, 255));
            info.BookKeeperTexts.Add("Tab " + i);
            info.BookKeeperTabs.Add(Rect("BookTab" + i, root.transform).gameObject);
        }
        info.StartIAP.AddRange(new IAPProduct[] { iap.GetProduct("ship_nicholas"), iap.GetProduct("gems_small"), iap.GetProduct("gold_small"), iap.GetProduct("starter_pack"), null });

        GameObject spin = new GameObject("Preview3D", typeof(RectTransform));
        spin.transform.SetParent(root.transform, false);
        Spin3DObject preview = spin.AddComponent<Spin3DObject>();
        Transform pivot = new GameObject("Pivot").transform;
        pivot.SetParent(spin.transform, false);
        model.transform.SetParent(pivot, false);
        // SpinObject is a private nested type, so it is found by reflection, created with
        // Activator.CreateInstance(type, true) to allow a non-public constructor, and placed in an
        // array made with Array.CreateInstance. That array has the exact element type the private
        // spinObjects field expects.
        Type spinType = typeof(Spin3DObject).GetNestedType("SpinObject", System.Reflection.BindingFlags.NonPublic);
        object entry = Activator.CreateInstance(spinType, true);
        SetField(entry, "Product", iap.GetProduct("ship_nicholas"));
        SetField(entry, "Object", model);
        SetField(entry, "isShip", true);
        Array entries = Array.CreateInstance(spinType, 1);
        entries.SetValue(entry, 0);
        SetField(preview, "spinObjects", entries);
        SetField(preview, "rotationPivot", pivot);
        // An empty tween array is given, so the preview has a non-null list to iterate when it
        // spins.
        SetField(preview, "SpinTweens", new DG.Tweening.DOTweenAnimation[0]);
        info.Preview3D = preview;

        root.SetActive(true);
        // Two frames let the tab menu open its start page and the info panel draw that tab's
        // product before the test reads it.
        EngineHost.Frames(2);
        return info;
    }

    [Fact]
    public void J5_8_PreviewShopItemsByTab()
    {
        IAPManager iap = Store();
        GameObject model = new GameObject("NicholasModel");
        IAPPurchaceInfo info = PreviewScene(iap, model);
        UISwitchMenu tabs = info.GetComponent<UISwitchMenu>();

        Assert.Equal("Handful of Gems", info.PreviewTitle.text);
        Assert.Equal("Tab 1", info.BookKeeperText.text);
        // The bookkeeper tab for the current index (1) is inactive while its text is set to "Tab
        // 1".
        Assert.False(info.BookKeeperTabs[1].activeSelf);
        Assert.False(info.Preview3D.gameObject.activeSelf);

        // Ships: the ship's 3D model is shown with its stats.
        Tap(tabs.Buttons[0]);
        EngineHost.Frame();
        Assert.Equal("Nicholas", info.PreviewTitle.text);
        Assert.True(info.PreviewShipStatsObject.activeSelf);
        Assert.True(info.Preview3D.gameObject.activeSelf);
        // The ship tab shows the 3D preview and the ship's model, which is linked by its
        // SpinObject entry to "ship_nicholas".
        Assert.True(model.activeSelf);
        Assert.True(info.PurchaseBtn.Interactable);

        // Packs: what the pack holds.
        Tap(tabs.Buttons[3]);
        // The pack's contents are listed line by line from the starter pack: 10000 gold and two
        // ammo counts.
        Assert.Equal("Contains:\n-10000 Gold\n-10 Chainshot ammo\n-15 Firecannon ammo", info.PreviewBonusOnlyText.text);
        Assert.True(info.PackItems.activeSelf);
        Assert.False(info.PreviewShipStatsObject.activeSelf);

        // Back on the gems tab, the purchase button buys the gems shown.
        Tap(tabs.Buttons[1]);
        Assert.Equal("Handful of Gems", info.PreviewTitle.text);
        int gems = Gems;
        // AnswerPaid makes every store purchase succeed. The asserts after the purchase check that
        // only the gems product shown was bought.
        StandInStore.AnswerPaid = true;
        Tap(info.PurchaseBtn);
        EngineHost.Frame();
        Assert.Equal(gems + 100, Gems);
        Assert.False(iap.GetProduct("ship_nicholas").IsPurchased);
        Assert.False(iap.GetProduct("starter_pack").IsPurchased);

        // Gold is paid in gems.
        Tap(tabs.Buttons[2]);
        Tap(info.PurchaseBtn);
        // Gold costs 50 gems and grants 5000 gold at once, without an engine frame, since no store
        // round trip is involved.
        Assert.Equal(gems + 100 - 50, Gems);
        Assert.Equal(5000, Gold);

        // Back on the ships tab, the ship shown is bought (once).
        Tap(tabs.Buttons[0]);
        Tap(info.PurchaseBtn);
        EngineHost.Frame();
        Assert.True(iap.GetProduct("ship_nicholas").IsPurchased);
        Assert.False(iap.GetProduct("starter_pack").IsPurchased);
        // Once the ship is owned, the purchase button is disabled, so it can be bought only once.
        Assert.False(info.PurchaseBtn.Interactable);
    }

    [Fact]
    public void ShipyardOffer_ShownForTheStoreShipUntilOwned()
    {
        IAPManager iap = Store();
        IAPShopButton offer = null;
        IAPSpecialButton special = null;
        // The offer button and the reward label are added through the callback, so they are wired
        // before the carousel wakes.
        ShipyardScene(0, menu =>
        {
            GameObject go = new GameObject("IAPShip", typeof(RectTransform));
            go.transform.SetParent(menu.transform, false);
            offer = go.AddComponent<IAPShopButton>();
            offer.GarageMenu = menu;
            offer.IAPOnly = true;
            GameObject sp = new GameObject("Special", typeof(RectTransform));
            sp.transform.SetParent(menu.transform, false);
            special = sp.AddComponent<IAPSpecialButton>();
            special.GarageMenu = menu;
            special.RewardModifierObject = Rect("Reward", sp.transform).gameObject;
            special.RewardModifier = Child<Text>("RewardText", special.RewardModifierObject.transform);
        });
        var menuOf = offer.GarageMenu;

        // On Erie, which is not a store ship, both the offer button and the reward label are
        // hidden.
        Assert.False(offer.gameObject.activeSelf);
        Assert.False(special.RewardModifierObject.activeSelf);

        // Going back from Erie wraps to Nicholas, the last item.
        Tap(menuOf.PreviousButton);
        Assert.Equal("Nicholas", menuOf.ItemName.text);
        Assert.True(offer.gameObject.activeSelf);
        Assert.Equal("ship_nicholas", offer.IAPProduct.ID);
        Assert.True(special.RewardModifierObject.activeSelf);
        Assert.Equal("+100% REWARDS", special.RewardModifier.text);

        // Bought: the offer button goes.
        StandInStore.SetPaid("ship_nicholas");
        // The click goes straight to IAPShopButton, which handles the pointer itself. Tap is not
        // used here because it would look for a UIButton.
        offer.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        EngineHost.Frame();
        Assert.True(iap.GetProduct("ship_nicholas").IsPurchased);
        Assert.False(offer.gameObject.activeSelf);
    }

    [Fact]
    public void GemShop_ListsTheGemPacksInTheOrderSet()
    {
        IAPManager iap = Store();
        GameObject prefabs = Inactive("Prefabs");
        GameObject prefab = new GameObject("GemButton", typeof(RectTransform));
        prefab.transform.SetParent(prefabs.transform, false);
        GemPack pack = prefab.AddComponent<GemPack>();
        pack.DescriptionText = Child<Text>("Amount", prefab.transform);

        GameObject list = Inactive("GemList", null, true);
        var loader = list.AddComponent<WelbeVel.IAP.UI.IAPLoadUIPrefabs>();
        loader.Prefab = prefab;
        // The type filter is the full type name as a string, not a Type. Ordering by ID in
        // descending order puts "gems_small" before "gems_large", because 's' sorts after 'l'.
        loader.Types = new[] { "BattleShip.IAP.IAPCurrencyProduct" };
        loader.OrderProperty = WelbeVel.IAP.UI.IAPLoadUIPrefabs.OrderPropertyType.Id;
        loader.OrderBy = WelbeVel.IAP.UI.IAPLoadUIPrefabs.OrderByType.Descend;
        list.SetActive(true);

        Assert.Equal(new[] { "gems_small", "gems_large" }, loader.CurrentProducts.ConvertAll(b => b.IAPProduct.ID).ToArray());
        Assert.Equal("100", loader.CurrentProducts[0].DescriptionText.text);
        Assert.Equal("600", loader.CurrentProducts[1].DescriptionText.text);
        // Exactly the two listed buttons are children. The prefab lives under the separate
        // inactive "Prefabs" object, so it is not counted.
        Assert.Equal(2, list.transform.childCount);
    }

    [Fact]
    public void FlagShop_SharesUnlocksWithFlagsWonFromChests()
    {
        var won = ScriptableObject.CreateInstance<WelbeVel.MiniGames.Treasury.FlagsTreasure>();
        // GetTreasury grants one random page-1 flag. The XOR below passes whichever of
        // UnitedKingdom or Spain was won, as long as exactly one is owned.
        won.GetTreasury();
        Account.Instance.HardCurrencyProperty.AddCurrency(20);
        FlagShop shop = FlagShopScene(2);

        // The won flag (with this seed UnitedKingdom or Spain) shows as owned; the other is bought.
        Assert.True(Owned(shop, 0) ^ Owned(shop, 1));
        // Buys the slot that is not owned. 20 gold pays for exactly one flag.
        shop.Purchase(Owned(shop, 0) ? 1 : 0);
        Assert.Equal(0, Gold);

        // FlagUnlocks is an XML-serialized string list. Both the won flag and the bought flag must
        // be in it, so the shop and chest rewards share one unlock list.
        var saved = WelbeVel.Serialize.SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString("FlagUnlocks", string.Empty));
        Assert.Contains("UnitedKingdom", saved);
        Assert.Contains("Spain", saved);
    }

    [Fact]
    public void ShopPreview_SidewaysDragSpinsTheItem()
    {
        GameObject cam = new GameObject("UICamera");
        cam.AddComponent<Camera>();
        GameObject go = Inactive("SpinPanel", null, true);
        // The panel converts drag deltas with the given camera and multiplier. The spin
        // component's private pivot and touch panel are set by reflection before activation.
        TouchPanelUniform panel = go.AddComponent<TouchPanelUniform>();
        panel.OnDragChanged = new TouchPanelUniform.OnDragChangedEvent();
        panel.cam = cam.GetComponent<Camera>();
        panel.Multiplier = 100f;
        IAPSpin spin = go.AddComponent<IAPSpin>();
        Transform pivot = new GameObject("Pivot").transform;
        SetField(spin, "rotationPivot", pivot);
        SetField(spin, "touchPanel", panel);
        go.SetActive(true);
        EngineHost.Frame();

        // A sideways drag of 80 pixels with a multiplier of 100. Three frames then let the spin
        // apply, and only a clear turn of more than half a degree around Y is checked.
        panel.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(80f, 0f) });
        EngineHost.Frames(3);

        Assert.True(pivot.localEulerAngles.y > 0.5f);
    }

    [Fact]
    public void IAPPurchase_GemMineMinesForADay()
    {
        IAPManager iap = Store();
        StandInStore.SetPaid("gem_mine");
        iap.BuyProduct("gem_mine");
        EngineHost.Frame();

        var mine = WelbeVel.Hub.GemMineSaveData.Load();
        // A gem mine purchase is expected to set 3 to 5 gems and an end time about 24 hours ahead.
        // ActiveUntil is stored as ticks and turned back into a DateTime for the comparison.
        Assert.InRange(mine.Gems, 3, 5);
        Assert.InRange(new DateTime(mine.ActiveUntil) - DateTime.UtcNow, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
        // The mine's treasure save gets a positive start time, so the purchase also starts that
        // timer.
        Assert.True(WelbeVel.Hub.GemMineTreasureSaveData.Load().StartTime > 0);
        // A consumable: it can be bought again.
        Assert.False(iap.GetProduct("gem_mine").IsPurchased);
    }
}
