/*
 * Runs the reward, quest and tutorial features end to end inside a hosted engine. Most tests build
 * the scene objects a feature needs in code, then step frames or simulated time through
 * EngineHost, then assert on the shared Account, saved player prefs and static managers. The
 * builders create each GameObject inactive, fill its serialized fields and only then activate it,
 * so the components' startup code sees a complete setup. EngineHost.Restart splits many tests in
 * two, so the second half can check what survives through saved state. Static events and quest
 * state outlive a test, so Dispose and the finally blocks empty them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.Service;
using WelbeVel.GamerServices.DailyReward.View;
using WelbeVel.Serialize;
using WelbeVel.SpinTheWheel;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.Tutorial;
using WelbeVel.UI;
using DG.Tweening;
using UnityEngine.Events;
using WelbeVel.Utility;
using Xunit;
using static Scene;

public class RewardsTests : GameTest
{
    /// <summary>
    /// Static events and the quest manager live longer than this test object. Teardown empties them
    /// so that listeners added by this test's components stay out of the next test.
    /// </summary>
    public override void Dispose()
    {
        DailyRewardModel.OnRewardClaimed = null;
        // Each daily-reward controller listens to the time checks for good.
        typeof(WelbeVel.TimeTools.TimeEvents).GetField("OnCheckResult", System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Static).SetValue(null, null);
        ClearQuests();
        base.Dispose();
        // The claim event is cleared on both sides of base.Dispose, so it ends up empty whatever
        // the base teardown runs.
        DailyRewardModel.OnRewardClaimed = null;
    }

    #region J6.1 daily reward

    // The daily-reward panel as the hub scene holds it: mediator and view on one object, one card
    // (DailyCard + Button) per reward as children.
    private static DailyRewardUI BuildDailyReward(bool resetAfterAbsence, bool resetAfterMaxDays = false)
    {
        var go = new GameObject("DailyReward");
        // The object stays inactive until the rewards and both reset flags are set, so the
        // mediator starts up with its final configuration.
        go.SetActive(false);
        var rewards = new[]
        {
            new RewardModel { Name = "Gold", Amount = 100, RewardType = RewardType.Money },
            new RewardModel { Name = "Gems", Amount = 5, RewardType = RewardType.Gems },
            new RewardModel { Name = "More gold", Amount = 300, RewardType = RewardType.Money },
        };
        var ui = go.AddComponent<DailyRewardUI>();
        // There is one card per reward, in the same order. Card i therefore stands for reward i
        // and for day i+1; for example, day 2 is card 1, worth 5 gems.
        ui.dailyCards = new DailyCard[rewards.Length];
        for (int i = 0; i < rewards.Length; i++)
        {
            var card = new GameObject("Card" + i);
            card.transform.SetParent(go.transform);
            // The cards sit 100 units apart so that each has its own world position. The fx check
            // in the streak test compares against card 1's position.
            card.transform.localPosition = new Vector3(100f * i, 0f, 0f);
            card.AddComponent<Button>();
            ui.dailyCards[i] = card.AddComponent<DailyCard>();
        }
        var mediator = go.AddComponent<DailyRewardMediator>();
        mediator.Rewards = rewards;
        mediator.ResetAfterAbscence = resetAfterAbsence;
        mediator.ResetAfterMaxDays = resetAfterMaxDays;
        go.SetActive(true);
        // One frame lets the components finish their startup before the caller reads ui.Model.
        EngineHost.Frame();
        return ui;
    }

    private static void Tap(DailyCard card)
    {
        // Invokes the Button's onClick directly, which reaches the same listeners a real tap
        // would.
        card.GetComponent<Button>().onClick.Invoke();
    }

    private static void SaveStreak(int day, DateTime lastClaim, params bool[] claimed)
    {
        // Writes the state the mediator reads on startup, through a fresh service on the same
        // prefs store. The claimed flags are stored as one bool per card, serialized to XML under
        // claimedRewards. For example, SaveStreak(2, yesterday, true, true, false) means day 2
        // with cards 0 and 1 claimed.
        var service = new DailyRewardService { LoadSave = new PlayerPrefsLoadSave() };
        service.SaveCurrentDay(day);
        service.SaveLastRewardedDay(lastClaim);
        SecurePlayerPrefs.SetString("claimedRewards", claimed.XmlSerializeToString());
    }

    [Fact]
    public void J6_1_ClaimTheDailyLoginReward()
    {
        // First launch with nothing saved: day 1, where card 0 is the only claimable card and pays
        // 100 gold.
        var ui = BuildDailyReward(true);
        // Gems are read before any tap, so the later same-day check can show that the gem card
        // paid nothing.
        int gems = Account.Instance.IapCurrencyProperty.Property;
        Tap(ui.dailyCards[0]);
        Assert.Equal(100, Account.Instance.HardCurrencyProperty.Property);
        Assert.True(ui.Model.RewardClaimed(0));

        // The restart keeps the saved streak, so the rebuilt panel must still know that card 0 was
        // claimed today.
        EngineHost.Restart();
        ui = BuildDailyReward(true);
        // Same day: the claimed card stays claimed, nothing new is offered, the gold is kept.
        Assert.Equal(1, ui.Model.CurrentDay);
        Assert.True(ui.Model.RewardClaimed(0));
        // Both taps must be refused: card 0 is already claimed, and card 1 belongs to the next
        // day.
        Tap(ui.dailyCards[0]);
        Tap(ui.dailyCards[1]);
        Assert.Equal(100, Account.Instance.HardCurrencyProperty.Property);
        Assert.Equal(gems, Account.Instance.IapCurrencyProperty.Property);
    }

    [Fact]
    public void J6_1_NextDayOffersTheNextCard_AbsenceRestartsTheStreak()
    {
        // Day 1 was claimed yesterday, so the streak moves on and day 2 (card 1, 5 gems) becomes
        // current.
        SaveStreak(1, DateTime.Now.AddDays(-1), true, false, false);
        var ui = BuildDailyReward(true);
        int gems = Account.Instance.IapCurrencyProperty.Property;
        Assert.Equal(2, ui.Model.CurrentDay);
        Vector3 fxFrom = Vector3.zero;
        // The currency's fx event reports where the gain flies from. Its third argument is kept so
        // it can be compared with card 1's position.
        Account.Instance.IapCurrencyProperty.OnAddCurrencyFx += (amount, spawn, at) => fxFrom = at;
        Tap(ui.dailyCards[2]); // not its day yet
        Tap(ui.dailyCards[1]);
        Assert.Equal(gems + 5, Account.Instance.IapCurrencyProperty.Property);
        Assert.Equal(ui.dailyCards[1].transform.position, fxFrom); // the gems fly from the card
        // Gold is still 0, which shows that the refused tap on card 2, worth 300 gold, paid
        // nothing.
        Assert.Equal(0, Account.Instance.HardCurrencyProperty.Property);
        // A later time check the same day grants nothing more.
        var controller = (WelbeVel.GamerServices.DailyReward.Controller.IDailyRewardController)typeof(DailyRewardMediator)
            .GetField("controller", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ui.GetComponent<DailyRewardMediator>());
        // rewarded starts as null, and xUnit's Assert.False fails on null. A missing callback
        // therefore fails the check instead of passing it.
        bool? rewarded = null;
        controller.OnRewardedResult += result => rewarded = result;
        // Forces a time check now, on the same day as the claim; the controller is expected to
        // answer false.
        WelbeVel.TimeTools.ProtectedTime.ForceTimeUpdate();
        Assert.False(rewarded);

        EngineHost.Restart();
        // The last claim was three days ago and ResetAfterAbscence is on. The streak falls back to
        // day 1 and the old claims are dropped, so card 1 reads as unclaimed even though it was
        // saved as claimed.
        SaveStreak(2, DateTime.Now.AddDays(-3), true, true, false);
        ui = BuildDailyReward(true);
        Assert.Equal(1, ui.Model.CurrentDay);
        Assert.False(ui.Model.RewardClaimed(1));
        Tap(ui.dailyCards[0]);
        Assert.Equal(100, Account.Instance.HardCurrencyProperty.Property);
        Assert.True(ui.Model.RewardClaimed(0));
    }

    [Fact]
    public void J6_1_LastCardOfTheCycleIsClaimable_ThenTheCycleStartsAgain()
    {
        // Cards 0 and 1 were claimed, the last claim was yesterday, and ResetAfterMaxDays is on.
        // That makes card 2, the last card of the three-card cycle, the current one.
        SaveStreak(2, DateTime.Now.AddDays(-1), true, true, false);
        var ui = BuildDailyReward(true, true);
        Tap(ui.dailyCards[2]);
        Assert.Equal(300, Account.Instance.HardCurrencyProperty.Property);
        Assert.True(ui.Model.RewardClaimed(2));

        EngineHost.Restart();
        // After the last card is claimed, the saved day is 3, one past the last card's index. The
        // next load has to wrap it.
        var service = new DailyRewardService { LoadSave = new PlayerPrefsLoadSave() };
        Assert.Equal(3, service.LoadCurrentDay());
        // Moving the claim back one day makes the next build see a new day, so the wrap to day 1
        // can show.
        service.SaveLastRewardedDay(DateTime.Now.AddDays(-1));
        ui = BuildDailyReward(true, true);
        Assert.Equal(1, ui.Model.CurrentDay);
        // Starting a new cycle also clears card 2's claim.
        Assert.False(ui.Model.RewardClaimed(2));
        Tap(ui.dailyCards[0]);
        // 400 is the 300 from the last card plus the 100 from card 0 of the new cycle.
        Assert.Equal(400, Account.Instance.HardCurrencyProperty.Property);
    }

    // The hub's reminder: its own mediator with the message view, and the menus it opens.
    private static MenuManager BuildDailyRewardReminder()
    {
        // The menu list is set while Menus is inactive. The DailyRewards entry is a RectTransform
        // child that the reminder opens by its name.
        var menusGo = new GameObject("Menus");
        menusGo.SetActive(false);
        var menus = menusGo.AddComponent<MenuManager>();
        menus.Menus = new[] { new MenuInfo { Name = "DailyRewards", MenuRect = Panel("DailyRewards", menusGo.transform) } };
        menusGo.SetActive(true);
        var go = new GameObject("DailyRewardMessage");
        go.SetActive(false);
        // The message view names the menu it opens. The mediator next to it carries one unclaimed
        // reward, so there is something to remind the player about.
        go.AddComponent<DailyRewardMessage>().RewardMenu = "DailyRewards";
        go.AddComponent<DailyRewardMediator>().Rewards = new[] { new RewardModel { Name = "Gold", Amount = 100, RewardType = RewardType.Money } };
        go.SetActive(true);
        return menus;
    }

    [Fact]
    public void J6_1_UnclaimedRewardPopsUpAfterTwoSeconds_NotInTheTutorial()
    {
        var panel = BuildDailyRewardReminder().Menus[0].MenuRect.gameObject;
        // 1.5 s is still inside the two-second delay; the next second takes it to 2.5 s, past the
        // delay.
        EngineHost.RunFor(1.5f);
        Assert.False(panel.activeSelf);
        EngineHost.RunFor(1f);
        Assert.True(panel.activeSelf);

        EngineHost.Restart();
        // The static claim event is emptied before the second build, as Dispose does between
        // tests.
        DailyRewardModel.OnRewardClaimed = null;
        // With the tutorial flag set, the reminder must stay closed even after 3 s. The finally
        // block resets the static flag so later tests start outside the tutorial.
        WelbeVel.Analytics.AnalyticsManager.IsTutorial = true;
        try
        {
            panel = BuildDailyRewardReminder().Menus[0].MenuRect.gameObject;
            EngineHost.RunFor(3f);
            Assert.False(panel.activeSelf);
        }
        finally
        {
            WelbeVel.Analytics.AnalyticsManager.IsTutorial = false;
        }
    }

    #endregion

    #region J6.2 daily wheel

    // The wheel popup as its prefab holds it: DailySpin with an AudioSource, the wheel with its
    // image and four slices, and the spin button. Only slice 2 has a chance, so the roll is known.
    private static DailySpin BuildWheel()
    {
        var go = new GameObject("DailySpin");
        go.SetActive(false);
        // The AudioSource sits on the same object as DailySpin, as in the prefab.
        go.AddComponent<AudioSource>();
        var wheel = new GameObject("Wheel");
        wheel.transform.SetParent(go.transform);
        var image = wheel.AddComponent<Image>();
        var items = new SpinTheWheelItem[4];
        for (int i = 0; i < items.Length; i++)
        {
            var slice = new GameObject("Slice" + i);
            slice.transform.SetParent(wheel.transform);
            items[i] = slice.AddComponent<SpinTheWheelItem>();
            // Slice i pays 10 × (i + 1) gems, so slice 2 pays 30.
            items[i].Reward = SpinTheWheelItem.RewardType.Gems;
            items[i].Amount = 10 * (i + 1);
            // Only slice 2 has a nonzero weight, so every roll lands on it. That fixes both the
            // payout and the stop angle checked below.
            items[i].Weight = i == 2 ? 1f : 0f;
        }
        var button = new GameObject("SpinButton");
        button.transform.SetParent(go.transform);
        var spin = go.AddComponent<DailySpin>();
        spin.WheelItems = items;
        spin.Wheel = wheel;
        spin.WheelImage = image;
        spin.Button = button.AddComponent<UIButton>();
        // The spin takes 3 s; the test runs 3.5 s so that the tween and its completion event have
        // finished.
        spin.duration = 3f;
        spin.EaseType = Ease.OutQuad;
        // A fresh UnityEvent, so the test can attach the stop-angle listener.
        spin.SpinWheelComplete = new UnityEvent();
        go.SetActive(true);
        // One frame lets the wheel finish startup and load its saved spin count.
        EngineHost.Frame();
        return spin;
    }

    [Fact]
    public void J6_2_SpinTheDailyWheel()
    {
        var spin = BuildWheel();
        // A new day grants exactly one spin.
        Assert.Equal(1, spin.SpinCount);
        int gems = Account.Instance.IapCurrencyProperty.Property;
        float stopAngle = -1f;
        // Records the wheel's z rotation at the moment the spin completes.
        spin.SpinWheelComplete.AddListener(() => stopAngle = spin.Wheel.transform.localEulerAngles.z);

        // The button is driven with no pointer data, the same way for every UIButton in these
        // tests.
        spin.Button.OnPointerClick(null);
        EngineHost.RunFor(3.5f);

        Assert.Equal(gems + 30, Account.Instance.IapCurrencyProperty.Property);
        // Slice 2 covers the band from 2 to 3 slice widths of rotation, so the wheel must stop
        // inside that band.
        Assert.InRange(stopAngle, 2 * spin.ItemAngle, 3 * spin.ItemAngle);
        Assert.Equal(0, spin.SpinCount);
        // With no spins left, the button turns itself off.
        Assert.False(spin.Button.Interactable);

        // Spins are saved: the same day grants none, so the button stays off and a tap pays nothing.
        EngineHost.Restart();
        // The spent spin was saved, so a rebuild on the same day starts with 0 spins.
        spin = BuildWheel();
        gems = Account.Instance.IapCurrencyProperty.Property;
        Assert.Equal(0, spin.SpinCount);
        spin.Button.OnPointerClick(null);
        EngineHost.RunFor(3.5f);
        Assert.Equal(gems, Account.Instance.IapCurrencyProperty.Property);
    }

    #endregion

    #region J6.3/J6.4 treasure chests

    // The chest asset as the project holds it: one chest kind whose rolls can hold only gold.
    private static TreasuryItemsData BuildTreasury()
    {
        // JsonUtility.FromJsonOverwrite fills an object's serialized fields by name, here the
        // underscore-prefixed ones, without a setter for each.
        var gold = ScriptableObject.CreateInstance<GoldTreasure>();
        JsonUtility.FromJsonOverwrite("{\"_rarity\":100,\"_weight\":25,\"_cap\":1}", gold);
        var chest = new TreasureChest();
        // One chest kind whose only supported treasure type is GoldTreasure. WaitTime 3600 is the
        // hour the slot tests count down from.
        JsonUtility.FromJsonOverwrite("{\"_rarity\":100,\"SupportedTypes\":[\"WelbeVel.MiniGames.Treasury.GoldTreasure\"],"
            + "\"TotalTreasureItems\":4,\"RarityMinItems\":0,\"RarityMaxItems\":100,\"WaitTime\":3600,\"UnlockType\":0}", chest);
        var data = ScriptableObject.CreateInstance<TreasuryItemsData>();
        data.TreasureChest.Add(chest);
        data.TreasuryItems.Add(gold);
        // Load is called once both lists are set. After a restart, the chests saved before it show
        // up again in the rebuilt data's TreasureSaveData.
        data.Load();
        return data;
    }

    [Fact]
    public void J6_4_RollAndReceiveChestContents()
    {
        var data = BuildTreasury();
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10); // the ship just beaten
        // Rolls a chest for the beaten ship and stores it in slot 0; info.Value is the gold it
        // holds.
        var info = data.GetNewRandom(true, true);
        Assert.True(info.Value > 0);
        int gold = Account.Instance.HardCurrencyProperty.Property;

        // Opening slot 0 pays the roll, removes the chest from the saved list and returns the
        // single gold reward.
        var rewards = data.OpenTreasure(0);

        // The chest kind supports only gold, so exactly one reward comes back, and its amount
        // equals the rolled value.
        Assert.Single(rewards);
        Assert.Equal(info.Value, rewards[0].Amount);
        Assert.Equal(gold + info.Value, Account.Instance.HardCurrencyProperty.Property);
        Assert.Empty(data.TreasureSaveData);
        // A slot with no chest opens nothing.
        Assert.Null(data.OpenTreasure(0));

        // The emptied slot list and the paid gold both survive a restart.
        EngineHost.Restart();
        Assert.Empty(BuildTreasury().TreasureSaveData);
        Assert.Equal(gold + info.Value, Account.Instance.HardCurrencyProperty.Property);
    }

    #endregion

    #region J6.7 reward figures

    [Fact]
    public void J6_7_ComputeRewardsAndRequirements()
    {
        // The figures below assume the fresh account's stored level 0.
        Assert.Equal(0, Account.Instance.Level);
        // Three rewards for a 300 XP fight at level 0: 10-30 % of about 150 gold, then two
        // different produce of tier 2 or lower (Lumber, Stone, Cloth, Rope; Iron is tier 4).
        var reward = RewardManager.GetReward(300, 3);
        Assert.Equal(3, reward.Length);
        // The first reward is gold, with ItemType.None; the other two are produce.
        Assert.Equal(ItemType.None, reward[0].Type);
        Assert.InRange(reward[0].Amount, 13f, 50f);
        Assert.NotEqual(reward[1].Type, reward[2].Type);
        foreach (var item in new[] { reward[1], reward[2] })
        {
            Assert.Contains(item.Type, new[] { ItemType.Lumber, ItemType.Stone, ItemType.Cloth, ItemType.Rope });
        }
        // Zero XP yields no reward array at all, rather than an empty one.
        Assert.Null(RewardManager.GetReward(0, 3));

        // A building's first level asks 5 % of what its fifth asks.
        var preset = new[] { new InventoryItem(ItemType.Lumber, 2) };
        float first = RewardManager.GetStructureRequirement(0, 800, preset)[0].Amount;
        float fifth = RewardManager.GetStructureRequirement(4, 800, preset)[0].Amount;
        Assert.Equal(200f, fifth);
        Assert.Equal(10f, first);

        // XP: the XP a level needs fills its bar exactly.
        Assert.Equal(1f, RewardManager.GetExperienceFillAmount(4, RewardManager.GetExperienceForLevelUp(4)));
    }

    #endregion

    /// <summary>
    /// Creates a named child under parent and returns the component added to it. The builders use
    /// it for every UI part they need.
    /// </summary>
    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    #region J6.8 level up

    // The level-up popup of the HUD: frame, XP bar, level text, glow, effect and the gem reward.
    private static LevelUpHandler BuildLevelUp()
    {
        var go = new GameObject("LevelUp");
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        var handler = go.AddComponent<LevelUpHandler>();
        var frame = new GameObject("Frame");
        frame.transform.SetParent(go.transform);
        // SetField writes the handler's private serialized fields by name, the way the prefab
        // would have set them.
        SetField(handler, "frame", frame);
        SetField(handler, "currentExp", Child<Image>(frame, "Exp"));
        SetField(handler, "currentLevel", Child<Text>(frame, "Level"));
        SetField(handler, "levelImage", Child<CanvasGroup>(frame, "LevelImage"));
        SetField(handler, "Glow", Child<Image>(frame, "Glow"));
        SetField(handler, "UpgradeFX", Child<ParticleSystem>(frame, "FX"));
        handler.Container = Child<CanvasGroup>(frame, "Container");
        handler.GemReward = Child<Transform>(frame, "GemReward");
        // The gem reward starts hidden, so the test can see the handler turn it on.
        handler.GemReward.gameObject.SetActive(false);
        go.SetActive(true);
        return handler;
    }

    [Fact]
    public void J6_8_LevelUpWithPopupAndLevelRewards()
    {
        var handler = BuildLevelUp();
        // One frame for startup, after which the level text shows stored level 0 as "1".
        EngineHost.Frame();
        var account = Account.Instance;
        var frame = (GameObject)typeof(LevelUpHandler).GetField("frame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(handler);
        var level = (Text)typeof(LevelUpHandler).GetField("currentLevel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(handler);
        Assert.Equal("1", level.text);

        // Level 1 to 2 (stored 0 to 1): the popup shows the new level, Close closes it, no gem.
        account.GainExperience(120);
        // 120 XP from stored level 0: 100 goes into the level-up and 20 remain as Experience.
        Assert.Equal(1, account.Level);
        Assert.Equal(20, account.Experience);
        Assert.True(frame.activeSelf);
        // The new level text appears only after the popup's 3 s animation.
        EngineHost.RunFor(3f);
        Assert.Equal("2", level.text);
        int gems = account.IapCurrencyProperty.Property;
        handler.Close();
        Assert.False(frame.activeSelf);
        Assert.Equal(gems, account.IapCurrencyProperty.Property);

        // Up to level 5: the first Close shows the gem and pays it, the second closes.
        account.GainExperience(130);
        account.GainExperience(200);
        account.GainExperience(250);
        Assert.Equal(4, account.Level);
        EngineHost.RunFor(3f);
        Assert.Equal("5", level.text);
        handler.Close();
        Assert.Equal(gems + 1, account.IapCurrencyProperty.Property);
        Assert.True(handler.GemReward.gameObject.activeSelf);
        Assert.True(frame.activeSelf);
        handler.Close();
        Assert.False(frame.activeSelf);
        // The second Close must not pay the gem again.
        Assert.Equal(gems + 1, account.IapCurrencyProperty.Property);
    }

    [Fact]
    public void J6_8_SpecialLevelRewardPaysGoldAndGems()
    {
        var account = Account.Instance;
        // Gains 100, 150, 200, … XP until stored level 4 is reached. The condition is checked
        // before each gain, so the loop stops as soon as that level is reached.
        for (int xp = 100; account.Level < 4; xp += 50)
        {
            account.GainExperience(xp);
        }
        var data = BuildTreasury();
        // A gem item is added next to the gold one, so the room has both kinds to show as cards.
        var gem = ScriptableObject.CreateInstance<GemTreasure>();
        data.TreasuryItems.Add(gem);
        // An empty MenuManager, present as in the hub scene.
        new GameObject("Menus").AddComponent<MenuManager>();
        // OpenCardsDirect is off, so the room gets an open-all button and the cards wait for it.
        var room = BuildTreasureRoom(false);
        var loaderGo = new GameObject("TreasureSceneLoader");
        loaderGo.SetActive(false);
        var loader = loaderGo.AddComponent<TreasureSceneLoaderUI>();
        loader.Window = new GameObject("Window");
        loader.LoadingFinish = new UnityEvent();
        // The loader is the object whose loading the claim starts, here the TreasureRoom scene.
        loaderGo.SetActive(true);

        var go = new GameObject("SpecialRewards");
        go.SetActive(false);
        var special = go.AddComponent<SpecialRewards>();
        special.Type = SpecialRewards.SpecialRewardType.LevelUpAndDailyRewards;
        special.Data = data;
        special.ClaimButton = Child<UIButton>(go, "Claim");
        go.SetActive(true);
        int gold = account.HardCurrencyProperty.Property;
        int gems = account.IapCurrencyProperty.Property;

        // Claiming pays the level's gold and one gem, hides the rewards object and starts loading
        // the treasure room.
        special.ClaimButton.OnPointerClick(null);

        Assert.Equal(gold + RewardManager.GetGoldForLevel(4), account.HardCurrencyProperty.Property);
        Assert.Equal(gems + 1, account.IapCurrencyProperty.Property);
        Assert.False(go.activeSelf);
        // Loading the scene takes a few frames.
        EngineHost.Frames(5);
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("TreasureRoom").isLoaded);

        // The treasure room shows a gold and a gem card; "open all" opens each of them once.
        var cards = room.CardSpawnParent.GetComponentsInChildren<Cardfx>(true);
        Assert.Equal(2, cards.Length);
        int opened = 0;
        foreach (var card in cards)
        {
            card.OnCardOpen += () => opened++;
        }
        // 8 s lets the chest animation finish so the open-all button appears.
        EngineHost.RunFor(8f);
        Assert.True(room.OpenAllCardsButton.gameObject.activeSelf);
        room.OpenAllCardsButton.OnPointerClick(null);
        EngineHost.RunFor(3f);
        Assert.Equal(2, opened);
        Assert.True(room.CloseButton.gameObject.activeSelf);
    }

    #endregion

    #region J6.9 push-notification gift

    [Fact]
    public void J6_9_ReceiveAPushNotificationGift()
    {
        var go = new GameObject("PushNotificationReward");
        go.SetActive(false);
        // The component is added while its object is inactive, so its startup runs once activation
        // comes.
        go.AddComponent<PushNotificationReward>();
        go.SetActive(true);
        // The logged-event list is emptied, so the lookup below can only find this test's event.
        Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Clear();

        // Sends a message whose data carries a gift of 25 gems.
        Firebase.Messaging.FirebaseMessaging.SendForTest(new Dictionary<string, string> { { "gems", "25" } });

        // The checks run after a restart: the gift's type and amount are kept in secure prefs
        // under their own keys.
        EngineHost.Restart();
        Assert.Equal("gems", SecurePlayerPrefs.GetString("PushNotificationRewardKey", ""));
        Assert.Equal(25, SecurePlayerPrefs.GetInt("PushNotificationRewardValue", 0));
        var logged = Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Find(e => e.Name == "notification_gifts");
        // The analytics event carries the gift as "type amount" in its first parameter.
        Assert.Equal("gems 25", logged.Parameters[0].Value);
    }

    #endregion

    #region J6.5 quests

    // One quest row of the hub's quest page with its take, claim, abandon and confirm buttons.
    private static QuestObjectiveUI BuildQuestRow(Quest offer)
    {
        var go = new GameObject("QuestRow");
        go.SetActive(false);
        var row = go.AddComponent<QuestObjectiveUI>();
        foreach (var name in new[] { "acceptQuestButton", "claimQuestButton", "abandonQuestButton", "confirmAbandonButton" })
        {
            // The four buttons are private fields, assigned by name through SetField.
            SetField(row, name, Child<Button>(go, name));
        }
        go.SetActive(true);
        // SetQuest fills the row with the offer, with both flags true.
        row.SetQuest(offer, true, true);
        return row;
    }

    private static void Tap(QuestObjectiveUI row, string button)
    {
        // Looks up the private Button field with the given name and invokes its onClick.
        var field = typeof(QuestObjectiveUI).GetField(button, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        ((Button)field.GetValue(row)).onClick.Invoke();
    }

    private static Quest KillQuest(FactionType faction, uint ships, uint gold, uint xp)
    {
        // A Kill quest for the faction, with ships, gold and xp in the constructor's slots. Every
        // item, location and questline argument is None or 0.
        return new Quest(QuestType.Kill, ships, faction, ItemType.None, LocationID.None, gold, ItemType.None, xp,
            InventoryType.HubInventory, 0, MainQuestID.None, StoryQuestID.None);
    }

    private static void ClearQuests()
    {
        ((System.Collections.IList)QuestManager.Quests).Clear();
        // TotalQuestsCount is written through reflection on its property and reset to 0.
        typeof(QuestManager).GetProperty("TotalQuestsCount").SetValue(null, 0);
        QuestManager.ClearMainQuest();
        QuestManager.ClearStoryQuest();
        // Initialise subscribed the manager to the hub's inventory changes: undo that too.
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        // A delegate created for the same static method compares equal to the one Initialise
        // added, so -= removes that subscription.
        HubEvents.OnItemAmountChanged -= (EventManager.GenericDoubleDelegate<InventoryType, ItemType>)Delegate.CreateDelegate(
            typeof(EventManager.GenericDoubleDelegate<InventoryType, ItemType>), typeof(QuestManager).GetMethod("HubEvents_OnItemAmountChanged", flags));
        // Clearing init lets the next Initialise run as on first use.
        typeof(QuestManager).GetField("init", flags).SetValue(null, false);
    }

    [Fact]
    public void J6_5_AcceptProgressAndClaimAQuest()
    {
        // Initialise loads the saved quests and subscribes to hub inventory changes. ClearQuests
        // in the finally block undoes both.
        QuestManager.Initialise();
        int listUpdates = 0;
        EventManager.Event counter = () => listUpdates++;
        HubEvents.OnQuestListUpdated += counter;
        try
        {
            var offer = KillQuest(FactionType.Spanish, 2, 120, 60);
            var row = BuildQuestRow(offer);
            // Accepting stores the quest, raises the list update once and marks Spanish ships as
            // needed by a quest.
            Tap(row, "acceptQuestButton");
            var quest = QuestManager.GetQuestByID(offer.QuestID);
            Assert.NotNull(quest);
            Assert.Equal(1, listUpdates);
            Assert.True(QuestManager.IsFactionRequiredByQuest(FactionType.Spanish));

            // Claiming before the kills are done does nothing.
            Tap(row, "claimQuestButton");
            Assert.NotNull(QuestManager.GetQuestByID(quest.QuestID));

            // Two Spanish ships sunk on the sea map.
            QuestManager.HandleProgression(FactionType.Spanish, 1u);
            // The British kill must not count: after the two Spanish kills the count is 2 of 2.
            QuestManager.HandleProgression(FactionType.British, 1u);
            QuestManager.HandleProgression(FactionType.Spanish, 1u);
            Assert.True(quest.IsComplete);

            int gold = Account.Instance.HardCurrencyProperty.Property;
            int xp = Account.Instance.Experience;
            // Claiming pays 120 gold and 60 XP, removes the quest and raises the second list
            // update.
            Tap(row, "claimQuestButton");
            Assert.Equal(gold + 120, Account.Instance.HardCurrencyProperty.Property);
            Assert.Equal(xp + 60, Account.Instance.Experience);
            Assert.Null(QuestManager.GetQuestByID(quest.QuestID));
            Assert.Equal(0, QuestManager.TotalQuestsCount);
            Assert.Equal(2, listUpdates);
        }
        finally
        {
            HubEvents.OnQuestListUpdated -= counter;
            ClearQuests();
        }
    }

    [Fact]
    public void J6_5_QuestsAreKeptAtMostFourAndCanBeAbandoned()
    {
        QuestManager.Initialise();
        try
        {
            var offers = new List<Quest>();
            // Five offers for QUESTS_MAX places, which the test asserts to be four: the fifth
            // accept is refused and that quest is never stored.
            for (int i = 0; i < 5; i++)
            {
                offers.Add(KillQuest(FactionType.Dutch, 3, 50, 10));
                Tap(BuildQuestRow(offers[i]), "acceptQuestButton");
            }
            Assert.Equal(QuestManager.QUESTS_MAX, QuestManager.TotalQuestsCount);
            Assert.Null(QuestManager.GetQuestByID(offers[4].QuestID));
            // The Dutch kill is saved with the list and read back after the restart.
            QuestManager.HandleProgression(FactionType.Dutch, 1u);

            // The list outlives a restart, progress included.
            EngineHost.Restart();
            QuestManager.Initialise();
            Assert.Equal(4, QuestManager.TotalQuestsCount);
            Assert.Equal(1u, QuestManager.GetQuestByID(offers[0].QuestID).CurrentAmount);

            // A collect quest starts from what the player already holds.
            QuestManager.AbandonQuest(offers[3].QuestID);
            Account.Instance.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Lumber, 3));
            // A quest to collect 5 Lumber; its CurrentAmount starts at the 3 just added to the hub
            // inventory.
            var collect = QuestManager.CreateQuest(QuestType.Collect, ItemType.Lumber, 5, 40, ItemType.None, 10, InventoryType.HubInventory);
            Assert.Equal(3u, collect.CurrentAmount);

            // Abandoning the rest drops them and their "required by quest" marks.
            for (int i = 0; i < 3; i++)
            {
                QuestManager.AbandonQuest(offers[i].QuestID);
            }
            QuestManager.AbandonQuest(collect.QuestID);
            // The four kill quests and the collect quest are all gone, and so are the Dutch and
            // Lumber marks.
            Assert.Equal(0, QuestManager.TotalQuestsCount);
            Assert.False(QuestManager.IsFactionRequiredByQuest(FactionType.Dutch));
            Assert.False(QuestManager.IsItemRequiredByQuest(ItemType.Lumber));
        }
        finally
        {
            ClearQuests();
        }
    }

    #endregion

    #region J6.6 main and story questlines

    private static MainQuestAcceptUI BuildMainQuestPopup()
    {
        var go = new GameObject("MainQuestAccept");
        go.SetActive(false);
        var window = new GameObject("Window");
        window.transform.SetParent(go.transform);
        // The window holds the DOTweenAnimation and the TweenHeader that the popup uses for its
        // window tween.
        window.AddComponent<DOTweenAnimation>();
        var popup = go.AddComponent<MainQuestAcceptUI>();
        popup.windowTween = window.AddComponent<TweenHeader>();
        popup.Title = Child<Text>(window, "Title");
        popup.DescriptionText = Child<Text>(window, "Description");
        popup.Reward = Child<Text>(window, "Reward");
        // ClosePanel is a bare object that the popup turns on while it is open.
        popup.ClosePanel = new GameObject("ClosePanel");
        go.SetActive(true);
        return popup;
    }

    private static ShowMainQuestButton BuildMainQuestButton(MainQuestAcceptUI popup)
    {
        var go = new GameObject("MainQuestButton");
        go.SetActive(false);
        var show = go.AddComponent<ShowMainQuestButton>();
        show.ButtonObj = new GameObject("ButtonObj");
        show.ButtonObj.transform.SetParent(go.transform);
        show.Button = show.ButtonObj.AddComponent<UIButton>();
        // The button opens this popup when clicked.
        show.MainQuestAcceptUI = popup;
        go.SetActive(true);
        return show;
    }

    private static StartMainQuestUI BuildBriefing()
    {
        var go = new GameObject("StartMainQuest");
        go.SetActive(false);
        var ui = go.AddComponent<StartMainQuestUI>();
        // Seven private fields are assigned by name; ShipImage is public.
        SetField(ui, "EscapeButton", Child<UIButton>(go, "Escape"));
        SetField(ui, "BattleButton", Child<UIButton>(go, "Battle"));
        SetField(ui, "QuestNameText", Child<Text>(go, "Name"));
        SetField(ui, "QuestDescriptionText", Child<Text>(go, "Description"));
        SetField(ui, "MainQuestPanel", new GameObject("Panel"));
        SetField(ui, "QuestInfo", new GameObject("QuestInfo"));
        SetField(ui, "CombatInfo", new GameObject("CombatInfo"));
        ui.ShipImage = new GameObject("ShipImage");
        go.SetActive(true);
        return ui;
    }

    private static T Get<T>(object target, string name)
    {
        // Reads a private instance field, by name, from the target's runtime type.
        return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
    }

    [Fact]
    public void J6_6_FollowTheMainAndStoryQuestlines()
    {
        QuestManager.Initialise();
        try
        {
            var popup = BuildMainQuestPopup();
            var button = BuildMainQuestButton(popup);
            // Level 1 of the player (stored 0) is below MainQuest1's level: a reach-level quest.
            Assert.False(button.ButtonObj.activeSelf);
            Assert.Equal(QuestType.ReachLevel, QuestManager.MainQuest.QuestType);

            // 100 XP takes stored level 0 to 1, which meets MainQuest1's level. Toggling the
            // object runs its OnEnable again, so the button re-checks and shows.
            Account.Instance.GainExperience(100);
            button.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
            Assert.True(button.ButtonObj.activeSelf);

            button.Button.OnPointerClick(null);
            Assert.True(popup.ClosePanel.activeSelf);
            // The popup shows the reward for main-quest index 1 as plain text.
            Assert.Equal(RewardManager.GetMainQuestReward(1).ToString(), popup.Reward.text);

            // Accepting saves the flag, hides the button and sets both questlines to their first
            // quest.
            popup.Accept();
            Assert.Equal(1, SecurePlayerPrefs.GetInt("AcceptedMainQuest", 0));
            Assert.False(button.ButtonObj.activeSelf);
            Assert.Equal(MainQuestID.MainQuest1, QuestManager.MainQuest.MainQuestID);
            Assert.Equal(LocationID.Settlement_Havanna, QuestManager.MainQuest.LocationID);
            Assert.Equal(StoryQuestID.StoryQuest1, QuestManager.StoryQuest.StoryQuestID);
            Assert.Equal(LocationID.Story_Quest, QuestManager.StoryQuest.LocationID);

            // At the quest's location the briefing starts the fight with the questline's enemy.
            var briefing = BuildBriefing();
            int engaged = 0;
            briefing.OnEngageCombat += () => engaged++;
            // ShowMainMission opens the main panel. Battle raises OnEngageCombat and sets up the
            // enemy for the fight.
            briefing.ShowMainMission();
            Assert.True(Get<GameObject>(briefing, "MainQuestPanel").activeSelf);
            Get<UIButton>(briefing, "BattleButton").OnPointerClick(null);
            Assert.Equal(1, engaged);
            Assert.True(PlayerData.CurrentEnemy.MainQuestEnemy);
            Assert.Equal(ShipType.Gearing, PlayerData.CurrentEnemy.ShipType);

            // The briefing is toggled off and on before the story mission, so it starts from a
            // freshly enabled state.
            briefing.gameObject.SetActive(false);
            briefing.gameObject.SetActive(true);
            briefing.ShowStoryMission();
            Get<UIButton>(briefing, "BattleButton").OnPointerClick(null);
            Assert.Equal(2, engaged);
            Assert.True(PlayerData.CurrentEnemy.StoryQuestEnemy);
            // The story enemy's gold equals the main-quest reward for index 0.
            Assert.Equal(RewardManager.GetMainQuestReward(0), (int)PlayerData.CurrentEnemy.GoldReward.Amount);
        }
        finally
        {
            // OnQuestAccept is static, so any listener the popup added is dropped here.
            MainQuestAcceptUI.OnQuestAccept = null;
            ClearQuests();
        }
    }

    #endregion

    #region J6.10 guided tutorial

    private static RectTransform Panel(string name, Transform parent)
    {
        // Created with a RectTransform from the start, so the cast to RectTransform holds.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return (RectTransform)go.transform;
    }

    // The Tutorial scene's manager: one panel per step, its UnityEvents wired as the scene wires them.
    private static TutorialManager BuildTutorial()
    {
        var go = new GameObject("TutorialManager");
        go.SetActive(false);
        var manager = go.AddComponent<TutorialManager>();
        // Seven steps, Step0 to Step6. The index saved under TutorialIndex picks the step opened
        // at startup.
        manager.Menus = new TutorialInfo[7];
        for (int i = 0; i < manager.Menus.Length; i++)
        {
            manager.Menus[i] = new TutorialInfo { Id = "Step" + i, Holder = Panel("Step" + i, go.transform) };
        }
        // Step 3 starts the hub part and step 6 hands out cargo; both are attached to MenuOpen.
        manager.Menus[3].MenuOpen.AddListener(manager.InitializeHub);
        manager.Menus[6].MenuOpen.AddListener(manager.GiveCargo);
        go.SetActive(true);
        return manager;
    }

    // The hub scene's parts the tutorial touches: the menus (with the daily rewards) and the HUD.
    private static void BuildHub()
    {
        var menus = new GameObject("Menus");
        menus.SetActive(false);
        var manager = menus.AddComponent<MenuManager>();
        manager.Menus = new[] { new MenuInfo { Name = "DailyRewards", MenuRect = Panel("DailyRewards", menus.transform) } };
        menus.SetActive(true);
        var gui = new GameObject("GUI");
        gui.AddComponent<GUIInputController>();
        var buttons = new GameObject("Buttons");
        buttons.transform.SetParent(Panel("Hub", gui.transform));
        // Set Sail starts hidden under GUI/Hub/Buttons; the tutorial's end has to show it.
        Panel("Set Sail", buttons.transform).gameObject.SetActive(false);
    }

    [Fact]
    public void J6_10_PlayTheGuidedTutorialAcrossScenes()
    {
        try
        {
            // Resumes at step 2, the map step.
            PlayerPrefs.SetInt("TutorialIndex", 2);
            var tutorial = BuildTutorial();
            EngineHost.Frame();
            Assert.True(tutorial.Menus[2].Holder.gameObject.activeSelf);
            Assert.True(WelbeVel.Analytics.AnalyticsManager.IsTutorial);

            // The map step ends: the hub and the tutorial scene load, the step is saved.
            tutorial.CompleteAndLoadHub();
            EngineHost.Frames(10);
            Assert.Equal(3, PlayerPrefs.GetInt("TutorialIndex", 0));
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Hub").isLoaded);
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Tutorial").isLoaded);

            // The reloaded tutorial scene resumes at the hub step, which hides the daily rewards.
            BuildHub();
            tutorial = BuildTutorial();
            EngineHost.Frames(2);
            Assert.True(tutorial.Menus[3].Holder.gameObject.activeSelf);
            // GameObject.Find skips inactive objects, so null means the hub step turned the
            // DailyRewards panel off or removed it.
            Assert.Null(GameObject.Find("DailyRewards"));

            // Last steps: cargo for the trade lesson, then the end unloads the tutorial scene.
            tutorial.OpenMenu("Step6");
            // Opening Step6 runs GiveCargo, which puts 9 Lumber into the ship inventory.
            Assert.Equal(9f, InventoryBehaviour.GetInventoryAmount(Account.Instance.ShipInventory.Property, ItemType.Lumber));
            // Set Sail is looked up by name while it is still hidden, before CompleteTutorial
            // shows it.
            var setSail = GUIInputController.Instance.FindByName("Set Sail");
            tutorial.CompleteTutorial();
            EngineHost.Frames(5);
            // The end saves 7, the number of steps.
            Assert.Equal(7, PlayerPrefs.GetInt("TutorialIndex", 0));
            Assert.True(setSail.gameObject.activeSelf);
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Tutorial").isLoaded);
            Assert.False(WelbeVel.Analytics.AnalyticsManager.IsTutorial);
        }
        finally
        {
            WelbeVel.Analytics.AnalyticsManager.IsTutorial = false;
        }
    }

    #endregion

    #region J6.11 tutorial panels and chapters

    private static T Trigger<T>(string name, TutorialEvent.EventType type, string id) where T : TutorialEvent
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var e = go.AddComponent<T>();
        e.eventType = type;
        e.TutorialID = id;
        // The hotkey is None, so the event reacts to its button only, unless a test sets a key.
        e.hotkey = KeyCode.None;
        go.SetActive(true);
        return e;
    }

    [Fact]
    public void J6_11_ShowTutorialPanelsChaptersAndTriggers()
    {
        // HUD with a fire button the chapters hide and show.
        var gui = new GameObject("GUI");
        gui.AddComponent<GUIInputController>();
        // Fire sits under GUI/HUD, where the chapters find it by name.
        var fire = Panel("Fire", Panel("HUD", gui.transform)).gameObject;

        var go = new GameObject("TutorialMenus");
        go.SetActive(false);
        var menus = go.AddComponent<TutorialMenuManager>();
        menus.Menus = new[]
        {
            new TutorialInfo { Id = "Intro", Holder = Panel("Intro", go.transform), TimeScale = 0f },
            new TutorialInfo { Id = "Steer", Holder = Panel("Steer", go.transform), TimeScale = 0.5f },
        };
        // Intro opens on its own at startup, which pauses time.
        menus.StartupMenu = "Intro";
        go.SetActive(true);
        EngineHost.Frame();
        Assert.True(menus.Menus[0].Holder.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        // "Got it" closes the current panel and lets time run again.
        Trigger<TutorialButton>("GotIt", TutorialEvent.EventType.CloseCurrentTutorial, "").OnPointerClick(null);
        Assert.False(menus.Menus[0].Holder.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // A hotkey event opens the steering panel.
        var hotkey = Trigger<TutorialEvent>("Hotkey", TutorialEvent.EventType.OpenTutorial, "Steer");
        hotkey.hotkey = KeyCode.Space;
        // The key press is read on the following frame, which then opens Steer.
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Frame();
        Assert.True(menus.Menus[1].Holder.gameObject.activeSelf);
        Assert.Equal(0.5f, Time.timeScale);
        Trigger<TutorialButton>("Close", TutorialEvent.EventType.CloseTutorial, "Steer").OnPointerClick(null);
        Assert.False(menus.Menus[1].Holder.gameObject.activeSelf);
        // A closed panel opens again.
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Frame();
        Assert.True(menus.Menus[1].Holder.gameObject.activeSelf);
        menus.CloseMenu("Steer");

        // A chapter: page one hides the fire button, "continue" shows page two and brings it back,
        // the trigger in the world ends the chapter.
        var chapterGo = new GameObject("Chapter");
        chapterGo.SetActive(false);
        var chapter = chapterGo.AddComponent<TutorialChapter>();
        var page1 = new GameObject("Page1");
        var page2 = new GameObject("Page2");
        // Page one turns Fire off by name, and page two turns it back on.
        chapter.chapters = new[]
        {
            new Chapter { ID = "Aim", UIHelper = page1, TurnOffByName = new[] { "Fire" }, TurnOnByName = new string[0] },
            new Chapter { ID = "Shoot", UIHelper = page2, TurnOffByName = new string[0], TurnOnByName = new[] { "Fire" } },
        };
        int completed = 0;
        // Counts completions, so the double trigger below can be checked.
        chapter.OnComplete = () => completed++;
        chapterGo.SetActive(true);
        Assert.True(page1.activeSelf);
        Assert.False(fire.activeSelf);

        Trigger<TutorialButton>("Continue", TutorialEvent.EventType.ContinueTutorial, "").OnPointerClick(null);
        Assert.False(page1.activeSelf);
        Assert.True(page2.activeSelf);
        Assert.True(fire.activeSelf);

        var trigger = new GameObject("Trigger").AddComponent<TutorialTrigger>();
        // Entering the trigger twice still completes the chapter only once.
        trigger.OnTriggerEnter();
        trigger.OnTriggerEnter();
        Assert.Equal(1, completed);
        chapterGo.SetActive(false);

        // Help pages: Next steps through, SkipTo jumps, page 0 is no target.
        var pagesGo = new GameObject("Pages");
        pagesGo.SetActive(false);
        var pages = pagesGo.AddComponent<UIPageSequence>();
        pages.Pages = new[] { new GameObject("P0"), new GameObject("P1"), new GameObject("P2") };
        pagesGo.SetActive(true);
        // Next moves from page 0 to page 1 and hides page 0.
        pages.Next();
        Assert.True(pages.Pages[1].activeSelf);
        Assert.False(pages.Pages[0].activeSelf);
        // SkipTo(0) leaves page 1 showing.
        pages.SkipTo(0);
        Assert.True(pages.Pages[1].activeSelf);
        pages.SkipTo(2);
        Assert.True(pages.Pages[2].activeSelf);
        Assert.False(pages.Pages[1].activeSelf);
    }

    #endregion

    #region J6.12 tutorial missions

    // The tutorial mission's player: the spawn point with the player prefab sailing the "Erie".
    private Player SpawnPlayer()
    {
        Database db = Database.Instance;
        // Each gun the ship mounts gets a prefab with a Gun component and a Muzzle child,
        // registered in the Database.
        foreach (string gun in new[] { "US_A1", "US_A2", "US_D" })
        {
            GameObject g = Prefab(gun);
            g.AddComponent<Gun>();
            Scene.Child("Muzzle", g.transform);
            db.GetGun(gun).Prefab = g;
        }
        GameObject hull = Prefab("Erie");
        hull.AddComponent<ShipObject>().ShipData = db.GetShip("Erie").Data;
        hull.AddComponent<ShipInfo>();
        // Mount points named after their guns: two US_A1 mounts and one US_D.
        Scene.Child("US_A1", hull.transform);
        Scene.Child("US_A1 (1)", hull.transform);
        Scene.Child("US_D", hull.transform);
        Scene.Child("Flag", hull.transform).AddComponent<Cloth>();
        // A box collider, so the hull has a physical body in the scene.
        hull.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 30f);
        db.GetShip("Erie").Prefab = hull;

        var cam = new GameObject("Main Camera");
        // Tagged MainCamera, so Camera.main finds it.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        var spawn = Scene.PlayerSpawner(Vector3.zero);
        spawn.SetActive(true);
        // Two frames let the spawner create the player, which is then found by type.
        EngineHost.Frames(2);
        return UnityEngine.Object.FindObjectOfType<Player>();
    }

    // The mission HUD the tutorial hides and shows parts of.
    private static GameObject BuildHud()
    {
        var gui = new GameObject("GUI");
        gui.AddComponent<GUIInputController>();
        // These HUD parts hang under GUI, where the tutorials look them up by name to hide and
        // show them.
        foreach (var name in new[] { "MissionObjectives", "Status", "Radar", "Targetting" })
        {
            Scene.Child(name, gui.transform);
        }
        var controls = Scene.Child("NewControls", gui.transform);
        Scene.Child("Fire", controls.transform);
        Scene.Child("Pauze", controls.transform);
        Scene.Child("MissionTimeBG", Scene.Child("Targetting", controls.transform).transform);
        Scene.Child("Repair", Scene.Child("Power-Ups", controls.transform).transform);
        return gui;
    }

    private static T BuildPages<T>(int count) where T : UIPageSequence
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var pages = go.AddComponent<T>();
        // The pages are returned inactive, so the caller can set fields such as Target before the
        // sequence starts.
        pages.Pages = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            pages.Pages[i] = Scene.Child("Page" + i, go.transform);
        }
        return pages;
    }

    private static int Page(UIPageSequence pages)
    {
        // Returns the index of the first active page, or -1 when none is showing.
        return Array.FindIndex(pages.Pages, p => p.activeSelf);
    }

    [Fact]
    public void J6_12_LearnShootingInTheTutorialMission()
    {
        var player = SpawnPlayer();
        var hud = BuildHud();
        var camera = new GameObject("GameCamera");
        camera.SetActive(false);
        camera.tag = "GameCamera";
        camera.AddComponent<GameCamera>().YawCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        camera.SetActive(true);
        var specials = Account.Instance.SpecialPowerAmounts.Property;
        // Torpedoes 2, the others 0, so lending and giving back can both be seen in the counts.
        specials[SpecialType.Torpedo] = 2;
        specials[SpecialType.Repair] = 0;
        specials[SpecialType.Airstrike] = 0;
        int completed = 0;
        MissionEvents.Event onComplete = () => completed++;
        MissionEvents.OnExternalCompleteMission += onComplete;
        try
        {
            var tutorial = BuildPages<ShootingTutorial>(7);
            tutorial.gameObject.SetActive(true);
            EngineHost.Frame();
            // The specials the lessons need are lent: the player's torpedoes, a repair, an airstrike.
            Assert.Equal(2, specials[SpecialType.Torpedo]);
            Assert.Equal(1, specials[SpecialType.Repair]);
            Assert.Equal(1, specials[SpecialType.Airstrike]);
            // Status is one of the HUD parts hidden while the lesson runs.
            Assert.False(hud.transform.Find("Status").gameObject.activeSelf);

            // Each event moves the lesson on by one page: fire to 1, target to 2, kill to 3.
            EventManager.FireInput();
            Assert.Equal(1, Page(tutorial));
            EventManager.TargetChanged(player.transform);
            Assert.Equal(2, Page(tutorial));
            EventManager.EnemyKilled(player.transform);
            Assert.Equal(3, Page(tutorial));

            // Page 4 comes only after both torpedo and airstrike uses. The player's own 2
            // torpedoes are still 2 afterwards.
            EventManager.SpecialUsed(SpecialType.Torpedo, 1);
            EventManager.SpecialUsed(SpecialType.Airstrike, 1);
            EventManager.SpecialUsed(SpecialType.Torpedo, 1);
            Assert.Equal(4, Page(tutorial));
            Assert.Equal(2, specials[SpecialType.Torpedo]);
            var health = player.GetComponent<Health>();
            // Health is at half its starting value when the repair page shows.
            Assert.Equal(health.StartHealth * 0.5f, health.CurrentHealth);

            EventManager.SpecialUsed(SpecialType.Repair, 1);
            Assert.Equal(5, Page(tutorial));
            // 4.5 s after the repair the last page shows, and the mission is completed exactly
            // once.
            EngineHost.RunFor(4.5f);
            Assert.Equal(6, Page(tutorial));
            Assert.Equal(1, completed);

            // Leaving the mission gives back what was lent.
            UnityEngine.Object.Destroy(tutorial.gameObject);
            EngineHost.Frame();
            Assert.Equal(2, specials[SpecialType.Torpedo]);
            Assert.Equal(0, specials[SpecialType.Repair]);
            Assert.Equal(0, specials[SpecialType.Airstrike]);
        }
        finally
        {
            MissionEvents.OnExternalCompleteMission -= onComplete;
        }
    }

    #endregion

    #region J6.3 treasure chests in the slots

    // One chest slot as its prefab holds it: the slot button, timer text, and open / gem / ad
    // buttons (the gem button shows its price in a child text).
    private GameObject SlotPrefab()
    {
        Prefab("Slots");
        var slot = new GameObject("TreasureSlot", typeof(RectTransform));
        // SetParent with worldPositionStays false keeps the slot's local layout under the assets
        // root.
        slot.transform.SetParent(Assets(), false);
        var item = slot.AddComponent<TreasurySlotItem>();
        item.Button = slot.AddComponent<UIButton>();
        item.TimerText = Scene.Child("Timer", slot.transform).AddComponent<Text>();
        item.OpenButton = Scene.Child("Open", slot.transform).AddComponent<UIButton>();
        item.GemUnlockButton = Scene.Child("Gems", slot.transform).AddComponent<UIButton>();
        Scene.Child("Price", item.GemUnlockButton.transform).AddComponent<Text>();
        item.AdButton = Scene.Child("Ad", slot.transform).AddComponent<UIButton>();
        foreach (var b in new[] { item.OpenButton, item.GemUnlockButton, item.AdButton })
        {
            // The three action buttons start hidden; any of them that shows later was turned on by
            // the slot.
            b.gameObject.SetActive(false);
        }
        return slot;
    }

    private static UIButton PanelButton(GameObject parent, string name)
    {
        var b = Scene.Child(name, parent.transform).AddComponent<UIButton>();
        // Each panel button has a Label text child and starts hidden.
        Scene.Child("Label", b.transform).AddComponent<Text>();
        b.gameObject.SetActive(false);
        return b;
    }

    // The battle's "chest found" panel with its four slots, as the gameplay scene holds it, and
    // the scene loader of the treasure room.
    private ClaimTreasureUI BuildClaimPanel(TreasuryItemsData data)
    {
        // The loader is created only if none exists, so a test that already built one keeps it.
        if (UnityEngine.Object.FindObjectOfType<TreasureSceneLoaderUI>() == null)
        {
            var loaderGo = new GameObject("TreasureSceneLoader");
            loaderGo.SetActive(false);
            var loader = loaderGo.AddComponent<TreasureSceneLoaderUI>();
            loader.Window = new GameObject("Window");
            loader.LoadingFinish = new UnityEvent();
            loaderGo.SetActive(true);
        }
        var go = new GameObject("ClaimTreasure");
        go.SetActive(false);
        var panel = go.AddComponent<ClaimTreasureUI>();
        panel.Data = data;
        // The panel creates one slot per place from this item.
        panel.TreasurySlotPrefab = SlotPrefab().GetComponent<TreasurySlotItem>();
        panel.SlotParent = Scene.Child("Slots", go.transform).transform;
        panel.ClaimButton = Scene.Child("Claim", go.transform).AddComponent<UIButton>();
        panel.OpenButton = PanelButton(go, "Open");
        panel.GemUnlockButton = PanelButton(go, "Gems");
        panel.AdUnlockButton = PanelButton(go, "Ad");
        panel.SlotsFull = Scene.Child("SlotsFull", go.transform);
        panel.TreasureMenu = "Treasure";
        go.SetActive(true);
        EngineHost.Frame();
        return panel;
    }

    private static TreasurySlotItem Slot(ClaimTreasureUI panel, int i)
    {
        return panel.SlotParent.GetChild(i).GetComponent<TreasurySlotItem>();
    }

    // The gameplay scene: its GameManager, the menus and the player's ship.
    private void BuildBattle()
    {
        var menus = new GameObject("Menus");
        menus.SetActive(false);
        // IAP is the gem shop that the panel opens when the player is short of gems.
        menus.AddComponent<MenuManager>().Menus = new[] { new MenuInfo { Name = "IAP", MenuRect = Panel("IAP", menus.transform) } };
        menus.SetActive(true);
        new GameObject("GameManager").AddComponent<GameManager>();
        SpawnPlayer();
    }

    [Fact]
    public void J6_3_StoreUnlockAndOpenTreasureChests()
    {
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        BuildBattle();
        var data = BuildTreasury();
        var badgeGo = new GameObject("TreasureBadge");
        badgeGo.SetActive(false);
        var badge = badgeGo.AddComponent<TreasureNotificationUI>();
        badge.TreasuryItemsData = data;
        badge.NotificationObject = Scene.Child("Dot", badgeGo.transform);
        Scene.Child("Count", badge.NotificationObject.transform).AddComponent<Text>();
        badgeGo.SetActive(true);
        // With no saved chests, the badge starts hidden.
        Assert.False(badge.NotificationObject.activeSelf);

        // The chest is kept: it goes to the first slot, locked.
        var panel = BuildClaimPanel(data);
        // Keeping the chest stores it, locked, in slot 0, and the badge shows a count of one.
        panel.ClaimButton.OnPointerClick(null);
        Assert.Single(data.TreasureSaveData);
        Assert.True(badge.NotificationObject.activeSelf);
        Assert.Equal("1", badge.NotificationText.text);
        Assert.Equal("TreasureChest/Locked", Slot(panel, 0).TimerText.text);

        // Tapping it starts its hour: the slot counts down.
        Slot(panel, 0).Button.OnPointerClick(null);
        // One frame after the tap so the slot refreshes its timer.
        EngineHost.Frame();
        Assert.True(data.TreasureSaveData[0].Unlocking);
        // 3600 s minus a frame reads as 00:59:xx.
        Assert.StartsWith("00:59:", Slot(panel, 0).TimerText.text);

        // An hour later (the saved end time has passed) the slot reads READY, opens for free and
        // pays its gold in the treasure room.
        EngineHost.Restart();
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        data = BuildTreasury();
        data.TreasureSaveData[0].RemainingTime = DateTime.UtcNow.AddSeconds(-5).Ticks;
        // Save writes the back-dated time before the rebuilt panel reads it.
        data.Save();
        BuildBattle();
        panel = BuildClaimPanel(data);
        Assert.Equal("TreasureChest/READY", Slot(panel, 0).TimerText.text);
        int value = data.TreasureSaveData[0].Value;
        int gems = Account.Instance.IapCurrencyProperty.Property;
        int gold = Account.Instance.HardCurrencyProperty.Property;
        // A READY slot shows its Open button, and opening costs no gems.
        Assert.True(Slot(panel, 0).OpenButton.gameObject.activeSelf);
        Slot(panel, 0).OpenButton.OnPointerClick(null);
        EngineHost.Frames(5);
        Assert.Equal(gold + value, Account.Instance.HardCurrencyProperty.Property);
        Assert.Empty(data.TreasureSaveData);
        Assert.Equal(gems, Account.Instance.IapCurrencyProperty.Property);
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("TreasureRoom").isLoaded);
    }

    [Fact]
    public void J6_3_GemUnlockIsPaidAndKept_FullSlotsRefuseMore()
    {
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        BuildBattle();
        var data = BuildTreasury();
        // Three chests are rolled straight into the save, and the claim adds a fourth, which fills
        // the slots.
        for (int i = 0; i < 3; i++)
        {
            data.GetNewRandom(true, true);
        }
        var panel = BuildClaimPanel(data);
        panel.ClaimButton.OnPointerClick(null);
        Assert.Equal(4, data.TreasureSaveData.Count);
        Assert.False(panel.ClaimButton.Interactable);
        Assert.True(panel.SlotsFull.activeSelf);

        // An hour's wait costs one gem; without gems nothing happens.
        Account.Instance.IapCurrencyProperty.HardSetProperty = 0;
        Slot(panel, 1).GemUnlockButton.OnPointerClick(null);
        // Without gems the slot stays locked.
        Assert.False(data.TreasureSaveData[1].Unlocking);
        Assert.True(GameObject.Find("IAP").activeSelf); // the gem shop opens instead
        Account.Instance.IapCurrencyProperty.HardSetProperty = 3;
        Slot(panel, 1).GemUnlockButton.OnPointerClick(null);
        // 3 gems minus one for the hour leaves 2.
        Assert.Equal(2, Account.Instance.IapCurrencyProperty.Property);
        Assert.True(Slot(panel, 1).OpenButton.gameObject.activeSelf);

        EngineHost.Restart();
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        data = BuildTreasury();
        Assert.True(data.TreasureSaveData[1].Unlocking);
        // A gem-unlocked slot saves -1 as its RemainingTime, and is still Unlocking after the
        // restart.
        Assert.Equal(-1, data.TreasureSaveData[1].RemainingTime);
        Assert.Equal(2, Account.Instance.IapCurrencyProperty.Property);
    }

    #endregion

    #region J6.12 steering tutorial

    [Fact]
    public void J6_12_LearnSteeringInTheTutorialMission()
    {
        var player = SpawnPlayer();
        var hud = BuildHud();
        var controls = new GameObject("Controls");
        controls.SetActive(false);
        var input = controls.AddComponent<InputManager>();
        // Touch controls, throttle, loot button and cooldown are the fields InputManager needs to
        // start.
        input.TouchControlsScreen = Scene.Child("TouchControls", controls.transform);
        input.ThrottleControls = new[] { Scene.Child("Paddels", controls.transform) };
        input.LootButton = Scene.Child("Loot", controls.transform).AddComponent<UIButton>();
        input.LootScale = input.LootButton.transform;
        input.Cooldown = Scene.Child("Cooldown", controls.transform).AddComponent<Image>();
        controls.SetActive(true);
        var touch = Scene.Child("TouchScreen", hud.transform.Find("NewControls")).AddComponent<TouchPanel>();
        var tutorial = BuildPages<SteeringTutorial>(5);
        tutorial.Target = new GameObject("Target");
        tutorial.gameObject.SetActive(true);
        EngineHost.Frame();
        // Radar and Target are hidden while the lesson starts.
        Assert.False(hud.transform.Find("Radar").gameObject.activeSelf);
        Assert.False(tutorial.Target.activeSelf);

        // Sails up: after 300 units the touch-steering page shows.
        input.Sail1Toggle(true);
        input.Sail2Toggle(true);
        // Runs at most 200 one-second spans, stopping as soon as the page leaves 0, so a ship that
        // never reaches the distance still ends the test.
        for (int i = 0; i < 200 && Page(tutorial) == 0; i++)
        {
            EngineHost.RunFor(1f, 0.1f);
        }
        Assert.True(player.CurrentSpeed > 0f);
        Assert.Equal(1, Page(tutorial));

        // A sideways drag on the touch screen steers; three seconds of it bring the radar and
        // the target.
        var drag = new UnityEngine.EventSystems.PointerEventData(null);
        // A drag of 40 units to the side.
        drag.delta = new Vector2(40f, 0f);
        touch.OnDrag(drag);
        // 3.5 s covers the three seconds of steering the lesson waits for.
        EngineHost.RunFor(3.5f, 0.1f);
        Assert.Equal(3, Page(tutorial));
        Assert.True(tutorial.Target.activeSelf);
        Assert.True(hud.transform.Find("Radar").gameObject.activeSelf);

        // Completing the mission shows the final page.
        MissionEvents.MissionComplete();
        Assert.Equal(4, Page(tutorial));
    }

    #endregion

    #region J6.3 treasure room

    // The TreasureRoom scene: the chest-opening stage with its camera, canvas, a chest model and
    // a card prefab (the card face under a RectTransform root).
    private OpenTreasureAnimation BuildTreasureRoom(bool openCardsDirect = true)
    {
        // One Standard-shader material, shared by the chest effects and the card image.
        var mat = new Material(Shader.Find("Standard"));
        GameObject chest = Prefab("Chest");
        var fx = chest.AddComponent<TreasureFX>();
        fx.TreasureMesh = new Renderer[] { Scene.Child("Base", chest.transform).AddComponent<MeshRenderer>(), Scene.Child("Lid", chest.transform).AddComponent<MeshRenderer>() };
        // Gold meshes and sprite renderers are set to empty arrays, not left unset.
        fx.GoldMesh = new Renderer[0];
        fx.SpriteRenderers = new SpriteRenderer[0];
        fx.OpenGlow = Scene.Child("OpenGlow", chest.transform).AddComponent<MeshRenderer>();
        fx.UnlockGlow = Scene.Child("UnlockGlow", chest.transform).AddComponent<MeshRenderer>();
        fx.FxMaterial = mat;
        fx.GlowMaterial = mat;

        // The card prefab's root is a RectTransform, and its first child, Face, holds Cardfx.
        var card = new GameObject("Card", typeof(RectTransform));
        card.transform.SetParent(Assets(), false);
        var face = Scene.Child("Face", card.transform);
        var cardfx = face.AddComponent<Cardfx>();
        cardfx.CardImage = face.AddComponent<Image>();
        cardfx.CardImage.material = mat;
        cardfx.Animator = face.AddComponent<Animator>();
        cardfx.TitleText = Scene.Child("Title", face.transform).AddComponent<Text>();
        cardfx.AmountText = Scene.Child("Amount", face.transform).AddComponent<Text>();

        var go = new GameObject("TreasureRoom");
        go.SetActive(false);
        var room = go.AddComponent<OpenTreasureAnimation>();
        room.Camera = Scene.Child("Camera", go.transform).AddComponent<Camera>();
        room.Canvas = Scene.Child("Canvas", go.transform);
        room.TreasureSpawnPoint = Scene.Child("Spawn", go.transform).transform;
        room.DefaultChestPrefab = chest;
        room.DefaultCardPrefab = card;
        room.CardSpawnParent = Scene.Child("Cards", room.Canvas.transform).transform;
        room.CloseButton = Scene.Child("Close", room.Canvas.transform).AddComponent<UIButton>();
        room.OpenCardsDirect = openCardsDirect;
        // The open-all button exists only when the cards are not opened directly.
        if (!openCardsDirect)
        {
            room.OpenAllCardsButton = Scene.Child("OpenAll", room.Canvas.transform).AddComponent<UIButton>();
        }
        go.SetActive(true);
        return room;
    }

    [Fact]
    public void J6_3_TheTreasureRoomRevealsTheCards()
    {
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(10);
        BuildBattle();
        var data = BuildTreasury();
        var room = BuildTreasureRoom();
        var panel = BuildClaimPanel(data);
        // The canvas stays hidden until a chest is opened.
        Assert.False(room.Canvas.activeSelf);
        // The cards come in showing their backs to the camera.
        room.DefaultCardPrefab.transform.GetChild(0).localEulerAngles = new Vector3(0f, 180f, 0f);

        // The chest just won is unlocked with gems and opened at once.
        Account.Instance.IapCurrencyProperty.HardSetProperty = 5;
        // Gems are spent on the panel's own chest; 5 covers the hour's price.
        panel.GemUnlockButton.OnPointerClick(null);
        Assert.True(panel.OpenButton.gameObject.activeSelf);
        panel.OpenButton.OnPointerClick(null);
        EngineHost.RunFor(5f);

        Assert.True(room.Canvas.activeSelf);
        var cards = room.CardSpawnParent.GetComponentsInChildren<Cardfx>();
        Assert.Single(cards);
        Assert.True(cards[0].IsOpen);
        Assert.Equal("TreasureChest/Gold", cards[0].TitleText.text);
        // The title is set to the gold key but hidden once the card is open.
        Assert.False(cards[0].TitleText.gameObject.activeSelf);
        Assert.True(room.CloseButton.gameObject.activeSelf);

        room.CloseButton.OnPointerClick(null);
        Assert.False(room.Canvas.activeSelf);
    }

    [Fact]
    public void J6_3_EachChestOfAPackageWaitsForAllItsCards()
    {
        var data = BuildTreasury();
        var room = BuildTreasureRoom(false);
        // Chest index 0, with two gold rewards, gives the package two cards per chest.
        var info = new TreasuryItemsData.TreasureInfo { TreasureChestIndex = 0 };
        var rewards = new List<TreasureItem> { data.TreasuryItems[0], data.TreasuryItems[0] };
        // A package of two chests: closing the first, its cards all open, plays the second.
        OpenTreasureAnimation.PlayTreasureAnim(info, rewards, data, () => OpenTreasureAnimation.PlayTreasureAnim(info, rewards, data));
        EngineHost.RunFor(8f);
        // Opens every card of the first chest, so its close button appears.
        room.OpenAllCardsButton.OnPointerClick(null);
        EngineHost.RunFor(3f);
        // Closing the first chest plays the second through the callback.
        room.CloseButton.OnPointerClick(null);
        EngineHost.RunFor(3f);
        // One card of the second chest opened: the close button waits for the other.
        room.CardSpawnParent.GetComponentsInChildren<Cardfx>()[0].OnOpenCard();
        EngineHost.RunFor(1f);
        Assert.False(room.CloseButton.gameObject.activeSelf);
    }

    #endregion
}
