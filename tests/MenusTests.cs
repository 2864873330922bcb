/*
 * Drives the game's menu, HUD, currency, help, rating, language and drag-and-drop UI by stepping
 * the engine host through frames, key presses, pointer events and timed runs, then checking what
 * each component shows. Most tests build a small object tree with the static helpers. The helpers
 * create objects inactive so fields can be set before the components wake, and the test then
 * activates the root. The base class resets the engine and service stores around each test. This
 * class also clears the analytics log, the localisation term it adds, and the static key and slot
 * selection dictionaries that would otherwise outlive a test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using Firebase.Analytics;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Currency;
using WelbeVel.Hud;
using WelbeVel.InfoScreens.Impl;
using WelbeVel.UI;
using Xunit;
using static Scene;

public class MenusTests : GameTest
{
    /// <summary>
    /// Kept so Dispose can unsubscribe the language test's handler from the static event; it stays
    /// null in every other test.
    /// </summary>
    EventManager.Event languageListener;

    /// <summary>
    /// Analytics events gather in one shared list, so each test starts with it empty. The lock is
    /// the same one Logged takes when it counts.
    /// </summary>
    public MenusTests()
    {
        lock (FirebaseAnalytics.LoggedEvents)
        {
            FirebaseAnalytics.LoggedEvents.Clear();
        }
    }

    /// <summary>
    /// Static state left by the tests is cleared first, and base.Dispose runs last so the engine
    /// and service reset comes after.
    /// </summary>
    public override void Dispose()
    {
        // Only the language test assigns the listener, so in the other tests this unsubscribe is
        // skipped.
        if (languageListener != null)
        {
            EventManager.OnLanguageChanged -= languageListener;
        }
        // The language test adds this term to the shared table, and removing it keeps it out of
        // later tests.
        LocalizationManager.Terms.Remove("Menu/Sail");
        // These selection registries are static and keyed by registration or drag-menu id, so a
        // selection from one test would still be there in the next unless it is cleared.
        UIKeyClick.S_dicCurSelectedKeys.Clear();
        UISlotClickControls.S_dicCurSelectedSlot.Clear();
        WelbeVel.UI.SK.KeySelect<ShipEquipment>.S_dicCurSelectedKeys.Clear();
        WelbeVel.UI.SK.SlotSelect<ShipEquipment>.S_dicCurSelectedSlots.Clear();
        // Events logged during the test are dropped under the same lock as in the constructor.
        lock (FirebaseAnalytics.LoggedEvents)
        {
            FirebaseAnalytics.LoggedEvents.Clear();
        }
        base.Dispose();
    }

    // ---- scene-building helpers -------------------------------------------------------------

    /// <summary>An inactive UI object (RectTransform), so its components wake as in a scene load.</summary>
    static GameObject Ui(string name, GameObject parent = null)
    {
        // The object gets a RectTransform so it lays out as UI, and it is switched off at once so
        // that components added afterwards stay asleep until activation.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        // A child is switched on straight away, but it still wakes only when its parent is active.
        // A whole tree can therefore be built under one inactive root and woken by activating that
        // root. An object without a parent stays inactive until the caller activates it.
        if (parent != null)
        {
            // Passing false keeps the local layout values instead of preserving the world position
            // under the new parent.
            go.transform.SetParent(parent.transform, false);
            go.SetActive(true);
        }
        return go;
    }

    static T Child<T>(string name, GameObject parent) where T : Component
    {
        GameObject go = Ui(name, parent);
        // Ui already adds a RectTransform, so asking for that type returns the existing one
        // instead of adding a second. Any other type is added fresh.
        T existing = go.GetComponent<T>();
        return existing != null ? existing : go.AddComponent<T>();
    }

    static Camera MainCamera(Vector3 position)
    {
        // The MainCamera tag is what Camera.main looks for.
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = position;
        return go.AddComponent<Camera>();
    }

    static void Click(Button button)
    {
        // The button is selected before its click fires, as in a real tap. EventSystem.current is
        // null unless the test has created an EventSystem, as BuildHelp does.
        button.Select();
        button.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    static int Logged(string name)
    {
        // The count is taken under the shared lock and gives the number of events with exactly
        // this name logged since the test began.
        lock (FirebaseAnalytics.LoggedEvents)
        {
            return FirebaseAnalytics.LoggedEvents.FindAll(e => e.Name == name).Count;
        }
    }

    // ---- J3.1 Open, close and go back through menus and tabs --------------------------------

    [Fact]
    public void J3_1_BackKeyGoesToTheLowestPriorityFirst()
    {
        // The handler is fetched and given one frame before anything registers with it.
        EscapeHandler escape = EscapeHandler.Instance;
        EngineHost.Frame();
        int page = 0, menu = 0;
        // Priority 5 is registered before priority 2. The assertions show that the lower number is
        // served first whatever the registration order, and that only one handler runs for each
        // press.
        escape.Register(5, () => menu++);
        escape.Register(2, () => page++);

        // The key press is seen during the following frame, so every PressKey is paired with a
        // Frame.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(1, page);
        Assert.Equal(0, menu);

        // With priority 2 removed, the next press reaches priority 5 and page stays at 1.
        escape.UnRegister(2);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(1, page);
        Assert.Equal(1, menu);
    }

    [Fact]
    public void J3_1_TabButtonOpensASettlementOnItsTabAndBackClosesIt()
    {
        // The canvas stays inactive while the menus and tab pages are wired, so MenuManager and
        // UISwitchMenu wake with their fields already set.
        GameObject canvas = Ui("Canvas");
        GameObject hub = Ui("HubMenu", canvas);
        GameObject settlement = Ui("SettlementMenu", canvas);
        RectTransform[] pages = new RectTransform[3];
        for (int i = 0; i < pages.Length; i++)
        {
            // There are three tab pages, and the quests button asks for the third one, index 2.
            pages[i] = Child<RectTransform>("Page" + i, settlement);
        }
        UISwitchMenu tabs = settlement.AddComponent<UISwitchMenu>();
        tabs.Menus = pages;
        settlement.AddComponent<SettlementUI>();

        SwitchMenuButton questsButton = Child<SwitchMenuButton>("QuestsButton", hub);
        // OpenMenu together with CloseParentMenu closes the hub as the settlement opens.
        // SelectionIndex picks the tab the settlement opens on.
        questsButton.Type = MenuButton.ButtonType.OpenMenu;
        questsButton.MenuId = "Settlement";
        questsButton.CloseParentMenu = true;
        questsButton.SelectionIndex = 2;

        // The menu table maps names to rects, and both MenuId and StartupMenu refer to these
        // names.
        MenuManager menus = canvas.AddComponent<MenuManager>();
        menus.Menus = new[]
        {
            new MenuInfo { Name = "Hub", MenuRect = (RectTransform)hub.transform },
            new MenuInfo { Name = "Settlement", MenuRect = (RectTransform)settlement.transform },
        };
        menus.StartupMenu = "Hub";
        canvas.SetActive(true);
        EngineHost.Frame();
        // After the first frame only the startup menu is showing.
        Assert.True(hub.activeSelf);
        Assert.False(settlement.activeSelf);

        // A pointer event without an event system is enough here because only the click handler
        // runs.
        questsButton.OnPointerClick(new PointerEventData(null));
        EngineHost.Frame();
        Assert.True(settlement.activeSelf);
        Assert.False(hub.activeSelf);
        Assert.Equal("Settlement", menus.CurrentMenu.Name);
        Assert.Equal(2, tabs.SelectedIndex);
        Assert.True(pages[2].gameObject.activeSelf);
        Assert.False(pages[0].gameObject.activeSelf);

        // Escape closes the settlement, makes the hub current again and resets the tabs to index
        // 0.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.False(settlement.activeSelf);
        Assert.True(hub.activeSelf);
        Assert.Equal("Hub", menus.CurrentMenu.Name);
        // SettlementUI puts the settlement back on its first tab when it closes.
        Assert.Equal(0, tabs.SelectedIndex);

        // Back on the startup menu, Escape leaves it open.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.True(hub.activeSelf);
    }

    [Fact]
    public void J3_1_QuestWindowHeaderSlidesOutAndBackOnEachToggle()
    {
        // The window starts at y 600 and the tween ends at y 100, so each toggle moves it between
        // those two positions.
        GameObject window = Ui("QuestWindow");
        window.transform.localPosition = new Vector3(0, 600, 0);
        DOTweenAnimation slide = window.AddComponent<DOTweenAnimation>();
        slide.animationType = DOTweenAnimationType.LocalMove;
        slide.endValueV3 = new Vector3(0, 100, 0);
        slide.duration = 0.4f;
        // With autoPlay off nothing moves before the first toggle. With autoKill off the same
        // tween survives, so the second toggle can play it back.
        slide.autoPlay = false;
        slide.autoKill = false;
        TweenHeader header = window.AddComponent<TweenHeader>();
        window.SetActive(true);
        EngineHost.Frame();

        // ToggleHeader returns the new open state, true on the first call and false on the second.
        // RunFor 0.5 outlasts the 0.4 s tween, so the position checked is the settled one.
        Assert.True(header.ToggleHeader());
        EngineHost.RunFor(0.5f);
        Assert.Equal(new Vector3(0, 100, 0), window.transform.localPosition);

        Assert.False(header.ToggleHeader());
        EngineHost.RunFor(0.5f);
        Assert.Equal(new Vector3(0, 600, 0), window.transform.localPosition);
    }

    // ---- J3.2 Animate buttons and panels ----------------------------------------------------

    [Fact]
    public void J3_2_PanelHidesTheCameraAndPopsItsChildrenIn()
    {
        // The camera starts enabled. The panel's DisableCameraOnEnable is expected to turn it off
        // when the panel activates and on again when it deactivates.
        Camera camera = MainCamera(Vector3.zero);
        GameObject panel = Ui("RewardPanel");
        Image[] children = { Child<Image>("Reward0", panel), Child<Image>("Reward1", panel) };
        panel.AddComponent<DisableCameraOnEnable>();
        ChildAffector affector = panel.AddComponent<ChildAffector>();
        // The 1.75 s of running below is well past the sum of the configured times, 0.1 + 0.2 +
        // 0.3 + 0.3 + 0.2 = 1.1 s, so OnComplete is expected to have fired exactly once by then.
        affector.PlayOnAwake = true;
        affector.Delay = 0.1f;
        affector.ChildDelay = 0.2f;
        affector.EndDelay = 0.2f;
        affector.ScaleFrom = 0f;
        affector.StartingColor = new Color(1, 1, 1, 0);
        affector.FlashToColor = Color.white;
        affector.FlashToDuration = 0.3f;
        affector.EndColor = Color.yellow;
        affector.ToEndDuration = 0.3f;
        int completed = 0;
        affector.OnComplete = new UnityEvent();
        affector.OnComplete.AddListener(() => completed++);

        // The claim button sits under the panel, so it wakes only when the panel is activated.
        // ButtonAlpha is expected to carry the UIButton's Interactable state onto the image
        // colour.
        GameObject claim = Ui("ClaimButton", panel);
        Image claimImage = claim.AddComponent<Image>();
        UIButton claimButton = claim.AddComponent<UIButton>();
        ButtonAlpha alpha = claim.AddComponent<ButtonAlpha>();
        alpha.Image = claimImage;
        alpha.UIButton = claimButton;
        alpha.InteractableOn = Color.white;
        alpha.InteractableOff = new Color(1, 1, 1, 0.4f);

        panel.SetActive(true);
        // Activation runs OnEnable at once, so the camera is already off without any frame being
        // run.
        Assert.False(camera.enabled);
        Assert.Equal(new Color(1, 1, 1, 0), children[0].color);

        EngineHost.RunFor(0.25f);
        // The first child pops in first; the second waits its ChildDelay.
        Assert.True(children[0].transform.localScale.x > children[1].transform.localScale.x);
        Assert.Equal(0, completed);

        EngineHost.RunFor(1.5f);
        Assert.Equal(1, completed);
        foreach (Image child in children)
        {
            Assert.Equal(Vector3.one, child.transform.localScale);
            // Red is compared with 1, and green and blue with yellow's; alpha is not compared.
            Assert.True(Mathf.Approximately(1f, child.color.r) && Mathf.Approximately(Color.yellow.g, child.color.g) && Mathf.Approximately(Color.yellow.b, child.color.b));
        }

        // The change in Interactable reaches the image colour immediately, with no frame in
        // between.
        claimButton.Interactable = false;
        Assert.Equal(new Color(1, 1, 1, 0.4f), claimImage.color);
        claimButton.Interactable = true;
        Assert.Equal(Color.white, claimImage.color);

        // Deactivating the panel gives the camera back.
        panel.SetActive(false);
        Assert.True(camera.enabled);
    }

    // ---- J3.3 Header --------------------------------------------------------------------------

    HeaderUI BuildHeader(out GameObject content)
    {
        // The header root stays inactive while every text, image and the slide rect are assigned.
        // The slide starts at y 300 and OpenLocation is the origin, so opening moves it 300 units
        // to zero and closing moves it back.
        GameObject root = Ui("Header");
        HeaderUI header = root.AddComponent<HeaderUI>();
        header.TotalLevelText = Child<Text>("Level", root);
        header.TotalLevelImage = Child<Image>("XP", root);
        header.ShipName = Child<Text>("ShipName", root);
        header.StatBonusText = Child<Text>("Bonus", root);
        header.Description = Child<Text>("Description", root);
        header.CommanderName = Child<Text>("CommanderName", root);
        header.CommanderImage = Child<Image>("CommanderImage", root);
        header.HeaderTween = Child<RectTransform>("Slide", root);
        header.HeaderTween.anchoredPosition3D = new Vector3(0, 300, 0);
        // The content is parented under the sliding rect so it moves with the slide. The test
        // expects it hidden whenever the header is closed.
        content = Ui("Content", header.HeaderTween.gameObject);
        header.HeaderContent = content;
        header.ClosePanel = Ui("ClosePanel", root);
        header.Duration = 0.5f;
        header.OpenLocation = new Vector3(0, 0, 0);
        root.SetActive(true);
        return header;
    }

    [Fact]
    public void J3_3_HeaderShowsLevelXpFirstMateAndShipAndSlidesOpen()
    {
        Account account = Account.Instance;
        GameObject content;
        HeaderUI header = BuildHeader(out content);
        GameObject bannerRoot = Ui("FirstMateBanner");
        FirstMateBanner banner = bannerRoot.AddComponent<FirstMateBanner>();
        banner.FirstMate = Child<Image>("Avatar", bannerRoot);
        bannerRoot.SetActive(true);
        // The power-up manager is filled while inactive, so its private powerUpData list is
        // already in place when it wakes.
        GameObject powerUps = new GameObject("PowerUpsManager");
        powerUps.SetActive(false);
        SetField(powerUps.AddComponent<PowerUpsManager>(), "powerUpData", new[] { new PowerUpData { PowerUpType = PowerUpType.DoubleDamage, DurationHours = 1 } });
        powerUps.SetActive(true);
        GameObject badgeRoot = Ui("PowerUpBadge");
        HeaderNotification badge = badgeRoot.AddComponent<HeaderNotification>();
        badge.Notification = Ui("Dot", badgeRoot);
        badge.Text = Child<Text>("Count", badge.Notification);
        badgeRoot.SetActive(true);
        EngineHost.Frame();

        Assert.False(badge.Notification.activeSelf);
        // The badge is hidden at zero power-ups. After two additions of the same type it is
        // expected to show and read 2.
        PowerUpsManager.Instance.AddPowerUp(PowerUpType.DoubleDamage);
        PowerUpsManager.Instance.AddPowerUp(PowerUpType.DoubleDamage);
        Assert.True(badge.Notification.activeSelf);
        Assert.Equal("2", badge.Text.text);

        // Before any experience is gained, the header shows level 1 and the first ship's and first
        // commander's details.
        Assert.Equal("LVL 1", header.TotalLevelText.text);
        Assert.Equal("Erie", header.ShipName.text);
        Assert.Equal("Anne", header.CommanderName.text);
        Assert.Equal("A steady hand", header.Description.text);
        Assert.True(banner.FirstMate.enabled);

        // 120 XP passes level 1's 100: the header shows level 2 and fills 20 of the next 150.
        account.GainExperience(120);
        // 0.7 s of running gives the level text and XP fill time to reach their final values.
        EngineHost.RunFor(0.7f);
        Assert.Equal("LVL 2", header.TotalLevelText.text);
        Assert.Equal(20f / 150f, header.TotalLevelImage.fillAmount, 3);

        // Changing the commander index property is expected to update the name at once, without a
        // frame.
        account.CurrentCommandorIndex.Property = 1;
        Assert.Equal("Morgan", header.CommanderName.text);

        Assert.False(content.activeSelf);
        // Opening shows the content and the close panel as soon as the slide starts, before it has
        // moved.
        header.ToggleHeader();
        Assert.True(content.activeSelf);
        Assert.True(header.ClosePanel.activeSelf);
        EngineHost.RunFor(0.6f);
        Assert.Equal(Vector3.zero, header.HeaderTween.anchoredPosition3D);

        // Escape (priority 6) closes it; the content hides once the slide ends.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.False(header.ClosePanel.activeSelf);
        // On close the order is reversed. The close panel goes at once, while the content waits
        // out the 0.5 s slide, which is why 0.6 s is run before checking it.
        Assert.True(content.activeSelf);
        EngineHost.RunFor(0.6f);
        Assert.False(content.activeSelf);
        Assert.Equal(new Vector3(0, 300, 0), header.HeaderTween.anchoredPosition3D);
    }

    [Fact]
    public void J3_3_FirstHeaderToggleIsLoggedOnce()
    {
        GameObject content;
        HeaderUI header = BuildHeader(out content);
        EngineHost.Frame();

        // Three toggles log one event. The HasLoggedHeaderToggle flag in PlayerPrefs records that
        // the first one was logged. PlayerPrefs live in the per-test data folder that GameTest
        // resets, so the next test starts without the flag.
        header.ToggleHeader();
        header.ToggleHeader();
        header.ToggleHeader();
        Assert.Equal(1, Logged("header"));
        Assert.Equal(1, PlayerPrefs.GetInt("HasLoggedHeaderToggle", 0));
    }

    // ---- J3.4 Currency ----------------------------------------------------------------------

    [Fact]
    public void J3_4_GoldTextPopsAndCoinsFlyIn()
    {
        Account account = Account.Instance;
        // Gold starts at 200 so that the label has a known value when it wakes.
        account.HardCurrencyProperty.Property = 200;

        // The coin prefab is never activated, and CurrencyUI is expected to spawn its copies as
        // flying coins. The empty clip array gives those coins no sounds.
        GameObject coinPrefab = Ui("CoinFx");
        CurrencyAnim coinAnim = coinPrefab.AddComponent<CurrencyAnim>();
        coinAnim.Duration = 0.5f;
        coinAnim.AudioClip = new AudioClip[0];

        GameObject canvas = Ui("Canvas");
        canvas.AddComponent<Canvas>();
        GameObject goldUi = Ui("Gold", canvas);
        // Ui switched the child on because it has a parent. It is switched off again so CurrencyUI
        // stays asleep until its fields are set.
        goldUi.SetActive(false);
        CurrencyUI gold = goldUi.AddComponent<CurrencyUI>();
        gold.Currency = CurrencyType.HardCurrency;
        gold.CurrencyText = Child<Text>("Amount", goldUi);
        gold.CurrencyFXPrefab = coinPrefab;
        gold.CurrencyFXPosition = Child<RectTransform>("CoinTarget", goldUi);
        gold.CurrencyFXPosition.position = new Vector3(100, 1000, 0);
        // MaxSpawn 10 is the pool size. The test expects ten coins created, of which only seven
        // fly for 1000 gold.
        gold.MaxSpawn = 10;
        goldUi.SetActive(true);
        canvas.SetActive(true);
        EngineHost.Frame();
        Assert.Equal("200", gold.CurrencyText.text);
        Assert.Equal(Vector3.one, gold.CurrencyText.transform.localScale);

        // 1000 gold flies in as 7 coins from where it was won.
        account.HardCurrencyProperty.AddCurrency(1000, new Vector3(900, 500, 0));
        Assert.Equal("1200", gold.CurrencyText.text);
        // The amount text pops to scale 1.7 on a change and returns to 1 once the pop is over.
        Assert.Equal(1.7f, gold.CurrencyText.transform.localScale.x, 3);
        EngineHost.RunFor(0.3f);
        CurrencyAnim[] coins = canvas.GetComponentsInChildren<CurrencyAnim>(true);
        Assert.Equal(10, coins.Length);
        // IsPlaying separates the coins in flight from the idle ones in the pool.
        int flying = Array.FindAll(coins, c => c.IsPlaying()).Length;
        Assert.Equal(7, flying);

        EngineHost.RunFor(2.5f);
        Assert.Equal(Vector3.one, gold.CurrencyText.transform.localScale);
        // After 2.5 more seconds the text is back at scale one and every coin has been switched
        // off.
        Assert.Empty(Array.FindAll(coins, c => c.gameObject.activeSelf));
    }

    [Fact]
    public void J3_4_ALabelForACurrencyWithoutAWalletIsLeftAsItIs()
    {
        // Only the hard-currency amount changes, while the label asks for SoftCurrency. The test
        // expects the placeholder text to stay the same through waking, the change and
        // deactivation.
        Account.Instance.HardCurrencyProperty.Property = 50;
        GameObject root = Ui("Doubloons");
        CurrencyUI label = root.AddComponent<CurrencyUI>();
        label.Currency = CurrencyType.SoftCurrency;
        label.CurrencyText = Child<Text>("Amount", root);
        label.CurrencyText.text = "-";
        root.SetActive(true);
        EngineHost.Frame();
        Account.Instance.HardCurrencyProperty.AddCurrency(10);
        root.SetActive(false);
        Assert.Equal("-", label.CurrencyText.text);
    }

    // ---- J3.5 Help and info overlays --------------------------------------------------------

    HelpMenu BuildHelp(out GameObject topics, out GameObject questions)
    {
        // Click passes EventSystem.current into its pointer event, so an EventSystem is created
        // before any button is clicked.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // The templates are created active, without a parent and outside the menu. HelpMenu is
        // expected to clone them into the topic and question panels.
        GameObject topicTemplate = new GameObject("TopicButton", typeof(RectTransform));
        topicTemplate.AddComponent<Button>();
        Child<Text>("Label", topicTemplate);
        GameObject questionTemplate = new GameObject("QuestionButton", typeof(RectTransform));
        questionTemplate.AddComponent<Button>();
        Child<Text>("Label", questionTemplate);

        GameObject root = Ui("HelpMenu");
        HelpMenu help = root.AddComponent<HelpMenu>();
        topics = Ui("Topics", root);
        questions = Ui("Questions", root);
        help.topicPanel = topics;
        help.questionPanel = questions;
        help.awnersPanel = Child<Text>("Answer", root);
        help.topicButton = topicTemplate.GetComponent<Button>();
        help.questionButton = questionTemplate.GetComponent<Button>();
        root.SetActive(true);
        return help;
    }

    static string Label(GameObject panel, int index)
    {
        // Each generated button holds its label as a child Text, which GetComponentInChildren
        // finds below the button at that index.
        return panel.transform.GetChild(index).GetComponentInChildren<Text>().text;
    }

    [Fact]
    public void J3_5_HelpGoesFromTopicToQuestionToAnswer()
    {
        GameObject topics, questions;
        HelpMenu help = BuildHelp(out topics, out questions);
        EngineHost.Frame();
        // Two topics are listed after the first frame, and their labels are numbered from 1.
        Assert.Equal(2, topics.transform.childCount);
        Assert.Equal("2. Trading", Label(topics, 1));

        Click(topics.transform.GetChild(1).GetComponent<Button>());
        EngineHost.Frame();
        Assert.Equal(2, questions.transform.childCount);
        Assert.Equal("2. Why is my hold full?", Label(questions, 1));

        Click(questions.transform.GetChild(1).GetComponent<Button>());
        Assert.StartsWith("Each ship has a limited number of cargo slots.", help.awnersPanel.text);

        // Another topic replaces the questions.
        Click(topics.transform.GetChild(0).GetComponent<Button>());
        // Choosing another topic rebuilds the question panel. The two earlier questions are gone,
        // and only the first topic's single question is left.
        EngineHost.Frame();
        Assert.Equal(1, questions.transform.childCount);
        Assert.Equal("1. How do I steer my ship?", Label(questions, 0));
    }

    [Fact]
    public void J3_5_ReopenedHelpListsEachTopicOnce()
    {
        GameObject topics, questions;
        HelpMenu help = BuildHelp(out topics, out questions);
        EngineHost.Frame();
        // Turning the menu off and on runs its enable logic again, and the topic list must still
        // hold two entries, not four.
        help.gameObject.SetActive(false);
        help.gameObject.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(2, topics.transform.childCount);
        Assert.Equal("1. Sailing", Label(topics, 0));
    }

    [Fact]
    public void J3_5_HelpButtonShowsTheOverlayAndPagesItsScreens()
    {
        InfoScreenManager manager = InfoScreenManager.Instance;
        GameObject root = Ui("ShipyardHelp");
        InfoScreen overlay = Child<InfoScreen>("Overlay", root);
        InfoScreen[] screens = new InfoScreen[3];
        for (int i = 0; i < screens.Length; i++)
        {
            screens[i] = Child<InfoScreen>("Screen" + i, root);
            // Every screen starts hidden, so the overlay component alone decides which one shows.
            screens[i].gameObject.SetActive(false);
        }
        overlay.gameObject.SetActive(false);
        InfoOverlayMultipleScreens help = root.AddComponent<InfoOverlayMultipleScreens>();
        help.OverlayScreen = overlay;
        help.Screens = screens;
        root.SetActive(true);
        // Help is toggled only after 0.6 s of running, so the overlay's start-up has passed by
        // then.
        EngineHost.RunFor(0.6f);

        manager.Toggle();
        Assert.True(help.IsShowing);
        Assert.True(overlay.gameObject.activeSelf);
        Assert.True(screens[0].gameObject.activeSelf);

        // One screen shows at a time, and three screens give indexes 0 to 2. From index 1, two
        // calls to Next end on screen 2, not screen 0. The index therefore stops at the last
        // screen instead of wrapping, and Prev then steps back to 1.
        help.Next();
        Assert.False(screens[0].gameObject.activeSelf);
        Assert.True(screens[1].gameObject.activeSelf);
        help.Next();
        help.Next();
        Assert.True(screens[2].gameObject.activeSelf);
        help.Prev();
        Assert.True(screens[1].gameObject.activeSelf);
        Assert.False(screens[2].gameObject.activeSelf);

        // Toggling help off hides the overlay and whichever screen was showing.
        manager.Toggle();
        Assert.False(help.IsShowing);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.False(screens[1].gameObject.activeSelf);
    }

    static InfoOverlay Overlay(string name, string screenId)
    {
        // Each overlay gets one hidden info screen and an analytics id. Three frames run before
        // returning so that the overlay has woken and settled.
        GameObject root = Ui(name);
        InfoScreen screen = Child<InfoScreen>(name + "Info", root);
        screen.gameObject.SetActive(false);
        InfoOverlay overlay = root.AddComponent<InfoOverlay>();
        overlay.Screen = screen;
        overlay.AnalyticsScreenID = screenId;
        root.SetActive(true);
        EngineHost.Frames(3);
        return overlay;
    }

    [Fact]
    public void J3_5_HelpStaysOnForTheNextMenusInfoScreen()
    {
        InfoScreenManager manager = InfoScreenManager.Instance;
        InfoOverlay market = Overlay("Market", "Help: Market");
        Assert.False(market.Screen.gameObject.activeSelf);

        manager.Toggle();
        Assert.True(market.Screen.gameObject.activeSelf);
        // Showing the market's screen logs one screen_view event.
        Assert.Equal(1, Logged("screen_view"));

        // Another menu opens while help is on: its info shows and the market's goes.
        InfoOverlay shipyard = Overlay("Shipyard", "Help: Shipyard");
        // An overlay that appears while help is on takes over. The market's screen hides, the
        // shipyard's shows, and a second screen_view is logged.
        Assert.False(market.Screen.gameObject.activeSelf);
        Assert.True(shipyard.Screen.gameObject.activeSelf);
        Assert.Equal(2, Logged("screen_view"));

        manager.Toggle();
        Assert.False(shipyard.IsShowing);
        Assert.False(shipyard.Screen.gameObject.activeSelf);
    }

    // ---- J3.6 Rate the app ------------------------------------------------------------------

    RateScreen BuildRateScreen()
    {
        // The house-ads object stays inactive while its private bundleId is written. The store
        // link that Rate opens is expected to carry this id.
        GameObject ads = new GameObject("HouseAds");
        ads.SetActive(false);
        SetField(ads.AddComponent<vg_interstitial>(), "bundleId", "com.example.pirates");
        ads.SetActive(true);

        GameObject root = Ui("MissionFinish");
        RateScreen rate = root.AddComponent<RateScreen>();
        // The prompt starts hidden. On waking, RateScreen decides from the AskToRate count in
        // PlayerPrefs whether to show it.
        rate.Screen = Ui("RatePrompt", root);
        rate.Screen.SetActive(false);
        rate.RateButton = Ui("RateButton", root);
        root.SetActive(true);
        return rate;
    }

    [Fact]
    public void J3_6_ThirdWinAsksToRateAndRateOpensTheStore()
    {
        // A stored count of 3 makes the prompt show on this build. With 2, as the next test
        // checks, it stays hidden.
        PlayerPrefs.SetInt("AskToRate", 3);
        RateScreen rate = BuildRateScreen();
        Assert.True(rate.Screen.activeSelf);
        Assert.False(rate.RateButton.activeSelf);

        // Rate opens the store page for the bundle id and hides the prompt.
        rate.Rate();
        Assert.Equal("market://details?id=com.example.pirates", EngineHost.LastOpenedUrl);
        Assert.False(rate.Screen.activeSelf);

        // The screen rebuilt after Restart reads what Rate stored, so after rating neither the
        // prompt nor the rate button shows.
        EngineHost.Restart();
        rate = BuildRateScreen();
        Assert.False(rate.Screen.activeSelf);
        Assert.False(rate.RateButton.activeSelf);
    }

    [Fact]
    public void J3_6_NotNowStopsThePromptButKeepsTheRateButton()
    {
        PlayerPrefs.SetInt("AskToRate", 2);
        RateScreen rate = BuildRateScreen();
        Assert.False(rate.Screen.activeSelf);

        // The count is raised to 3 before the restart, so the next build shows the prompt.
        PlayerPrefs.SetInt("AskToRate", 3);
        EngineHost.Restart();
        rate = BuildRateScreen();
        Assert.True(rate.Screen.activeSelf);
        // NotNow hides the prompt but shows the rate button. After another restart the prompt
        // stays off and the button stays on.
        rate.NotNow();
        Assert.False(rate.Screen.activeSelf);
        Assert.True(rate.RateButton.activeSelf);

        EngineHost.Restart();
        rate = BuildRateScreen();
        Assert.False(rate.Screen.activeSelf);
        Assert.True(rate.RateButton.activeSelf);
    }

    // ---- J3.7 Language ----------------------------------------------------------------------

    [Fact]
    public void J3_7_PickingALanguageRelocalisesAndPatchesTexts()
    {
        // Both the English and French strings contain {island}. The replace component swaps it for
        // the island name after each localisation.
        LocalizationManager.Terms["Menu/Sail"] = new Dictionary<string, string>
        {
            { "English", "Sail to {island}" },
            { "French", "Naviguer vers {island}" },
        };
        // French is current before anything wakes, so the toggle group is expected to start on the
        // French button, index 1.
        LocalizationManager.CurrentLanguage = "French";
        int changed = 0;
        languageListener = () => changed++;
        EventManager.OnLanguageChanged += languageListener;

        GameObject label = Ui("SailLabel");
        Text text = label.AddComponent<Text>();
        ReplaceTextAfterLocalisation replace = label.AddComponent<ReplaceTextAfterLocalisation>();
        Localize localize = label.AddComponent<Localize>();
        localize.mTerm = "Menu/Sail";
        replace.ReplaceText = "{island}";
        replace.ReplaceWith = "Tortuga";
        // The replacement is hooked into the Localize event, so it runs after every relocalisation
        // and not only the first.
        localize.LocalizeEvent.AddListener(replace.OnTextLocalised);

        GameObject menu = Ui("LanguageMenu");
        string[] languages = { "English", "French" };
        UIButton[] buttons = new UIButton[languages.Length];
        OnLanguageChanged onChanged = null;
        for (int i = 0; i < languages.Length; i++)
        {
            GameObject b = Ui(languages[i], menu);
            buttons[i] = b.AddComponent<UIButton>();
            // Each button carries the language it applies, in the same order as the toggle group's
            // buttons.
            b.AddComponent<SetLanguage>()._Language = languages[i];
        }
        UIToggleGroup group = menu.AddComponent<UIToggleGroup>();
        group.UIButtons = buttons;
        onChanged = menu.AddComponent<OnLanguageChanged>();
        for (int i = 0; i < languages.Length; i++)
        {
            // A click applies the language first and then fires OnLanguageChanged. The changed
            // counter shows one event for the single click.
            buttons[i].onClick.AddListener(buttons[i].GetComponent<SetLanguage>().ApplyLanguage);
            buttons[i].onClick.AddListener(onChanged.LanguageChanged);
        }

        label.SetActive(true);
        menu.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(1, group.SelectedIndex);
        Assert.True(buttons[1].Selected);
        Assert.Equal("Naviguer vers Tortuga", text.text);

        // Clicking English selects its button and deselects French. It also raises the language
        // event once and relocalises the label to the English string with the island filled in.
        buttons[0].OnPointerClick(new PointerEventData(null));
        EngineHost.Frame();
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.True(buttons[0].Selected);
        Assert.False(buttons[1].Selected);
        Assert.Equal(1, changed);
        Assert.Equal("Sail to Tortuga", text.text);
    }

    [Fact]
    public void J3_7_PermissionNoticeFollowsTheDeviceLanguage()
    {
        // The device language is read when the notice wakes, so it is set before each activation.
        EngineHost.SystemLanguage = SystemLanguage.German;
        GameObject notice = Ui("PermissionNotice");
        Text text = notice.AddComponent<Text>();
        text.text = "?";
        CustomLocalisation custom = notice.AddComponent<CustomLocalisation>();
        // English is the first entry and also the fallback, and German resolves to the third
        // entry.
        custom.Text = new[] { "Allow storage", "Autoriser", "Speicher erlauben", "", "", "", "", "", "", "" };
        notice.SetActive(true);
        Assert.Equal("Speicher erlauben", text.text);

        // A language without an entry of its own gets the English one; an empty entry keeps the label.
        notice.SetActive(false);
        // Dutch is expected to fall back to the English entry.
        EngineHost.SystemLanguage = SystemLanguage.Dutch;
        notice.SetActive(true);
        Assert.Equal("Allow storage", text.text);
        notice.SetActive(false);
        // After the Spanish activation the label still reads the English text that the Dutch run
        // left in it.
        EngineHost.SystemLanguage = SystemLanguage.Spanish;
        notice.SetActive(true);
        Assert.Equal("Allow storage", text.text);
    }

    // ---- J3.8 HUD markers -------------------------------------------------------------------

    [Fact]
    public void J3_8_ObjectiveIconsShowDistanceAndStickToTheScreenEdge()
    {
        // The camera sits at the origin looking along +z, so a point straight ahead projects to
        // the middle of the screen.
        MainCamera(Vector3.zero);
        GameObject canvas = Ui("HudCanvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        HudObjective hud = Child<HudObjective>("Objectives", canvas);
        // With an Offset of 20, clamped icons stay 20 units in from the screen edge.
        hud.Offset = new Vector2(20, 20);
        canvas.SetActive(true);

        // The fort is 100 units straight ahead. The wreck at (200, 0, 100) is sqrt(200² + 100²) =
        // sqrt(50000) ≈ 223.6 away, which shows rounded as 224M.
        ObjectiveIcon ahead = BuildObjective("Fort", new Vector3(0, 0, 100));
        ObjectiveIcon aside = BuildObjective("Wreck", new Vector3(200, 0, 100));
        EngineHost.Frame();

        // Each objective's icon is expected to be moved under the HUD container.
        Assert.Same(hud.transform, ahead.UIIcon.transform.parent);
        // 960 by 540 is the centre of the 1920 by 1080 screen these assertions assume.
        Assert.Equal(960f, ahead.UIIcon.transform.position.x, 1);
        Assert.Equal(540f, ahead.UIIcon.transform.position.y, 1);
        Assert.False(ahead.Arrow.gameObject.activeSelf);
        Assert.Equal("100M", ahead.DistanceText.text);

        // Off screen to the right: held at the right edge, arrow pointing out.
        Assert.Equal(1920f - 20f, aside.UIIcon.transform.position.x, 1);
        Assert.True(aside.Arrow.gameObject.activeSelf);
        Assert.Equal("224M", aside.DistanceText.text);
        // For a target off the right edge, the arrow is turned 90 degrees about z.
        Assert.Equal(90f, aside.Arrow.transform.localEulerAngles.z, 1);

        // Disabling the objective hides its icon at once.
        aside.gameObject.SetActive(false);
        Assert.False(aside.UIIcon.gameObject.activeSelf);
    }

    static ObjectiveIcon BuildObjective(string name, Vector3 position)
    {
        // The objective stays inactive until its icon parts are wired. The icon has no parent of
        // its own and is expected to be adopted by the HUD container.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        ObjectiveIcon icon = go.AddComponent<ObjectiveIcon>();
        GameObject ui = Ui(name + "Icon");
        icon.UIIcon = ui.AddComponent<Image>();
        icon.Arrow = Child<Image>("Arrow", ui);
        icon.DistanceText = Child<Text>("Distance", ui);
        go.SetActive(true);
        return icon;
    }

    [Fact]
    public void J3_8_WorldMarkersFollowTheirShipsNearestOnTopAndGoWithThem()
    {
        Camera camera = MainCamera(Vector3.zero);
        GameObject canvas = Ui("WorldCanvas");
        // planeDistance 100 sets how far in front of the camera the canvas sits.
        canvas.AddComponent<Canvas>().planeDistance = 100f;
        WorldItemsUIDrawer drawer = Child<WorldItemsUIDrawer>("Markers", canvas);
        drawer.MainCamera = camera;
        canvas.SetActive(true);

        GameObject marker = Ui("ShipMarker");
        WorldUIObject near = BuildWorldObject("NearShip", new Vector3(10, 0, 50), marker);
        // Both ships share one marker template, and the drawer is expected to make one marker for
        // each ship.
        WorldUIObject far = BuildWorldObject("FarShip", new Vector3(0, 0, 200), marker);
        EngineHost.Frame();

        // Sorted farthest first, so the near ship's marker draws on top.
        Assert.Equal(2, drawer.transform.childCount);
        // Markers are ordered farthest first, so child 0 belongs to the far ship and child 1 to
        // the near one. The later child draws on top.
        Transform farMarker = drawer.transform.GetChild(0);
        Transform nearMarker = drawer.transform.GetChild(1);
        Assert.True(nearMarker.gameObject.activeSelf);
        Assert.True(farMarker.gameObject.activeSelf);
        Assert.Equal(960f, farMarker.position.x, 1);
        Assert.Equal(540f, farMarker.position.y, 1);
        // The near ship is 10 units to the right at depth 50, so it projects to the right of
        // centre.
        Assert.True(nearMarker.position.x > 1000f);

        // Moving the near ship behind the camera hides its marker.
        near.transform.position = new Vector3(0, 0, -50);
        // Once the near ship is behind the camera at z −50, its marker hides while the far one
        // stays.
        EngineHost.Frame();
        Assert.False(nearMarker.gameObject.activeSelf);
        Assert.True(farMarker.gameObject.activeSelf);

        // Destroy takes effect at the end of a frame. The second frame lets the drawer drop the
        // marker, after which Unity's null comparison reports it destroyed and one child is left.
        UnityEngine.Object.Destroy(far.gameObject);
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.True(farMarker == null);
        Assert.Equal(1, drawer.transform.childCount);
    }

    static WorldUIObject BuildWorldObject(string name, Vector3 position, GameObject marker)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        WorldUIObject obj = go.AddComponent<WorldUIObject>();
        // The prefab field is private, so it is written before activation.
        SetField(obj, "_UIPrefab", marker);
        go.SetActive(true);
        return obj;
    }

    // ---- J3.9 Status bars -------------------------------------------------------------------

    [Fact]
    public void J3_9_TargetBarsFollowTheTargetAndPulseRedBelowAQuarter()
    {
        GameObject root = Ui("EnemyStatus");
        EnemyStatus status = root.AddComponent<EnemyStatus>();
        // The container starts out shown and is expected to hide itself while there is no target.
        status.Container = Ui("Container", root);
        status.HealthBar = Child<Image>("Health", status.Container);
        status.HealthBar.color = Color.green;
        status.CrewBar = Child<Image>("Crew", status.Container);
        status.SailsBar = Child<Image>("Sails", status.Container);
        status.CrewText = Child<Text>("CrewText", status.Container);
        status.Level = Child<Text>("Level", status.Container);
        status.TargetName = Child<Text>("Name", status.Container);
        root.SetActive(true);

        GameObject ship = new GameObject("Brig");
        ship.SetActive(false);
        EnemyHealth health = ship.AddComponent<EnemyHealth>();
        health.StartHealth = 400;
        health.StartSailIntegrity = 100;
        health.StartCrew = 50;
        ship.SetActive(true);
        EngineHost.Frame();
        Assert.False(status.Container.activeSelf);

        // Targeting the ship shows its bars. The crew label keeps the term key Header/Crew as its
        // prefix.
        EventManager.TargetChanged(ship.transform);
        Assert.True(status.Container.activeSelf);
        Assert.Equal("Header/Crew: 50/50", status.CrewText.text);

        // With 400 health, 100 sails and 50 crew, the expected fills come out as follows. 320 of
        // cannonball damage leaves 80/400 = 0.2, 50 of chain leaves 50/100 = 0.5 on the sails, and
        // 10 of scatter leaves 40/50 = 0.8 crew.
        health.TakeDamage(320, ProjectileType.Cannonball);
        health.TakeDamage(50, ProjectileType.Chain);
        health.TakeDamage(10, ProjectileType.Scatter);
        EngineHost.RunFor(0.6f);
        Assert.Equal(0.2f, status.HealthBar.fillAmount, 3);
        Assert.Equal(0.5f, status.SailsBar.fillAmount, 3);
        Assert.Equal(0.8f, status.CrewBar.fillAmount, 3);
        Assert.Equal("Header/Crew: 40/50", status.CrewText.text);
        // Below a quarter the bar pulses red.
        Assert.NotEqual(Color.green, status.HealthBar.color);
        Assert.True(status.HealthBar.color.g < 1f);

        // Clearing the target hides the container and puts the health bar back to its original
        // green.
        EventManager.TargetChanged(null);
        Assert.False(status.Container.activeSelf);
        Assert.Equal(Color.green, status.HealthBar.color);
    }

    [Fact]
    public void J3_9_OwnBarsShowHealthCrewSpeedAndLevel()
    {
        Account account = Account.Instance;
        GameObject root = Ui("PlayerStatus");
        PlayerStatus status = root.AddComponent<PlayerStatus>();
        status.HealthBar = Child<Image>("Health", root);
        status.CrewBar = Child<Image>("Crew", root);
        status.CrewText = Child<Text>("CrewText", root);
        status.Level = Child<Text>("Level", root);
        status.SpeedBar = Child<Image>("Speed", root);
        status.SpeedText = Child<Text>("SpeedText", root);
        root.SetActive(true);
        // 0.6 s lets the bars settle on their starting values, full health and zero speed.
        EngineHost.RunFor(0.6f);
        Assert.Equal(1f, status.HealthBar.fillAmount, 3);
        Assert.Equal("0 <size=16>KN</size>", status.SpeedText.text);

        // 100 experience reaches level 2, and the level text is expected to read 2.
        account.GainExperience(100);
        // The player ship is registered by its transform. Ten scatter damage against 20 crew
        // leaves 10/20 = 0.5 on the crew bar.
        PlayerHealth ship = new GameObject("PlayerShip").AddComponent<PlayerHealth>();
        ship.StartCrew = 20;
        EventManager.RegisterPlayer(ship.transform);
        ship.TakeDamage(10, ProjectileType.Scatter);
        // Health and speed arrive as event values. 0.6 fills the health bar to 0.6, and a speed of
        // −0.5 is expected to fill the speed bar to 0.5.
        EventManager.PlayerHealthChanged(0.6f);
        EventManager.PlayerSpeedChanged(-0.5f);
        EngineHost.RunFor(0.6f);
        Assert.Equal("2", status.Level.text);
        Assert.Equal(0.6f, status.HealthBar.fillAmount, 3);
        Assert.Equal(0.5f, status.CrewBar.fillAmount, 3);
        Assert.Equal("Header/Crew: 10/20", status.CrewText.text);
        Assert.Equal(0.5f, status.SpeedBar.fillAmount, 3);
    }

    // ---- J3.10 Keys and slots ---------------------------------------------------------------

    static UISlotAdvanced Slot(string name, GameObject parent, Vector3 position, string allowedKey)
    {
        GameObject go = Ui(name, parent);
        // Ui switched the child on under its parent, so it is turned off again while size, colour
        // and slot fields are set. MaxKeyWeight 1 lets each slot hold a single key.
        go.SetActive(false);
        go.transform.position = position;
        ((RectTransform)go.transform).sizeDelta = new Vector2(80, 80);
        go.AddComponent<Image>().color = Color.white;
        UISlotAdvanced slot = go.AddComponent<UISlotAdvanced>();
        // Slots and keys share the registration id Cannons. AllowedKeys lists the full type names
        // of the keys a slot accepts.
        slot.RegistrationID = "Cannons";
        slot.AllowedKeys = new List<string> { allowedKey };
        slot.MaxKeyWeight = 1;
        go.SetActive(true);
        return slot;
    }

    /// <summary>A key of kind T; an item key shows its own image.</summary>
    static T Key<T>(string name, GameObject parent, Vector3 position) where T : UIKeyAdvanced
    {
        GameObject go = Ui(name, parent);
        go.SetActive(false);
        go.transform.position = position;
        ((RectTransform)go.transform).sizeDelta = new Vector2(60, 60);
        go.AddComponent<Image>().color = Color.white;
        T key = go.AddComponent<T>();
        // Only an item key gets its own object as the sprite source.
        if (key is UIKeyItem item)
            item.spriteSnatcher = go;
        key.RegistrationID = "Cannons";
        key.acceptedSlots = new List<UISlotBasic>();
        key.rejectedSlots = new List<UISlotBasic>();
        key.pooledSlots = new List<UISlotBasic>();
        key.onPlacementRejected = new UnityEvent();
        go.SetActive(true);
        return key;
    }

    /// <summary>A finger goes down on the key, drags it over the slot and lets go.</summary>
    static void Drag(UIKeyBasic key, UISlotBasic slot)
    {
        // One pointer event serves for both down and up. The trigger call stands in for the key's
        // collider touching the slot while the key is held.
        PointerEventData finger = new PointerEventData(null);
        key.OnPointerDown(finger);
        slot.OnTriggerEnter2D(key.GetComponent<BoxCollider2D>());
        key.OnPointerUp(finger);
        // 0.3 s gives the key time to finish moving into its slot.
        EngineHost.RunFor(0.3f);
    }

    static void Tap(UIButton button)
    {
        PointerEventData finger = new PointerEventData(null);
        // Down, up and click come in the same order a real tap produces them.
        button.OnPointerDown(finger);
        button.OnPointerUp(finger);
        button.OnPointerClick(finger);
        EngineHost.RunFor(0.3f);
    }

    [Fact]
    public void J3_10_KeysDragIntoSlotsAndATappedKeySwitchesWithTheSlottedOne()
    {
        GameObject panel = Ui("Armoury");
        UISlotAdvanced bow = Slot("Bow", panel, new Vector3(100, 0, 0), "WelbeVel.UI.UIKeyAdvanced");
        UISlotAdvanced stern = Slot("Stern", panel, new Vector3(300, 0, 0), "WelbeVel.UI.UIKeyAdvanced");
        UIKeyAdvanced cannon = Key<UIKeyAdvanced>("Cannon", panel, new Vector3(0, -200, 0));
        UIKeyAdvanced mortar = Key<UIKeyAdvanced>("Mortar", panel, new Vector3(100, -200, 0));
        panel.SetActive(true);
        EngineHost.Frame();

        Drag(cannon, bow);
        Drag(mortar, stern);
        Assert.Same(bow, cannon.CurSlot);
        Assert.Same(stern, mortar.CurSlot);
        Assert.Equal(bow.transform.position, cannon.transform.position);
        Assert.Equal(stern.transform.position, mortar.transform.position);
        // The bow holds one key of weight one, which fills it.
        Assert.Equal(1f, bow.CurKeyWeight);

        // Tapping a key selects it for its registration id ...
        Tap(mortar);
        Assert.Contains(mortar, UIKeyClick.S_dicCurSelectedKeys["Cannons"]);
        // A selected key is tinted red.
        Assert.Equal(Color.red, mortar.GetComponent<Image>().color);

        // ... and tapping the full bow slot switches the two keys.
        Tap(bow);
        Assert.Same(bow, mortar.CurSlot);
        Assert.Same(stern, cannon.CurSlot);
        // After the switch, each slot's AttachedKeys lists only the key now in it.
        Assert.Equal(new List<UIKeyBasic> { mortar }, bow.AttachedKeys);
        Assert.Equal(new List<UIKeyBasic> { cannon }, stern.AttachedKeys);
        Assert.Equal(bow.transform.position, mortar.transform.position);
        Assert.Equal(stern.transform.position, cannon.transform.position);
        // The switch empties the selection and returns the key's tint to white.
        Assert.Empty(UIKeyClick.S_dicCurSelectedKeys["Cannons"]);
        Assert.Equal(Color.white, mortar.GetComponent<Image>().color);
    }

    [Fact]
    public void J3_10_AKeyDroppedOnASlotOfAnotherKindGoesBack()
    {
        GameObject panel = Ui("Armoury");
        UISlotAdvanced sails = Slot("Sails", panel, new Vector3(100, 0, 0), "WelbeVel.UI.UIKeyItem");
        UIKeyAdvanced cannon = Key<UIKeyAdvanced>("Cannon", panel, new Vector3(0, -200, 0));
        int rejected = 0;
        cannon.onPlacementRejected.AddListener(() => rejected++);
        panel.SetActive(true);
        EngineHost.Frame();

        PointerEventData finger = new PointerEventData(null);
        cannon.OnPointerDown(finger);
        // The key is dragged (100, 200) away before it is dropped. Going back therefore means
        // returning to its start position rather than staying where it was dragged.
        cannon.OnDrag(new PointerEventData(null) { delta = new Vector2(100, 200) });
        // The sails slot accepts only UIKeyItem, so the advanced cannon key is refused and the
        // rejection event fires once.
        sails.OnTriggerEnter2D(cannon.GetComponent<BoxCollider2D>());
        cannon.OnPointerUp(finger);
        EngineHost.RunFor(0.3f);

        Assert.Null(cannon.CurSlot);
        Assert.Empty(sails.AttachedKeys);
        Assert.Equal(1, rejected);
        Assert.Equal(new Vector3(0, -200, 0), cannon.transform.position);

        // A switch may not carry a sail into the cannon-only slot either.
        UISlotAdvanced rigging = Slot("Rigging", panel, new Vector3(300, 0, 0), "WelbeVel.UI.UIKeyItem");
        // The rigging slot takes both kinds and the bow takes only cannons. A switch would put the
        // sail in the bow, so tapping the cannon and then the rigging leaves both keys where they
        // are.
        rigging.AllowedKeys.Add("WelbeVel.UI.UIKeyAdvanced");
        UISlotAdvanced bow = Slot("Bow", panel, new Vector3(500, 0, 0), "WelbeVel.UI.UIKeyAdvanced");
        UIKeyItem sail = Key<UIKeyItem>("Sail", panel, new Vector3(300, -200, 0));
        EngineHost.Frame();
        Drag(sail, rigging);
        Drag(cannon, bow);
        Assert.Same(rigging, sail.CurSlot);
        Assert.Same(bow, cannon.CurSlot);
        Tap(cannon);
        Tap(rigging);
        Assert.Same(rigging, sail.CurSlot);
        Assert.Same(bow, cannon.CurSlot);
    }

    [Fact]
    public void J3_10_ATappedKeyGoesIntoATappedSliderSlot()
    {
        GameObject panel = Ui("Armoury");
        GameObject slotObject = Ui("ListSlot", panel);
        slotObject.SetActive(false);
        slotObject.transform.position = new Vector3(400, 0, 0);
        slotObject.AddComponent<Image>().color = Color.white;
        slotObject.AddComponent<LayoutElement>();
        UISlotSlider listSlot = slotObject.AddComponent<UISlotSlider>();
        listSlot.RegistrationID = "Cannons";
        listSlot.AllowedKeys = new List<string> { "WelbeVel.UI.UIKeyAdvanced" };
        slotObject.SetActive(true);
        UIKeyAdvanced cannon = Key<UIKeyAdvanced>("Cannon", panel, new Vector3(0, -200, 0));
        panel.SetActive(true);
        EngineHost.Frame();

        // A tapped key followed by a tapped slider slot moves the key into that slot, and the
        // slot's tint is expected to be white afterwards.
        Tap(cannon);
        Tap(listSlot);
        Assert.Same(listSlot, cannon.CurSlot);
        Assert.Equal(listSlot.transform.position, cannon.transform.position);
        Assert.Equal(Color.white, listSlot.GetComponent<Image>().color);
    }

    // ---- J3.11 Ship equipment cards ---------------------------------------------------------

    static ShipItemCard Card(string name, GameObject parent)
    {
        GameObject go = Ui(name, parent);
        // Ui switched the card on under its parent. It is turned off again until every stat text,
        // the tier text and the experience image are assigned.
        go.SetActive(false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(300, 400);
        ShipItemCard card = go.AddComponent<ShipItemCard>();
        card.DamageText = Child<Text>("Damage", go);
        card.SpeedText = Child<Text>("Speed", go);
        card.CrewText = Child<Text>("Crew", go);
        card.DefenseText = Child<Text>("Defense", go);
        card.ReloadSpeedText = Child<Text>("Reload", go);
        card.HandlingText = Child<Text>("Handling", go);
        card.TierTXT = Child<Text>("Tier", go);
        card.Experience = Child<Image>("Experience", go);
        go.SetActive(true);
        return card;
    }

    static ShipEquipment Equipment(EquipmentType type, int damage, int speed, int tier)
    {
        ShipEquipment item = ScriptableObject.CreateInstance<ShipEquipment>();
        item.Type = type;
        item.Damage = damage;
        item.Speed = speed;
        // Every item gets 5 crew, so crew never differs between two cards, while damage, speed and
        // tier vary.
        item.Crew = 5;
        item.Tier = tier;
        return item;
    }

    static ShipKey EquipmentKey(string name, GameObject parent, ShipEquipment item)
    {
        GameObject go = Ui(name, parent);
        go.SetActive(false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(60, 60);
        go.AddComponent<Image>();
        ShipKey key = go.AddComponent<ShipKey>();
        // DragMenuID ties these keys and slots into one selection group, and the static KeySelect
        // registry is keyed by it.
        key.DragMenuID = "ShipYardKeys";
        key.item = item;
        go.SetActive(true);
        return key;
    }

    static WelbeVel.UI.SK.ShipEquipmentSlot EquipmentSlot(string name, GameObject parent, Vector3 position)
    {
        GameObject go = Ui(name, parent);
        go.SetActive(false);
        go.transform.position = position;
        ((RectTransform)go.transform).sizeDelta = new Vector2(80, 80);
        go.AddComponent<Image>();
        WelbeVel.UI.SK.ShipEquipmentSlot slot = go.AddComponent<WelbeVel.UI.SK.ShipEquipmentSlot>();
        slot.DragMenuID = "ShipYardKeys";
        slot.maxWeight = 2; // SlotDrag lets a key in (or switch) only with room for one more
        go.SetActive(true);
        return slot;
    }

    static ShipItemCardManager CardManager()
    {
        GameObject cards = Ui("Cards");
        ShipItemCardManager manager = cards.AddComponent<ShipItemCardManager>();
        manager.RightCard = Card("RightCard", cards);
        manager.LeftCard = Card("LeftCard", cards);
        manager.CombineCard = Card("CombineCard", cards);
        manager.MysteryCombineCard = Card("MysteryCard", cards);
        manager.SwitchBTN = Child<UIButton>("Switch", cards);
        manager.CombineBTN = Child<UIButton>("Combine", cards);
        // The combine and switch buttons are wired to the manager's methods here.
        manager.CombineBTN.onClick.AddListener(manager.EnableCombinationMenu);
        manager.SwitchBTN.onClick.AddListener(manager.SwitchKeys);
        cards.SetActive(true);
        return manager;
    }

    [Fact]
    public void J3_11_TwoSelectedEquipmentKeysAreComparedAndCombinedOnCards()
    {
        ShipItemCardManager manager = CardManager();

        GameObject hold = Ui("Equipment");
        WelbeVel.UI.SK.ShipEquipmentSlot bow = EquipmentSlot("Bow", hold, new Vector3(0, 0, 0));
        WelbeVel.UI.SK.ShipEquipmentSlot stern = EquipmentSlot("Stern", hold, new Vector3(200, 0, 0));
        ShipEquipment longGun = Equipment(EquipmentType.Cannon, 40, 10, 2);
        ShipEquipment carronade = Equipment(EquipmentType.Cannon, 25, 15, 1);
        ShipKey longGunKey = EquipmentKey("LongGun", hold, longGun);
        ShipKey carronadeKey = EquipmentKey("Carronade", hold, carronade);
        DeselectScript deselect = hold.AddComponent<DeselectScript>();
        hold.SetActive(true);
        // Keys are placed with AddKey instead of being dragged.
        bow.AddKey(longGunKey);
        stern.AddKey(carronadeKey);
        EngineHost.RunFor(0.3f);
        // No card shows until a key is selected.
        Assert.False(manager.RightCard.gameObject.activeSelf);

        Tap(longGunKey);
        // One selected key fills the right card with its stats, and the tier number is wrapped in
        // a size tag.
        Assert.Equal(CardMenuState.OneCard, manager.MenuState);
        Assert.True(manager.RightCard.gameObject.activeSelf);
        Assert.Equal("40", manager.RightCard.DamageText.text);
        Assert.Equal("Tier <size=45>2</size>", manager.RightCard.TierTXT.text);

        Tap(carronadeKey);
        Assert.Equal(CardMenuState.TwoCards, manager.MenuState);
        Assert.Same(carronade, manager.LeftCard.Item);
        // The long gun wins on damage (40 against 25) and loses on speed (10 against 15). Each
        // card therefore shows its better stat green and its worse one red.
        Assert.Equal(Color.green, manager.RightCard.DamageText.color);
        Assert.Equal(Color.red, manager.RightCard.SpeedText.color);
        Assert.Equal(Color.red, manager.LeftCard.DamageText.color);
        Assert.Equal(Color.green, manager.LeftCard.SpeedText.color);
        Assert.True(manager.SwitchBTN.gameObject.activeSelf);
        Assert.True(manager.CombineBTN.Interactable);

        // Combining shows the card the two would make, from the higher tier one.
        Tap(manager.CombineBTN);
        Assert.Equal(CardMenuState.Combine, manager.MenuState);
        // The combined card sums the two items: damage 40 + 25 = 65 and speed 10 + 15 = 25. The
        // long gun item itself still has 40 damage.
        Assert.Equal("65", manager.CombineCard.DamageText.text);
        Assert.Equal("25", manager.CombineCard.SpeedText.text);
        Assert.Equal(40, longGun.Damage);

        // A mystery combination shows its card instead, at full size.
        manager.DisableCombinationMenu();
        // The combination menu is left before MysteryCombine is set, so the next Combine tap shows
        // the mystery card. The 0.6 s run lets that card reach full scale.
        manager.MysteryCombine = true;
        EngineHost.RunFor(0.3f);
        Tap(manager.CombineBTN);
        EngineHost.RunFor(0.6f);
        Assert.True(manager.MysteryCombineCard.gameObject.activeSelf);
        Assert.Equal(1f, manager.MysteryCombineCard.transform.localScale.x, 3);

        // Tapping a selected key again drops its card and leaves the combination.
        Tap(longGunKey);
        // Deselecting the long gun leaves only the carronade selected. The menu returns to one
        // card, with the left card still showing.
        EngineHost.RunFor(0.6f);
        Assert.Equal(CardMenuState.OneCard, manager.MenuState);
        Assert.False(manager.RightCard.gameObject.activeSelf);
        Assert.False(manager.CombineCard.gameObject.activeSelf);
        Assert.True(manager.LeftCard.gameObject.activeSelf);

        // DeselectAll clears the last selection and hides the remaining card.
        deselect.DeselectAll();
        EngineHost.RunFor(0.6f);
        Assert.False(manager.LeftCard.gameObject.activeSelf);
        Assert.False(carronadeKey.Selected);

        // Picked again, the two keys trade slots on the Switch button.
        Tap(longGunKey);
        Tap(carronadeKey);
        // Selected together again, the two keys swap between bow and stern on Switch.
        Tap(manager.SwitchBTN);
        Assert.Same(stern, longGunKey.CurSlot);
        Assert.Same(bow, carronadeKey.CurSlot);
    }

    [Fact]
    public void J3_11_APartPickedInTheScrollListIsReportedAndStaysMarkedWhileScrolling()
    {
        // The row template carries the components every copied row needs, and PartScroll builds
        // its rows from it.
        GameObject rowPrefab = Ui("PartRow");
        rowPrefab.AddComponent<Image>().color = Color.white;
        rowPrefab.AddComponent<LocalScale>();
        rowPrefab.AddComponent<ColorTint>();
        PartScrollItem row = rowPrefab.AddComponent<PartScrollItem>();
        row.Name = Child<Text>("Name", rowPrefab);

        GameObject list = Ui("Parts");
        ((RectTransform)list.transform).sizeDelta = new Vector2(300, 250);
        ScrollRect scrollRect = list.AddComponent<ScrollRect>();
        scrollRect.content = Child<RectTransform>("Content", list);
        PartScroll scroll = list.AddComponent<PartScroll>();
        scroll.Prefab = row;
        // Elements are 100 high in a list 250 high. The test expects four active rows for six
        // parts, so rows are reused while scrolling instead of one being made per part.
        scroll.ElementSize = 100;
        scroll.OnPartSelected = new PartCallback();
        List<ItemContainer> picked = new List<ItemContainer>();
        // Every pick is recorded, so the list shows how many selections reached the callback.
        scroll.OnPartSelected.AddListener(picked.Add);
        list.SetActive(true);
        EngineHost.Frame();

        List<ItemContainer> parts = new List<ItemContainer>();
        for (int i = 0; i < 6; i++)
        {
            parts.Add(new ItemContainer { Guid = "part" + i, Name = "Cannon Mk" + (i + 1), Set = "Cannon" });
        }
        scroll.UpdateElements(parts);
        Assert.Equal(4, scroll.ActiveElements.Count);
        Assert.Equal("Cannon Mk2", scroll.ActiveElements[1].GetComponent<PartScrollItem>().Name.text);

        // Selecting row 1 reports parts[1] and marks that row.
        scroll.ActiveElements[1].Select();
        Assert.Equal(new List<ItemContainer> { parts[1] }, picked);
        Assert.Same(parts[1], scroll.CurPart);
        Assert.True(scroll.ActiveElements[1].IsSelected);

        // Selecting another row moves the mark, and the earlier row is unmarked and turns white
        // again.
        scroll.ActiveElements[2].Select();
        Assert.Same(parts[2], scroll.CurPart);
        Assert.False(scroll.ActiveElements[1].IsSelected);
        Assert.Equal(Color.white, scroll.ActiveElements[1].GetComponent<Image>().color);

        // Scrolling by one row reuses the rows; the picked part stays marked on its new row.
        scroll.ResetPart();
        // After ResetPart, row 3 picks parts[3]. Moving the content up by 100, one element, shifts
        // the rows so that row 0 shows parts[1] and parts[3] sits on row 2, still marked. The
        // picks so far are parts[1], parts[2] and parts[3], three in all, and scrolling adds none.
        scroll.ActiveElements[3].Select();
        scrollRect.content.localPosition = new Vector3(0, 100, 0);
        EngineHost.Frame();
        Assert.Same(parts[1], scroll.ActiveElements[0].MyPart);
        Assert.Same(parts[3], scroll.ActiveElements[2].MyPart);
        Assert.True(scroll.ActiveElements[2].IsSelected);
        Assert.Equal(3, picked.Count);

        // An empty list leaves no rows of the old parts to show or pick.
        scroll.UpdateElements(new List<ItemContainer>());
        Assert.Empty(scroll.ActiveElements);
    }

    [Fact]
    public void J3_11_AThirdTappedKeyReplacesBothSelectedOnesWhenSetToDeselectAll()
    {
        ShipItemCardManager manager = CardManager();
        GameObject hold = Ui("Equipment");
        ShipKey[] keys = new ShipKey[3];
        for (int i = 0; i < keys.Length; i++)
        {
            WelbeVel.UI.SK.ShipEquipmentSlot slot = EquipmentSlot("Slot" + i, hold, new Vector3(200 * i, 0, 0));
            // Three sail items with damage 10, 20 and 30, one per slot, and each key set to
            // DeselectAll.
            keys[i] = EquipmentKey("Key" + i, hold, Equipment(EquipmentType.Sail, 10 * (i + 1), 5, 1));
            keys[i]._deselectionMethod = WelbeVel.UI.SK.DeselectionMethod.DeselectAll;
        }
        hold.SetActive(true);
        for (int i = 0; i < keys.Length; i++)
        {
            // Slots are found by name because only the keys were kept in the array.
            hold.transform.Find("Slot" + i).GetComponent<WelbeVel.UI.SK.ShipEquipmentSlot>().AddKey(keys[i]);
        }
        EngineHost.RunFor(0.3f);

        Tap(keys[0]);
        Tap(keys[1]);
        Assert.Equal(CardMenuState.TwoCards, manager.MenuState);

        // With DeselectAll, a third tap drops both earlier selections and keeps only the new key.
        // The ShipYardKeys registry then holds just keys[2], and the cards fall back to one.
        Tap(keys[2]);
        EngineHost.RunFor(0.6f);
        Assert.False(keys[0].Selected);
        Assert.False(keys[1].Selected);
        Assert.True(keys[2].Selected);
        Assert.Equal(new List<WelbeVel.UI.SK.KeyDrag<ShipEquipment>> { keys[2] }, WelbeVel.UI.SK.KeySelect<ShipEquipment>.S_dicCurSelectedKeys["ShipYardKeys"]);
        Assert.Equal(CardMenuState.OneCard, manager.MenuState);
        Assert.Same(keys[2].item, manager.RightCard.Item);
        Assert.False(manager.LeftCard.gameObject.activeSelf);
    }
}
