/*
 * Drives the start menu and scene loading through EngineHost: each test loads the start scene or
 * builds loading-screen objects by hand, presses buttons as a player would, advances frames or
 * simulated seconds, then checks which scenes are loaded and what the account and
 * SecurePlayerPrefs hold. The helpers build on each other: StartWithSavedGame creates a save with
 * the new-game button, changes the story index, saves and calls Reopen to read it back after a
 * restart, and Buy marks a product paid before buying it. Waits after each press matter, because
 * the assertions read results that only appear after frames run. Dispose resets static quest,
 * enemy and tutorial state so one test's leftovers do not reach the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.LoadingScreen;
using WelbeVel.UI;
using Xunit;

/// <summary>
/// Area 1, start and scenes: the start menu as the first scene holds it (Host.StartScene), its
/// buttons pressed as a player would, and the scene switches behind the loading screen.
/// </summary>
public class StartTests : GameTest
{
    /// <summary>
    /// Quests, the current enemy and the tutorial hide flag are reached through their types rather
    /// than an instance, so they outlive a single test; they are reset before the base cleanup
    /// runs.
    /// </summary>
    public override void Dispose()
    {
        QuestManager.ClearStoryQuest();
        QuestManager.ClearMainQuest();
        PlayerData.CurrentEnemy = null;
        TutorialUI.HideAllTutorials = false;
        base.Dispose();
    }

    /// <summary>
    /// GetSceneByName returns an invalid Scene when no loaded scene has that name, and its isLoaded
    /// is false, so a missing scene reads as false rather than throwing.
    /// </summary>
    static bool IsLoaded(string scene)
    {
        return SceneManager.GetSceneByName(scene).isLoaded;
    }

    /// <summary>
    /// A profile past the first story mission, saved through the game, read back after a restart.
    /// </summary>
    static StartMenu StartWithSavedGame(int storyQuestIndex)
    {
        // One frame lets the menu start, and the new-game press plus one second of run time writes
        // the first save; the story index is then set on the account and saved again, so Reopen
        // reads it back from storage (J1_2 expects 3 after reopening).
        StartMenu menu = Host.StartScene.Load();
        EngineHost.Frame();
        menu.NewGameButton();
        EngineHost.RunFor(1f);
        Account.Instance.CurrentStoryQuestIndex = storyQuestIndex;
        Account.Instance.Save();
        return Reopen();
    }

    /// <summary>
    /// The engine restarted and the start loaded again.
    /// </summary>
    static StartMenu Reopen()
    {
        // After the restart, the story quest and current enemy are cleared, so the reloaded menu
        // works from saved data and not from the previous run's quest or enemy.
        EngineHost.Restart();
        QuestManager.ClearStoryQuest();
        PlayerData.CurrentEnemy = null;
        StartMenu menu = Host.StartScene.Load();
        EngineHost.Frame();
        return menu;
    }

    /// <summary>
    /// A tutorial overlay as the loaded scene holds it; its panel shows unless tutorials are off.
    /// </summary>
    static GameObject TutorialOverlay()
    {
        // The object is created inactive so Panel can be assigned before activation; activating it
        // then runs the TutorialUI's enable code with Panel set, and the caller reads whether that
        // panel stayed active.
        TutorialUI tutorial = Scene.Inactive("Tutorial").AddComponent<TutorialUI>();
        tutorial.Panel = Scene.Child("Panel", tutorial.transform);
        tutorial.gameObject.SetActive(true);
        return tutorial.Panel;
    }

    /// <summary>
    /// The store answers paid for the product, and the player buys it.
    /// </summary>
    static void Buy(string id)
    {
        // The instance is fetched and one frame run before the product is marked paid, so the
        // store answers this BuyProduct call as paid; three frames follow before the caller checks
        // results.
        IAPManager store = IAPManager.Instance;
        EngineHost.Frame();
        StandInStore.SetPaid(id);
        store.BuyProduct(id);
        EngineHost.Frames(3);
    }

    [Fact]
    public void J1_1_ContinueTheSavedGame()
    {
        StartMenu menu = StartWithSavedGame(1);
        // The saved profile makes Continue pressable.
        Assert.True(menu.Continuebutton.interactable);

        // Forcing an ad to be ready makes the continue path show the house ad.
        vg_interstitial.AdReadyForTest = true;
        menu.ContinueButton();
        EngineHost.RunFor(1f);
        // The house ad is on screen: nothing loads until the player closes it.
        Assert.True(vg_interstitial.instance.IsShowing);
        Assert.False(IsLoaded("Hub"));

        vg_interstitial.instance.CloseForTest();
        EngineHost.RunFor(1f);
        Assert.True(IsLoaded("Hub"));
        Assert.Equal("Hub", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J1_1_ContinueGoesToTheSeaMapWhenTheHubWasNotLast()
    {
        StartMenu menu = StartWithSavedGame(1);
        // With LoadHub at 0, Continue picks the mission map instead of the hub.
        SecurePlayerPrefs.SetInt("LoadHub", 0);

        menu.ContinueButton();
        EngineHost.RunFor(1f);
        Assert.True(IsLoaded("MissionMap"));
        Assert.False(IsLoaded("Hub"));
    }

    [Fact]
    public void J1_1_ContinueTurnsAdsOffForAPayer()
    {
        StartMenu menu = StartWithSavedGame(1);
        Buy("ship_nicholas_offer");
        // CanShowAd is switched back on after the purchase, so the test shows that Continue itself
        // turns ads off again for a payer.
        SecurePlayerPrefs.SetInt("CanShowAd", 1);
        Assert.True(Account.Instance.CanShowAd);

        menu.ContinueButton();
        EngineHost.RunFor(1f);
        Assert.False(Account.Instance.CanShowAd);
    }

    [Fact]
    public void J1_2_StartANewGameWithTheTutorial()
    {
        StartMenu menu = Host.StartScene.Load();
        EngineHost.Frame();

        menu.NewGameButton();
        EngineHost.RunFor(1f);
        // A first game goes straight into the first story mission.
        Assert.True(IsLoaded("StoryMission1"));
        Assert.Equal(StoryQuestID.StoryQuest1, QuestManager.StoryQuest.StoryQuestID);
        // SaveGameExists is set to 1 by the new game, so a later Continue has a save to read.
        Assert.Equal(1, SecurePlayerPrefs.GetInt("SaveGameExists", 0));
        Assert.False(TutorialUI.HideAllTutorials);
    }

    [Fact]
    public void J1_2_NewGameOverASaveWarnsThenStartsWithoutTutorial()
    {
        StartMenu menu = StartWithSavedGame(3);
        // Gems are added so the test can show that the wipe resets them to 0.
        Account.Instance.HardCurrencyProperty.AddCurrency(700);

        menu.NewGameButton();
        EngineHost.Frame();
        // Only the warning shows at this point; the story index stays at 3 until the player
        // chooses.
        Assert.True(menu.NewGameWarning.activeSelf);
        Assert.Equal(3, Account.Instance.CurrentStoryQuestIndex);

        // Choosing no tutorial leaves the overlay panel inactive; Dispose resets
        // TutorialUI.HideAllTutorials for later tests.
        menu.DontPlayTutorial();
        EngineHost.RunFor(1.5f);
        Assert.False(TutorialOverlay().activeSelf);
        Assert.Equal(0, Account.Instance.CurrentStoryQuestIndex);
        Assert.Equal(0, Account.Instance.HardCurrencyProperty.Property);
        Assert.True(IsLoaded("StoryMission1"));

        // A later wipe with the tutorial plays it again.
        menu = Reopen();
        // PlayTutorial follows NewGameButton with no frame between them.
        menu.NewGameButton();
        menu.PlayTutorial();
        EngineHost.RunFor(1.5f);
        Assert.True(TutorialOverlay().activeSelf);
    }

    [Fact]
    public void J1_3_WipeProgressButKeepPurchases()
    {
        StartMenu menu = StartWithSavedGame(2);
        // 150 experience brings the account to level 1, so a level of 0 after the wipe shows that
        // progress was reset.
        Account.Instance.GainExperience(150);
        Assert.Equal(1, Account.Instance.Level);
        // Bought in the hub; the next start wipes.
        menu.ContinueButton();
        EngineHost.RunFor(1f);
        Buy("starter_pack");
        Buy("gold_small");
        Buy("gems_small");
        Buy("ship_nicholas_offer");
        menu = Reopen();

        // The wipe runs from a fresh start, so purchases are read from saved data.
        menu.DoRestart();
        EngineHost.RunFor(1.5f);
        Assert.Equal(0, Account.Instance.Level);
        Assert.Equal(0, Account.Instance.CurrentStoryQuestIndex);
        Assert.True(IAPManager.Instance.GetProduct("starter_pack").IsPurchased);
        // Exactly the bought gold (pack, bag and the ship offer's bonus, once) and gems stay, the
        // re-applied pack gives its ammo but is not counted as bought again (its ammo tally stays
        // wiped), and ads stay off.
        Assert.Equal(17000, Account.Instance.HardCurrencyProperty.Property);
        Assert.Equal(100, Account.Instance.IapCurrencyProperty.Property);
        // The stored purchased-currency total matches the gold balance left after the wipe.
        Assert.Equal(17000, SecurePlayerPrefs.GetInt("PurchasedCurrency", 0));
        foreach (var ammo in ((BattleShip.IAP.StarterPackProduct)IAPManager.Instance.GetProduct("starter_pack")).Ammo)
            Assert.Equal(ammo.Amount, Account.Instance.AmmoAmounts.Property[ammo.Type]);
        // The ammo key name is used exactly as the game stores it.
        Assert.Equal(0, SecurePlayerPrefs.GetInt("PurchedIAPAmmoChain", 0));
        Assert.False(Account.Instance.CanShowAd);
    }

    [Fact]
    public void J1_3_WipeWithoutPurchasesLeavesFiveGemsAndAds()
    {
        StartMenu menu = StartWithSavedGame(2);
        // 40 extra gems show that the wipe brings the balance down to 5 and not up from it.
        Account.Instance.IapCurrencyProperty.AddCurrency(40);

        menu.DoRestart();
        EngineHost.RunFor(1.5f);
        Assert.Equal(5, Account.Instance.IapCurrencyProperty.Property);
        // The stored IAPCurrency value matches the in-memory balance.
        Assert.Equal(5, SecurePlayerPrefs.GetInt("IAPCurrency", 0));
        Assert.True(Account.Instance.CanShowAd);

        // The five free gems are not counted as bought: a second wipe leaves ads on too.
        menu = Reopen();
        menu.DoRestart();
        EngineHost.RunFor(1.5f);
        Assert.True(Account.Instance.CanShowAd);
    }

    [Fact]
    public void J1_4_SeeWhatsNewAndClearTheBadge()
    {
        StartMenu menu = Host.StartScene.Load();
        EngineHost.Frame();
        Assert.True(menu.NewMessageNotification.activeSelf);
        // The badge count is the scene's WhatsNewScreens value as text.
        Assert.Equal(Host.StartScene.WhatsNewScreens.ToString(), menu.NewMessageAmount.text);

        // The click is invoked and the menu activated by hand; the badge hides on the click.
        menu.WhatsNewMenuButton.onClick.Invoke();
        menu.WhatsNewMenu.gameObject.SetActive(true);
        Assert.False(menu.NewMessageNotification.activeSelf);
        GameObject[] screens = menu.WhatsNewMenu.Screens;
        Assert.True(screens[0].activeSelf);

        // Previous from the first screen wraps to the last, and Next from the last wraps back to
        // the first.
        menu.WhatsNewMenu.Previous();
        Assert.True(screens[screens.Length - 1].activeSelf);
        Assert.False(screens[0].activeSelf);
        menu.WhatsNewMenu.Next();
        Assert.True(screens[0].activeSelf);

        EngineHost.Restart();
        menu = Host.StartScene.Load();
        EngineHost.Frame();
        // The badge stays off after a restart, so having seen the screens is kept across launches.
        Assert.False(menu.NewMessageNotification.activeSelf);
    }

    [Fact]
    public void J1_4_LanguageIsAskedOnceOnFirstLaunch()
    {
        Host.StartScene.Load();
        EngineHost.RunFor(0.5f);
        GameObject language = MenuManager.Instance.GetMenuInfo(Host.StartScene.LanguageMenu).MenuRect.gameObject;
        // On first launch the language menu is hidden at 0.5 s and shown by 1.5 s; on the second
        // launch it stays hidden even after 2 s.
        Assert.False(language.activeSelf);
        EngineHost.RunFor(1f);
        Assert.True(language.activeSelf);

        EngineHost.Restart();
        Host.StartScene.Load();
        EngineHost.RunFor(2f);
        Assert.False(MenuManager.Instance.GetMenuInfo(Host.StartScene.LanguageMenu).MenuRect.gameObject.activeSelf);
    }

    static LoadingScreen BuildLoadingScreen(out Text tip)
    {
        // The root stays inactive while the Overlay/Tip children are built and the tip Text is
        // wired into LoadingScreenTips, so both components' enable-time code runs with the full
        // hierarchy.
        GameObject go = new GameObject("LoadingScreen");
        go.SetActive(false);
        LoadingScreen screen = go.AddComponent<LoadingScreen>();
        GameObject overlay = new GameObject("Overlay");
        overlay.transform.SetParent(go.transform, false);
        GameObject tipObject = new GameObject("Tip");
        tipObject.transform.SetParent(overlay.transform, false);
        tip = tipObject.AddComponent<Text>();
        tipObject.AddComponent<LoadingScreenTips>().text = tip;
        go.SetActive(true);
        return screen;
    }

    [Fact]
    public void J1_5_TravelToTheSeaMapBehindTheLoadingScreen()
    {
        Text tip;
        LoadingScreen screen = BuildLoadingScreen(out tip);
        GameObject button = new GameObject("SeaMapButton");
        // The button is built inactive so UIButton and LoadMissionMap enable together once both
        // are present.
        button.SetActive(false);
        button.AddComponent<UIButton>();
        button.AddComponent<LoadMissionMap>();
        button.SetActive(true);
        // OnDoneHandler is reached through the type, so the counter is unsubscribed in finally;
        // otherwise later tests would keep incrementing this closure.
        int done = 0;
        Action onDone = () => done++;
        LoadInScenes.OnDoneHandler += onDone;
        try
        {
            // With advertisements off, the first load finishes without an interstitial.
            LoadInScenes.Instance.ShowAdvertisement = false;
            button.GetComponent<UIButton>().onClick.Invoke();
            EngineHost.Frame();
            Assert.True(screen.Screen.activeSelf);
            Assert.StartsWith("Loading Screen/Tip ", tip.text);

            // After five frames the map is loaded, Main is not, the overlay has hidden and the
            // done event has fired once.
            EngineHost.Frames(5);
            Assert.True(IsLoaded("MissionMap"));
            Assert.False(IsLoaded("Main"));
            Assert.False(screen.Screen.activeSelf);
            Assert.Equal(1, done);

            // The next load may show an interstitial: the overlay stays until the ad is closed.
            vg_interstitial ads = new GameObject("HouseAds").AddComponent<vg_interstitial>();
            // DontDestroyOnLoad keeps the ad object alive through the scene switch to the hub.
            UnityEngine.Object.DontDestroyOnLoad(ads.gameObject);
            vg_interstitial.AdReadyForTest = true;
            EventManager.LoadMenu();
            EngineHost.RunFor(2f);
            Assert.True(IsLoaded("Hub"));
            Assert.True(ads.IsShowing);
            Assert.True(screen.Screen.activeSelf);
            // Closing the ad hides the overlay at once, with no frame run, and fires the done
            // event a second time.
            ads.CloseForTest();
            Assert.False(screen.Screen.activeSelf);
            Assert.Equal(2, done);
        }
        finally
        {
            LoadInScenes.OnDoneHandler -= onDone;
        }
    }

    [Fact]
    public void J1_5_BattleScenesAreLoadedForTheEnemy()
    {
        // An enemy built from the first main questline entry makes LoadGameplay choose the battle
        // scenes.
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(Database.Instance.MainQuestline.MainQuestLineProperties[0]);
        LoadInScenes.Instance.LoadGameplay();
        EngineHost.Frames(5);
        Assert.True(IsLoaded("Essentials"));
        Assert.True(IsLoaded("MissionDestroy"));
        Assert.True(IsLoaded("VictoryAnimation"));
        string environment = SceneManager.GetActiveScene().name;
        Assert.StartsWith("NewCampaign", environment);

        // The next mission picks another random environment.
        EventManager.LoadNextMission();
        EngineHost.Frames(5);
        Assert.True(IsLoaded("MissionDestroy"));
        Assert.NotEqual(environment, SceneManager.GetActiveScene().name);
        // LoadNextMission moves the mission counter to 2.
        Assert.Equal(2, LoadInScenes.Instance.CurrentMission);

        // Tutorial 2 loads its own mission scene plus Tutorial, with Battlemap_Islands as the
        // active scene.
        LoadInScenes.Instance.LoadGameplayTutorial(2);
        EngineHost.Frames(5);
        Assert.True(IsLoaded("MissionTutorial2"));
        Assert.True(IsLoaded("Tutorial"));
        Assert.Equal("Battlemap_Islands", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J1_5_TheSameTipIsNotShownTwiceInARow()
    {
        Text tip;
        LoadingScreen screen = BuildLoadingScreen(out tip);
        string last = null;
        // Sixty show/hide rounds each compare the tip with the one before; last starts null, so
        // the first round always passes.
        for (int i = 0; i < 60; i++)
        {
            screen.ShowLoadingScreen();
            Assert.NotEqual(last, tip.text);
            last = tip.text;
            screen.HideLoadingScreen();
        }
    }

    [Fact]
    public void J1_6_LoadAndReloadSceneSets()
    {
        GameObject loaderObject = new GameObject("SceneLoader");
        SceneLoader loader = loaderObject.AddComponent<SceneLoader>();
        // The first scene in the list becomes active, and Main is not loaded.
        loader.LoadScenes(new[] { "Hub", "Tutorial" });
        EngineHost.Frames(2);
        Assert.True(IsLoaded("Hub"));
        Assert.True(IsLoaded("Tutorial"));
        Assert.False(IsLoaded("Main"));
        Assert.Equal("Hub", SceneManager.GetActiveScene().name);
        // Unity's overloaded equality makes this check that the loader object was not destroyed by
        // the load.
        Assert.True(loader != null);

        GameObject additive = new GameObject("Additive");
        additive.SetActive(false);
        // Scenes is set while the object is inactive, so the component sees the list when it
        // enables; Essentials becomes active and Hub stays loaded.
        additive.AddComponent<LoadSceneAdditive>().Scenes = new[] { "Essentials", "DefeatAnimation" };
        additive.SetActive(true);
        EngineHost.Frames(3);
        Assert.True(IsLoaded("Hub"));
        Assert.True(IsLoaded("DefeatAnimation"));
        Assert.Equal("Essentials", SceneManager.GetActiveScene().name);

        GameObject inScene = new GameObject("InEssentials");
        // The new object lives in the active Essentials scene; reloading destroys it, so it
        // compares equal to null, and leaves Essentials active with Hub unloaded.
        inScene.AddComponent<Reload>().ReloadCurrentScene();
        EngineHost.Frames(2);
        Assert.True(inScene == null);
        Assert.Equal("Essentials", SceneManager.GetActiveScene().name);
        Assert.False(IsLoaded("Hub"));
    }
}
