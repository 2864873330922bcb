/*
 * Checks that player progress written through the game's own save paths survives
 * EngineHost.Restart() and reads back unchanged, using xUnit facts built on GameTest. Most tests
 * change state through Account, EventManager or a manager built by hand. They then trigger a save
 * by leaving a scene, pausing or quitting, restart, and assert on the reloaded singletons.
 * Components are added to inactive GameObjects, and their fields are filled, sometimes by
 * reflection, before activation, so the components start with their wiring in place. Static
 * handlers and static quest or map state are removed in Dispose or in finally blocks, so they do
 * not reach the next test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.SocialPlatforms;
using WelbeVel.UI;
using Xunit;

/// <summary>
/// Area 2, profile and saving: what the game writes through its own save code must read back
/// the same after EngineHost.Restart().
/// </summary>
public class ProfileTests : GameTest
{
    /// <summary>
    /// Handler currently subscribed to the static CloudDatabase.OnDataLoaded event. It is kept in a
    /// field so Dispose and the next BuildCloud call can remove exactly this delegate.
    /// </summary>
    Action cloudLoaded;

    /// <summary>
    /// Clears the static story and main quests and unsubscribes the cloud handler before the base
    /// teardown, so no test's quests or load callbacks carry over into the next one.
    /// </summary>
    public override void Dispose()
    {
        QuestManager.ClearStoryQuest();
        QuestManager.ClearMainQuest();
        WelbeVel.Cloud.CloudDatabase.OnDataLoaded -= cloudLoaded;
        base.Dispose();
    }

    /// <summary>
    /// Writes an instance field by name, public or not, so tests can wire references the components
    /// only expose as serialized fields. A wrong name makes GetField return null, and the call then
    /// throws NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>
    /// Creates an empty GameObject under parent. Passing false to SetParent keeps its local
    /// position, rotation and scale rather than preserving world values.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Sets one value of each kind the profile holds: gold, ship id, a commander, story index,
    /// torpedo ammo and special, and camera control. It saves by leaving a scene, restarts and
    /// expects every value back.
    /// </summary>
    [Fact]
    public void J2_1_TheProfileOutlivesARestart()
    {
        Account account = Account.Instance;
        EngineHost.Frame();
        account.HardCurrencyProperty.AddCurrency(1234);
        account.CurrentShipId.Property = "Nicholas";
        account.UnlockCommandor(2);
        account.CurrentStoryQuestIndex = 3;
        account.AddAddAmmo(ProjectileType.Torpedo, 3);
        account.AddSpecialPower(SpecialType.Torpedo, 1);
        // The control type is passed as its int value and read back as a ControlType through
        // RotateControls.
        EventManager.SetCameraControl((int)ControlType.Tilt);
        // Leaving a scene saves the whole profile.
        EventManager.LoadScene();

        // After the restart the account is fetched from Account.Instance again, so the assertions
        // read what was loaded.
        EngineHost.Restart();
        account = Account.Instance;
        Assert.Equal(1234, account.HardCurrencyProperty.Property);
        Assert.Equal("Nicholas", account.CurrentShipId.Property);
        Assert.True(account.CommandorUnlocked(2));
        Assert.Equal(3, account.CurrentStoryQuestIndex);
        Assert.Equal(3, account.AmmoAmounts.Property[ProjectileType.Torpedo]);
        Assert.Equal(1, account.SpecialPowerAmounts.Property[SpecialType.Torpedo]);
        Assert.Equal(ControlType.Tilt, account.RotateControls);
    }

    /// <summary>
    /// Checks the defaults of a fresh profile with no setup: 5 gems, no gold, the Erie ship and no
    /// fireball ammo.
    /// </summary>
    [Fact]
    public void J2_1_ANewProfileHasFiveGemsAndNoGold()
    {
        Account account = Account.Instance;
        Assert.Equal(5, account.IapCurrencyProperty.Property);
        Assert.Equal(0, account.HardCurrencyProperty.Property);
        Assert.Equal("Erie", account.CurrentShipId.Property);
        // -2 is a sentinel. If the callback never reports Fireball, the assertion fails instead of
        // passing on a default 0.
        int ammo = -2;
        EventManager.RequestAmmoAmounts((type, amount) => { if (type == ProjectileType.Fireball) ammo = amount; });
        Assert.Equal(0, ammo);
    }

    /// <summary>
    /// No scene change or pause happens here, so the story index and experience must be written by
    /// the save that happens on quit inside Restart. The 10 gold is set but not checked.
    /// </summary>
    [Fact]
    public void J2_1_QuittingSavesWhatChangedSinceTheLastSave()
    {
        Account account = Account.Instance;
        account.HardCurrencyProperty.AddCurrency(10);
        account.CurrentStoryQuestIndex = 2;
        account.GainExperience(30);

        EngineHost.Restart();
        Assert.Equal(2, Account.Instance.CurrentStoryQuestIndex);
        Assert.Equal(30, Account.Instance.Experience);
    }

    [Fact]
    public void J2_1_PausingOrLeavingTheAppSaves()
    {
        Account account = Account.Instance;
        EngineHost.Frame();
        account.CurrentStoryQuestIndex = 2;
        // Each app event is checked straight against SecurePlayerPrefs without a restart, so the
        // write must happen during the event itself.
        EngineHost.SendApplicationPause(true);
        Assert.Equal(2, SecurePlayerPrefs.GetInt("CurrentStoryQuestIndex", 0));

        // Changing the value again before the focus loss shows that the second event writes too,
        // rather than leaving the pause save in place.
        account.CurrentStoryQuestIndex = 3;
        EngineHost.SendApplicationFocus(false);
        Assert.Equal(3, SecurePlayerPrefs.GetInt("CurrentStoryQuestIndex", 0));
    }

    /// <summary>
    /// Gold: the 100 from the pickup plus 400 added makes 500, and spending 200 leaves 300. Gems: 5
    /// at start less 3 leaves 2.
    /// </summary>
    [Fact]
    public void J2_2_EarnAndSpendGoldAndGems()
    {
        Account account = Account.Instance;
        int added = 0, removed = 0;
        // The counters watch only hard-currency fx events. added must end at 400, so the test
        // expects the pickup's 100 not to raise OnAddCurrencyFx, and the gem purchase never
        // reaches removed.
        account.HardCurrencyProperty.OnAddCurrencyFx += (amount, spawn, pos) => added += amount;
        account.HardCurrencyProperty.OnRemoveCurrencyFx += (amount, spawn, pos) => removed += amount;
        EventManager.Pickup(PickupType.Gold, 100);
        account.HardCurrencyProperty.AddCurrency(400, Vector3.up);
        Assert.True(account.PurchaseItem(200, CurrencyType.HardCurrency));
        Assert.True(account.PurchaseItem(3, CurrencyType.IAPCurrency, Vector3.one));
        Assert.Equal(300, account.HardCurrencyProperty.Property);
        Assert.Equal(2, account.IapCurrencyProperty.Property);
        Assert.Equal(400, added);
        Assert.Equal(200, removed);

        // Both balances must come back after the restart without an explicit scene change.
        EngineHost.Restart();
        Assert.Equal(300, Account.Instance.HardCurrencyProperty.Property);
        Assert.Equal(2, Account.Instance.IapCurrencyProperty.Property);
    }

    /// <summary>
    /// Builds a MenuManager with one menu named IAP whose UISwitchMenu has three tab pages. It then
    /// checks that a failed purchase opens that menu on the tab for the missing currency.
    /// </summary>
    [Fact]
    public void J2_2_TooLittleMoneyOpensTheShopOnItsTab()
    {
        GameObject menus = new GameObject("Menus");
        // The root stays inactive while Menus is filled, so the manager's activation callbacks
        // already see the IAP entry.
        menus.SetActive(false);
        MenuManager manager = menus.AddComponent<MenuManager>();
        GameObject shop = new GameObject("IAP", typeof(RectTransform));
        shop.transform.SetParent(menus.transform, false);
        UISwitchMenu tabs = shop.AddComponent<UISwitchMenu>();
        tabs.Menus = new RectTransform[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject page = new GameObject("Tab" + i, typeof(RectTransform));
            page.transform.SetParent(shop.transform, false);
            tabs.Menus[i] = (RectTransform)page.transform;
        }
        MenuInfo info = new MenuInfo();
        info.Name = "IAP";
        info.MenuRect = (RectTransform)shop.transform;
        manager.Menus = new[] { info };
        menus.SetActive(true);
        EngineHost.Frame();

        Account account = Account.Instance;
        account.HardCurrencyProperty.AddCurrency(50);
        // 50 gold against a price of 100 fails, leaves the balance at 50, shows the shop and
        // selects tab 2.
        Assert.False(account.PurchaseItem(100, CurrencyType.HardCurrency));
        Assert.Equal(50, account.HardCurrencyProperty.Property);
        Assert.True(shop.activeSelf);
        Assert.Equal(2, tabs.SelectedIndex);

        // 5 gems against a price of 6 fails as well, selects tab 1 instead and leaves the gems
        // untouched.
        Assert.False(account.PurchaseItem(6, CurrencyType.IAPCurrency));
        Assert.Equal(1, tabs.SelectedIndex);
        Assert.Equal(5, account.IapCurrencyProperty.Property);
    }

    /// <summary>
    /// Wires a LevelUpHandler to its UI, then walks experience across one level boundary and up to
    /// one point short of the next.
    /// </summary>
    [Fact]
    public void J2_3_GainXPAndLevelUp()
    {
        GameObject go = new GameObject("LevelUp");
        // The object stays inactive until every field is set, so the handler's startup sees the
        // full wiring and sets the label.
        go.SetActive(false);
        LevelUpHandler handler = go.AddComponent<LevelUpHandler>();
        go.AddComponent<AudioSource>();
        Image fill = Child(go, "Exp").AddComponent<Image>();
        Text label = Child(go, "Level").AddComponent<Text>();
        GameObject frame = Child(go, "Frame");
        frame.SetActive(false);
        // These names must match the handler's own field names; Set throws if one of them is
        // renamed.
        Set(handler, "currentExp", fill);
        Set(handler, "currentLevel", label);
        Set(handler, "levelImage", Child(go, "LevelImage").AddComponent<CanvasGroup>());
        Set(handler, "frame", frame);
        Set(handler, "Glow", Child(go, "Glow").AddComponent<Image>());
        Set(handler, "UpgradeFX", Child(go, "Fx").AddComponent<ParticleSystem>());
        go.SetActive(true);
        // The label shows the level plus one: level 0 displays 1, and level 1 later displays 2.
        Assert.Equal("1", label.text);

        Account account = Account.Instance;
        // 60 stays under the first threshold. 60 + 70 = 130 crosses it at 100, leaving level 1
        // with 30 carried over.
        account.GainExperience(60);
        Assert.Equal(0, account.Level);
        account.GainExperience(70);
        Assert.Equal(1, account.Level);
        Assert.Equal(30, account.Experience);
        // The level-up frame turns on at once; the label is only checked after 3 s of play have
        // run.
        Assert.True(frame.activeSelf);
        EngineHost.RunFor(3f);
        Assert.Equal("2", label.text);
        // The level-up is also counted once in the leveled_up player stat.
        Assert.Equal(1, PlayerStatsManager.Instance.GetStat("leveled_up"));

        // Level 1 needs 150.
        account.GainExperience(119);
        // 30 + 119 = 149, one short of 150, so the level stays 1, and both 1 and 149 must survive
        // the restart.
        Assert.Equal(1, account.Level);

        EngineHost.Restart();
        Assert.Equal(1, Account.Instance.Level);
        Assert.Equal(149, Account.Instance.Experience);
    }

    /// <summary>
    /// Fills the ship hold, drops it as a death pile at the current map position, then collects the
    /// pile back into the hold.
    /// </summary>
    [Fact]
    public void J2_4_LoseCargoOnDeathAndRecoverIt()
    {
        Account account = Account.Instance;
        int changes = 0;
        // Counts OnItemAmountChanged calls; each AddInventoryItem below raises it once, giving 2.
        EventManager.GenericDoubleDelegate<InventoryType, ItemType> changed = (inventory, item) => changes++;
        HubEvents.OnItemAmountChanged += changed;
        try
        {
            account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 8));
            account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Iron, 2));
            Assert.Equal(8, account.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));
            Assert.Equal(2, changes);

            // The pile takes its position from the static PlayerData.MapLocation, which the
            // finally block resets to zero for later tests.
            PlayerData.MapLocation = new Vector3(10, 0, 20);
            account.DropInventoryOnDeath();
            Assert.Equal(0, account.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));
            Assert.Equal(1, account.DeathInventoryPileCount);
            Assert.Equal(new Vector3(10, 0, 20), account.DeathPilePosition(0).Position);

            // Collecting returns both stacks to the hold and removes the pile, so the pile count
            // falls back to 0.
            account.DeathPilePosition(0).Collect();
            Assert.Equal(8, account.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));
            Assert.Equal(2, account.GetItemCount(InventoryType.ShipInventory, ItemType.Iron));
            Assert.Equal(0, account.DeathInventoryPileCount);
        }
        finally
        {
            HubEvents.OnItemAmountChanged -= changed;
            PlayerData.MapLocation = Vector3.zero;
        }
    }

    [Fact]
    public void J2_4_TheHoldAndTheWarehouseKeepTheirLimits()
    {
        Account account = Account.Instance;
        // Hold capacity is slots times stack size, with the stack size taken from the Cargo
        // upgrade stat rounded up. For example, 10 slots and a stat of 2.5 give 10 * 3 = 30 stone,
        // and 31 does not fit.
        int space = account.GetShipInventorySpace();
        Assert.True(space > 0);
        int stack = Mathf.CeilToInt(account.GetShipUpgradeStats(UpgradeSlotType.Cargo));
        Assert.True(account.InventoryHasSpace(InventoryType.ShipInventory, ItemType.Stone, space * stack));
        Assert.False(account.InventoryHasSpace(InventoryType.ShipInventory, ItemType.Stone, space * stack + 1));

        // Adding five more than fits raises no error, but only the capacity is counted afterwards.
        account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Stone, space * stack + 5));
        Assert.Equal(space * stack, account.GetItemCount(InventoryType.ShipInventory, ItemType.Stone));

        // The warehouse (HubInventory) is checked separately: 30 added less 12 removed leaves 18.
        account.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Cloth, 30));
        account.RemoveInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Cloth, 12));
        Assert.Equal(18, account.GetItemCount(InventoryType.HubInventory, ItemType.Cloth));
        // Leaving the scene saves both inventories before the restart.
        EventManager.LoadScene();

        EngineHost.Restart();
        Assert.Equal(18, Account.Instance.GetItemCount(InventoryType.HubInventory, ItemType.Cloth));
        Assert.Equal(space * stack, Account.Instance.GetItemCount(InventoryType.ShipInventory, ItemType.Stone));
    }

    /// <summary>
    /// Uses ammo and specials through EventManager events, then checks the remaining amounts and
    /// the chosen commander after a restart.
    /// </summary>
    [Fact]
    public void J2_5_UseAmmoAndSpecials()
    {
        Account account = Account.Instance;
        EngineHost.Frame();
        account.AddAddAmmo(ProjectileType.Fireball, 5);
        account.AddSpecialPower(SpecialType.Repair, 2);
        SpecialType usedType = SpecialType.Airstrike;
        int used = 0;
        // Records the last type and the running total reported by OnSpecialUsed.
        EventManager.GenericDoubleDelegate<SpecialType, int> onUsed = (type, amount) => { usedType = type; used += amount; };
        EventManager.OnSpecialUsed += onUsed;
        try
        {
            EventManager.AmmoUsed(ProjectileType.Fireball, 2);
            // Cannonball never received AddAddAmmo before this use; after the restart its reported
            // amount is expected to be -1.
            EventManager.AmmoUsed(ProjectileType.Cannonball, 1);
            EventManager.SpecialClicked(SpecialType.Repair, 1);
            Assert.Equal(SpecialType.Repair, usedType);
            Assert.Equal(1, used);
            // An empty special is not used.
            EventManager.SpecialClicked(SpecialType.Missile, 1);
            // used stays at 1, so clicking Missile with none owned raises no OnSpecialUsed.
            Assert.Equal(1, used);
        }
        finally
        {
            EventManager.OnSpecialUsed -= onUsed;
        }

        // Unlocks commander 1 and selects it, then leaves a scene so both are saved.
        account.UnlockCommandor(1);
        account.CurrentCommandorIndex.Property = 1;
        EventManager.LoadScene();

        EngineHost.Restart();
        account = Account.Instance;
        Dictionary<ProjectileType, int> ammo = new Dictionary<ProjectileType, int>();
        // Every type reported by RequestAmmoAmounts goes into the dictionary. Fireball is 5 - 2 =
        // 3.
        EventManager.RequestAmmoAmounts((type, amount) => ammo[type] = amount);
        Assert.Equal(3, ammo[ProjectileType.Fireball]);
        Assert.Equal(-1, ammo[ProjectileType.Cannonball]);
        int repair = 0;
        // Repair is 2 - 1 = 1, the one click that went through.
        EventManager.RequestSpecialAmount((type, amount) => { if (type == SpecialType.Repair) repair = amount; });
        Assert.Equal(1, repair);
        Assert.Equal(1, account.CurrentCommandorIndex.Property);
        Assert.True(account.CommandorUnlocked(1));
    }

    /// <summary>
    /// Adds a LevelManager to an inactive object, activates it and runs one frame, so its startup
    /// has run before the test reads UnlockedLevels.
    /// </summary>
    static LevelManager BuildLevelManager()
    {
        GameObject go = new GameObject("LevelManager");
        go.SetActive(false);
        LevelManager manager = go.AddComponent<LevelManager>();
        go.SetActive(true);
        EngineHost.Frame();
        return manager;
    }

    /// <summary>
    /// Takes a 1-based campaign number and passes campaign - 1 to SetCampain, so campaign 1 is
    /// index 0. The mission number is passed unchanged.
    /// </summary>
    static void CompleteMission(int campaign, int mission)
    {
        EventManager.SetCampain(campaign - 1);
        EventManager.SetMission(mission);
        EventManager.MissionComplete();
    }

    /// <summary>
    /// Completes campaign 1's three missions in order. It checks unlocks, replay and difficulty
    /// unlocks, and that all of them reload.
    /// </summary>
    [Fact]
    public void J2_6_ProgressThroughTheCampaign()
    {
        LevelManager levels = BuildLevelManager();
        LoadInScenes scenes = LoadInScenes.Instance;
        Assert.Equal(1, levels.UnlockedLevels);

        // Mission 1 unlocks a second level, marks level 1 completed at 0, and DidJustComplete
        // reports a first completion.
        CompleteMission(1, 1);
        Assert.Equal(2, levels.UnlockedLevels);
        Assert.True(LevelManager.IsLevelCompleted(1, 0));
        Assert.True(levels.DidJustComplete());
        // Replaying the same mission unlocks nothing new and is not reported as a fresh
        // completion.
        CompleteMission(1, 1);
        Assert.False(levels.DidJustComplete());
        Assert.Equal(2, levels.UnlockedLevels);

        // Completing mission 2 alone leaves level 2 at difficulty 0.
        CompleteMission(1, 2);
        Assert.Equal(0, levels.GetDifficultyUnlocked(2));
        // The campaign's last level unlocks the next difficulty for every level of it.
        CompleteMission(1, 3);
        Assert.Equal(4, levels.UnlockedLevels);
        Assert.Equal(1, levels.GetDifficultyUnlocked(1));
        Assert.Equal(1, levels.GetDifficultyUnlocked(3));
        Assert.Equal(0, levels.GetDifficultyUnlocked(4));

        // A new LevelManager after the restart must read the same unlocks from saved data,
        // including level 2's difficulty that mission 3 raised.
        EngineHost.Restart();
        levels = BuildLevelManager();
        Assert.Equal(4, levels.UnlockedLevels);
        Assert.Equal(1, levels.GetDifficultyUnlocked(2));
        Assert.True(LevelManager.IsLevelCompleted(3, 0));
        Assert.False(LevelManager.IsLevelCompleted(4, 0));
    }

    [Fact]
    public void J2_6_EachCompletedMissionCountsTowardsTheRatePrompt()
    {
        // Each of the three completions raises the AskToRate pref by one, giving 3.
        BuildLevelManager();
        CompleteMission(1, 1);
        CompleteMission(1, 2);
        CompleteMission(1, 3);
        Assert.Equal(3, PlayerPrefs.GetInt("AskToRate", 0));
    }

    /// <summary>
    /// Builds a PowerUpsManager with one DoubleExperience entry lasting the given number of hours.
    /// The private powerUpData array is set while the object is inactive, so it is present when the
    /// component activates.
    /// </summary>
    static PowerUpsManager BuildPowerUps(float hours)
    {
        GameObject go = new GameObject("PowerUpsManager");
        go.SetActive(false);
        PowerUpsManager manager = go.AddComponent<PowerUpsManager>();
        PowerUpData data = new PowerUpData();
        data.PowerUpType = PowerUpType.DoubleExperience;
        data.DurationHours = hours;
        typeof(PowerUpsManager).GetField("powerUpData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, new[] { data });
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// 0.001 hours is 3.6 s. The remaining time reads 3 right after activation and 2 after 1.5 s.
    /// </summary>
    [Fact]
    public void J2_7_OwnActivateAndTimeAPowerUp()
    {
        PowerUpsManager powerUps = BuildPowerUps(0.001f);
        int updates = 0;
        // OnPowerUpsUpdated is a static delegate that is assigned, not added to, and it is set
        // back to null before the restart.
        PowerUpsManager.OnPowerUpsUpdated = () => updates++;
        // Two units are owned; activating one leaves Amount at 1.
        powerUps.AddPowerUp(PowerUpType.DoubleExperience);
        powerUps.AddPowerUp(PowerUpType.DoubleExperience);
        Assert.Equal(2, powerUps.GetPowerUpsCount());

        powerUps.ActivatePowerUp(PowerUpType.DoubleExperience);
        Assert.True(powerUps.HasActivePowerUp(PowerUpType.DoubleExperience));
        Assert.Equal(1, powerUps.GetPowerUp(PowerUpType.DoubleExperience).Amount);
        Assert.Equal(3, powerUps.GetPowerUp(PowerUpType.DoubleExperience).RemainingTime);
        // At least three updates are expected: two adds and one activation.
        Assert.True(updates >= 3);

        // Experience counts double while it runs.
        Account.Instance.GainExperience(20);
        // The 20 points are doubled to 40.
        Assert.Equal(40, Account.Instance.Experience);

        EngineHost.RunFor(1.5f);
        Assert.Equal(2, powerUps.GetPowerUp(PowerUpType.DoubleExperience).RemainingTime);
        // Leaving the scene saves the power-up state, so the manager rebuilt after the restart
        // still finds it running.
        EventManager.LoadScene();
        PowerUpsManager.OnPowerUpsUpdated = null;

        EngineHost.Restart();
        powerUps = BuildPowerUps(0.001f);
        Assert.True(powerUps.HasActivePowerUp(PowerUpType.DoubleExperience));
        // Another 3 s passes the 3.6 s total, so the power-up has ended.
        EngineHost.RunFor(3f);
        Assert.False(powerUps.HasActivePowerUp(PowerUpType.DoubleExperience));
        // The unit not yet used is kept.
        Assert.Equal(1, powerUps.GetPowerUpsCount());
    }

    [Fact]
    public void J2_7_NothingToActivateWithoutAPowerUp()
    {
        // No units were added, so activation does nothing and 20 experience stays 20.
        PowerUpsManager powerUps = BuildPowerUps(1f);
        powerUps.ActivatePowerUp(PowerUpType.DoubleExperience);
        Assert.False(powerUps.HasActivePowerUp(PowerUpType.DoubleExperience));
        Account.Instance.GainExperience(20);
        Assert.Equal(20, Account.Instance.Experience);
    }

    /// <summary>
    /// Builds an XMLSaveManager with three slot buttons and texts under an inactive SaveSlots
    /// object. Its in-memory save data holds a Level entry and a HardCurrency entry with the given
    /// values.
    /// </summary>
    static XMLSaveManager BuildSaveSlots(int level, int gold)
    {
        GameObject go = new GameObject("XMLSaveManager");
        go.SetActive(false);
        XMLSaveManager saves = go.AddComponent<XMLSaveManager>();
        saves.StartMenuSaves = new XMLSaveManager.SaveLoadStartMenu();
        saves.StartMenuSaves.SaveSlotsObject = Child(go, "SaveSlots");
        saves.StartMenuSaves.SaveSlotsObject.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Child(saves.StartMenuSaves.SaveSlotsObject, "Slot" + i);
            saves.StartMenuSaves.SaveLoadButton.Add(slot.AddComponent<Button>());
            saves.StartMenuSaves.SaveLoadText.Add(Child(slot, "Text").AddComponent<Text>());
        }
        saves.XMLSave = new XMLSaveManager.DictionarySaveDataBase();
        XMLSaveManager.DictionarySaveValues levelValue = new XMLSaveManager.DictionarySaveValues();
        levelValue.Key = "Level";
        levelValue.IntData = level;
        XMLSaveManager.DictionarySaveValues goldValue = new XMLSaveManager.DictionarySaveValues();
        goldValue.Key = "HardCurrency";
        goldValue.IntData = gold;
        // These two entries are what a slot save writes; the load test later reads them back in
        // the slot's label.
        saves.XMLSave.SaveData.Add(levelValue);
        saves.XMLSave.SaveData.Add(goldValue);
        go.SetActive(true);
        return saves;
    }

    [Fact]
    public void J2_8_SaveToAndLoadFromXmlSaveSlots()
    {
        // The start scene supplies the StartMenu whose saveSlotIndex the slot click sets.
        StartMenu menu = Host.StartScene.Load();
        XMLSaveManager saves = BuildSaveSlots(4, 250);
        EngineHost.Frame();

        // true opens the window for saving. Slot 1 has no file yet, so it shows Empty Save.
        saves.OpenSavesWindow(true);
        Assert.True(saves.StartMenuSaves.SaveSlotsObject.activeSelf);
        Assert.Equal("Empty Save", saves.StartMenuSaves.SaveLoadText[1].text);
        // Clicking slot 1 closes the window, records slot 1 on the menu and writes SaveData1.xml
        // under persistentDataPath. StoryMission1 is loaded within the following second.
        saves.StartMenuSaves.SaveLoadButton[1].onClick.Invoke();
        Assert.False(saves.StartMenuSaves.SaveSlotsObject.activeSelf);
        Assert.Equal(1, menu.saveSlotIndex);
        string file = System.IO.Path.Combine(Application.persistentDataPath, "SaveData1.xml");
        Assert.True(System.IO.File.Exists(file));
        // The slot is written encrypted.
        Assert.DoesNotContain("HardCurrency", System.IO.File.ReadAllText(file));
        EngineHost.RunFor(1f);
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("StoryMission1").isLoaded);

        EngineHost.Restart();
        // Static quest and enemy state left by the loaded mission are cleared before the start
        // scene loads again.
        QuestManager.ClearStoryQuest();
        PlayerData.CurrentEnemy = null;
        Host.StartScene.Load();
        // The manager is built with 0 and 0, so the label can only come from the file. The stored
        // level 4 shows as 5, and the gold as 250.
        saves = BuildSaveSlots(0, 0);
        EngineHost.Frame();
        // false opens the window for loading, where the empty slot 0 cannot be clicked.
        saves.OpenSavesWindow(false);
        Assert.Equal("Level: 5\n Gold: 250", saves.StartMenuSaves.SaveLoadText[1].text);
        Assert.Equal("Empty Save", saves.StartMenuSaves.SaveLoadText[0].text);
        Assert.False(saves.StartMenuSaves.SaveLoadButton[0].interactable);

        // A used slot continues the saved game.
        saves.StartMenuSaves.SaveLoadButton[1].onClick.Invoke();
        // The saved slot leads to the same mission scene as the new save did.
        EngineHost.RunFor(1f);
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("StoryMission1").isLoaded);
    }

    /// <summary>
    /// The player signed in to Google Play Games, the house-ad plugin (which sets the device id)
    /// and the cloud database, as the first scene holds them.
    /// </summary>
    GameObject BuildCloud(Action onLoaded)
    {
        // Signs in a test user. Two frames let sign-in finish and the house-ad plugin set the
        // device id.
        GooglePlayGames.PlayGamesPlatform.Instance.SignInForTest("Ann");
        new GameObject("HouseAds").AddComponent<vg_interstitial>();
        EngineHost.Frames(2);
        Assert.True(Social.localUser.authenticated);
        // Removes the previous handler before storing the new one, so repeated calls, as in the
        // two-phone test, never leave two handlers subscribed.
        WelbeVel.Cloud.CloudDatabase.OnDataLoaded -= cloudLoaded;
        cloudLoaded = onLoaded;
        WelbeVel.Cloud.CloudDatabase.OnDataLoaded += cloudLoaded;
        GameObject go = new GameObject("CloudDatabase");
        // Saving is assigned while the object is inactive, so the component has it when it starts
        // its first load. The three frames after activation let that load report.
        go.SetActive(false);
        WelbeVel.Cloud.CloudDatabase cloud = go.AddComponent<WelbeVel.Cloud.CloudDatabase>();
        cloud.Saving = Child(go, "Saving");
        go.SetActive(true);
        EngineHost.Frames(3);
        return go;
    }

    [Fact]
    public void J2_9_KeepValuesInTheCloud()
    {
        int loads = 0;
        GameObject go = BuildCloud(() => loads++);
        // The start load reports once. Gold is not stored, so the default 7 is returned.
        Assert.Equal(1, loads);
        Assert.Equal(7, WelbeVel.Cloud.CloudDatabase.GetInt("Gold", 7));

        WelbeVel.Cloud.CloudDatabase.SetInt("Gold", 300);
        WelbeVel.Cloud.CloudDatabase.SetString("Flag", "Jolly");
        // A load that finds no save keeps the values set here.
        WelbeVel.Cloud.CloudDatabase.Load();
        EngineHost.Frames(3);
        // 300 is still read, so the load found no save to replace the local value.
        Assert.Equal(300, WelbeVel.Cloud.CloudDatabase.GetInt("Gold", 7));
        bool? saved = null;
        // IsSaving is true as soon as Save is called. A few frames later the callback gets true
        // and the Saving indicator (child 0) is hidden.
        WelbeVel.Cloud.CloudDatabase.Save(ok => saved = ok);
        Assert.True(WelbeVel.Cloud.CloudDatabase.IsSaving);
        EngineHost.Frames(3);
        Assert.True(saved);
        Assert.False(go.transform.GetChild(0).gameObject.activeSelf);

        EngineHost.Restart();
        loads = 0;
        // A fresh BuildCloud after the restart loads once more and must find both values from the
        // cloud save.
        BuildCloud(() => loads++);
        Assert.Equal(1, loads);
        Assert.Equal(300, WelbeVel.Cloud.CloudDatabase.GetInt("Gold", 7));
        Assert.Equal("Jolly", WelbeVel.Cloud.CloudDatabase.GetString("Flag", string.Empty));
    }

    [Fact]
    public void J2_9_NotSignedInEachLoadAbortsOnce()
    {
        // BuildCloud is not used here, so nobody is signed in and no device id exists yet.
        int loads = 0;
        cloudLoaded = () => loads++;
        WelbeVel.Cloud.CloudDatabase.OnDataLoaded += cloudLoaded;
        GameObject go = Scene.Inactive("CloudDatabase");
        go.AddComponent<WelbeVel.Cloud.CloudDatabase>().Saving = Scene.Child("Saving", go.transform);
        go.SetActive(true);
        // Not signed in: the start's load and this one each report once and stop.
        WelbeVel.Cloud.CloudDatabase.Load();
        EngineHost.Frames(3);
        // 2 counts the load at start and the explicit Load, one report each.
        Assert.Equal(2, loads);
        Assert.False(go.transform.GetChild(0).gameObject.activeSelf);

        // The device id comes later: one retry, however many loads waited for it.
        new GameObject("HouseAds").AddComponent<vg_interstitial>();
        // Adding the plugin afterwards produces a single extra report, making 3.
        EngineHost.Frames(3);
        Assert.Equal(3, loads);
    }

    [Fact]
    public void J2_9_PlayTimeCountsEachSecondOnce()
    {
        BuildCloud(() => { });
        WelbeVel.Cloud.CloudDatabase.SetInt("Gold", 1);
        EngineHost.RunFor(10f);
        // start is read just before Save, and the saved play time must match it to one decimal
        // place.
        double start = Time.realtimeSinceStartup;
        WelbeVel.Cloud.CloudDatabase.Save();
        EngineHost.Frames(3);
        Assert.Equal(start, WelbeVel.Cloud.CloudDatabase.GetTimePlayedInSeconds(), 1);

        EngineHost.RunFor(10f);
        WelbeVel.Cloud.CloudDatabase.Save();
        EngineHost.Frames(3);
        // This read comes after the three frames that follow Save, so the test subtracts 3/60 s
        // for them. The first 10 s are not counted a second time.
        Assert.Equal(Time.realtimeSinceStartup - 3 / 60f, WelbeVel.Cloud.CloudDatabase.GetTimePlayedInSeconds(), 1);
    }

    [Fact]
    public void J2_9_KeepValuesOnTheGameSparksServer()
    {
        // Adds the GameSparks component and registers a user, with two frames for the response,
        // before any value is saved.
        new GameObject("GameSparks").AddComponent<GameSparksUnity>();
        EngineHost.Frame();
        new GameSparks.Api.Requests.RegistrationRequest().SetUserName("ann").SetPassword("pw").Send(response => { });
        EngineHost.Frames(2);

        // Saves an int and a string list; two frames let each request complete.
        GameSparksDatabase.SaveValue("SavedShip", 2);
        GameSparksDatabase.SaveValue("Flags", new List<string> { "Jolly", "Union" });
        EngineHost.Frames(2);

        int ship = -1;
        List<string> flags = null;
        GameSparksDatabase.LoadIntValue("SavedShip", value => ship = value);
        GameSparksDatabase.LoadStringListValue("Flags", value => flags = value);
        EngineHost.Frames(2);
        Assert.Equal(2, ship);
        Assert.Equal(new List<string> { "Jolly", "Union" }, flags);

        GameSparks.Core.GSData both = null;
        // Query fetches both keys in one request. The overloads that take GSData read from that
        // result without another request.
        GameSparksDatabase.Query(new[] { "SavedShip", "Flags" }, data => both = data);
        EngineHost.Frames(2);
        Assert.Equal(2, GameSparksDatabase.LoadIntValue("SavedShip", both));
        Assert.Equal(flags, GameSparksDatabase.LoadStringListValue("Flags", both));

        int stored = 0;
        // Load returns every stored value, and two keys are stored at this point.
        GameSparksDatabase.Load(all => stored = all.Count);
        EngineHost.Frames(2);
        Assert.Equal(2, stored);

        // A fraction is kept, as a ship's reload time of half a second.
        float reload = -1f;
        // The float is saved under a dotted key and must read back exactly as 0.5.
        GameSparksDatabase.SaveValue("Stats.ReloadSpeed", 0.5f);
        EngineHost.Frames(2);
        GameSparksDatabase.LoadFloatValue("Stats.ReloadSpeed", value => reload = value);
        EngineHost.Frames(2);
        Assert.Equal(0.5f, reload);
    }

    /// <summary>
    /// Finds PlayerStatsUpdater by name in the assembly that defines Account and adds it as a
    /// component.
    /// </summary>
    static GameObject BuildStatsUpdater()
    {
        GameObject go = new GameObject("PlayerStats");
        go.AddComponent(typeof(Account).Assembly.GetType("PlayerStatsUpdater"));
        return go;
    }

    /// <summary>
    /// Builds a stat entry whose Name and ID are both the given id.
    /// </summary>
    static GameStatInfo Stat(string id, GameStatInfo.GameStatsValueType type)
    {
        GameStatInfo info = new GameStatInfo();
        info.Name = id;
        info.ID = id;
        info.ValueType = type;
        return info;
    }

    /// <summary>
    /// Raises events that the stats updater records and quits to save. After a restart it builds a
    /// GameStatsCanvas and checks each tile's text.
    /// </summary>
    [Fact]
    public void J2_10_RecordAndViewPlayerStatistics()
    {
        BuildStatsUpdater();
        EngineHost.Frame();
        GameObject enemy = new GameObject("Enemy");
        EventManager.EnemyKilled(enemy.transform);
        EventManager.EnemyKilled(enemy.transform);
        // One chain-shot use is expected to show as cannon_used 1.
        EventManager.AmmoUsed(ProjectileType.Chain, 1);
        EventManager.MissionComplete();
        // 65.5 s of play shows as 00:01:05, in whole seconds.
        EngineHost.RunFor(65.5f);
        EventManager.ApplicationQuit();

        EngineHost.Restart();
        GameObject tile = new GameObject("Tile");
        tile.SetActive(false);
        // The tile template stays inactive. On activation the canvas fills ScrolableContent with
        // one tile per StatDisplay entry, in that order.
        GameStatsDisplay display = tile.AddComponent<GameStatsDisplay>();
        display.Icon = Child(tile, "Icon").AddComponent<Image>();
        display.Title = Child(tile, "Title").AddComponent<Text>();
        display.Stat = Child(tile, "Stat").AddComponent<Text>();
        GameObject canvasObject = new GameObject("GameStats");
        canvasObject.SetActive(false);
        GameStatsCanvas canvas = canvasObject.AddComponent<GameStatsCanvas>();
        canvas.Tile = tile;
        canvas.ScrolableContent = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
        canvas.StatDisplay = new[]
        {
            Stat("destroyed_ship", GameStatInfo.GameStatsValueType.Number),
            Stat("cannon_used", GameStatInfo.GameStatsValueType.Number),
            Stat("mission_complete", GameStatInfo.GameStatsValueType.Number),
            Stat("game_time", GameStatInfo.GameStatsValueType.Time),
        };
        canvasObject.SetActive(true);

        Assert.Equal(4, canvas.ScrolableContent.childCount);
        string[] shown = new string[4];
        for (int i = 0; i < 4; i++)
        {
            shown[i] = canvas.ScrolableContent.GetChild(i).GetComponent<GameStatsDisplay>().Stat.text;
        }
        Assert.Equal(new[] { "2", "1", "1", "00:01:05" }, shown);
        // The title is the stat name with a Game Stats/ prefix.
        Assert.Equal("Game Stats/destroyed_ship", canvas.ScrolableContent.GetChild(0).GetComponent<GameStatsDisplay>().Title.text);

        // Deactivating the canvas removes the tiles; a frame runs before the count so the removal
        // has taken effect.
        canvasObject.SetActive(false);
        EngineHost.Frame();
        Assert.Equal(0, canvas.ScrolableContent.childCount);
    }

    [Fact]
    public void J2_10_PlayTimeCountsEachSecondOnce()
    {
        // 30 s run across a scene load, a pause and a quit, and each of them saves. The stored
        // game_time must equal the whole unscaled seconds, so no interval is added twice.
        BuildStatsUpdater();
        EngineHost.RunFor(10f);
        EventManager.LoadScene();
        EngineHost.RunFor(10f);
        EventManager.ApplicationPause();
        EngineHost.RunFor(10f);
        EventManager.ApplicationQuit();
        Assert.Equal((long)Time.unscaledTime, PlayerStatsManager.Instance.GetStat("game_time"));
    }

    /// <summary>
    /// Reloads the profile through the cloud start load, then opens the Hub quest page. It expects
    /// no quests and no logged errors or exceptions.
    /// </summary>
    [Fact]
    public void J2_1_AReloadedProfileStillOpensTheHubQuestPage()
    {
        Account account = Account.Instance;
        EngineHost.Frame();
        // The cloud load at start reloads the profile through SecurePlayerPrefs.OnDataLoaded.
        BuildCloud(() => { });

        List<string> errors = new List<string>();
        // Errors and exceptions are only collected inside the callback and are checked after the
        // handler is removed.
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += log;
        try
        {
            GameObject page = new GameObject("ActiveQuests");
            page.SetActive(false);
            page.AddComponent<ActiveQuests>().LocationID = LocationID.Hub;
            page.SetActive(true);
            Assert.Empty(page.GetComponent<ActiveQuests>().GetQuests());
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        Assert.Empty(errors);
    }

    /// <summary>
    /// Two devices save to one account. The second device then takes over the first device's newer
    /// save and keeps both play times.
    /// </summary>
    [Fact]
    public void J2_9_TakeOverANewerSaveFromAnotherDevice()
    {
        // The first phone plays 10 s and saves to the player's cloud.
        BuildCloud(() => { });
        WelbeVel.Cloud.CloudDatabase.SetInt("Gold", 900);
        EngineHost.RunFor(10f);
        WelbeVel.Cloud.CloudDatabase.Save();
        EngineHost.Frames(3);
        string firstPhone = vg_interstitial.UniqueIdentifier;

        // A new phone (a fresh install) signs in to the same account and plays 4 s.
        EngineHost.Reset(DataPath);
        BuildCloud(() => { });
        Assert.NotEqual(firstPhone, vg_interstitial.UniqueIdentifier);
        WelbeVel.Cloud.CloudDatabase.SetInt("Gold", 5);
        EngineHost.RunFor(4f);
        WelbeVel.Cloud.CloudDatabase.Save();
        EngineHost.Frames(3);
        // local is the second phone's saved play time, about 4 s.
        double local = WelbeVel.Cloud.CloudDatabase.GetTimePlayedInSeconds();

        string found = null;
        // The first phone's save is reported under that phone's device id.
        WelbeVel.Cloud.CloudDatabase.CheckForNewSaveData(name => found = name);
        EngineHost.Frames(3);
        Assert.Equal(firstPhone, found);

        bool? loaded = null;
        // Overriding loads the first phone's values, so Gold becomes 900 again in place of 5.
        WelbeVel.Cloud.CloudDatabase.OverrideCurrentSaveData(found, ok => loaded = ok);
        EngineHost.Frames(5);
        Assert.True(loaded);
        Assert.Equal(900, WelbeVel.Cloud.CloudDatabase.GetInt("Gold", 0));
        // Neither phone's play time is lost or counted twice.
        Assert.Equal(10 + local, WelbeVel.Cloud.CloudDatabase.GetTimePlayedInSeconds(), 0);
    }

    [Fact]
    public void J2_5_AnOldSaveIsBroughtUpToDate()
    {
        // An old save kept the ship by index and had no treasure maps for finished main quests.
        SecurePlayerPrefs.SetInt("CurrentShipIndex", 2);
        SecurePlayerPrefs.SetInt("CurrentMainQuestIndex", 2);
        // The old list is stored as an XML string, in the same form the game's serializer writes.
        SecurePlayerPrefs.SetString("CollectedTreasureMaps", WelbeVel.Serialize.SerializeToString.XmlSerializeToString(new List<int> { 1 }));

        Account account = Account.Instance;
        // Reading Account maps the stored ship index 2 to that ship's ID from the Database.
        Assert.Equal(Database.Instance.GetShip(2).ID, account.CurrentShipId.Property);
        Assert.Equal(new List<TreasureID> { (TreasureID)0 }, account.ActiveTreasureMaps.Property);
        EventManager.LoadScene();

        EngineHost.Restart();
        // After the save and the restart, the old index key reads -1 while the ship ID is kept.
        Assert.Equal(-1, SecurePlayerPrefs.GetInt("CurrentShipIndex", 0));
        Assert.Equal(Database.Instance.GetShip(2).ID, Account.Instance.CurrentShipId.Property);
        Assert.Equal(new List<TreasureID> { (TreasureID)1 }, Account.Instance.CollectedTreasures.Property);
    }
}
