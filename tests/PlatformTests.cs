using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using GoogleMobileAds.Api;
using GooglePlayGames;
using LocalServices;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Common.Utility;
using WelbeVel.GamerServices.DailyReward.Service;
using WelbeVel.RemoteConfig;
using WelbeVel.Services.Impl;
using WelbeVel.SocialPlatforms;
using WelbeVel.SocialPlatforms.UI;
using WelbeVel.UI;
using Xunit;
using static Scene;

public class PlatformTests : GameTest
{
    /// <summary>
    /// Every log message seen since construction, in arrival order; only the message text is kept,
    /// not the stack trace or type.
    /// </summary>
    private readonly List<string> logs = new List<string>();

    /// <summary>
    /// Subscribes before any test code runs, so messages logged while scene objects wake are
    /// captured too.
    /// </summary>
    public PlatformTests()
    {
        Application.logMessageReceived += OnLog;
    }

    public override void Dispose()
    {
        // Unsubscribing first stops messages logged during teardown from reaching this list; the
        // static resets after base.Dispose() restore the defaults that individual tests overwrite.
        Application.logMessageReceived -= OnLog;
        base.Dispose();
        // Clearing the static event drops every handler a test added, so a later test's sign-in
        // does not call into lists owned by an earlier test.
        SocialManager.OnAuthenticated = null;
        // SMTP host, port and SSL go back to the values the e-mail tests replace with a local
        // sink.
        EMailService.SmtpHost = "smtp.gmail.com";
        EMailService.SmtpPort = 587;
        EMailService.SmtpSsl = true;
        // The e-mail and connectivity tests point these statics at local listeners; without the
        // reset a later test would reach a closed port.
        DailyRewardService.ConnectivityCheckUrl = "http://google.com";
        // Tests that build RemoteConfig leave this flag set; resetting it lets the next test see
        // an uninitialized config.
        RemoteConfig.Initialized = false;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        // Logged takes the same lock, so a read never sees the list halfway through an Add.
        lock (logs)
            logs.Add(condition);
    }

    private bool Logged(string text)
    {
        // Exact match on a whole message: "It has been 0 days" matches only that text, not a
        // longer line containing it.
        lock (logs)
            return logs.Contains(text);
    }

    // ---------- scene helpers ----------

    private static T Build<T>(string name, Action<T> setup = null) where T : Component
    {
        // RectTransform is added so UI components such as Text and InputField get the transform
        // type they use.
        GameObject go = new GameObject(name, typeof(RectTransform));
        // Unity defers Awake and OnEnable on an inactive object, so deactivating before
        // AddComponent lets setup fill fields first.
        go.SetActive(false);
        T component = go.AddComponent<T>();
        if (setup != null)
            setup(component);
        // Activation is when the component's Awake/OnEnable run, now seeing whatever setup
        // assigned.
        go.SetActive(true);
        return component;
    }

    /// <summary>The ads object of the first scene: an AdMobHandler, preloading a rewarded video when asked.</summary>
    private static AdMobHandler AdsScene(bool preload = true)
    {
        // The private preload flag is written before the handler wakes, because the wake-up
        // decides whether a rewarded video is preloaded.
        AdMobHandler ads = Build<AdMobHandler>("Ads", a => SetField(a, "shouldPreloadRewardedVideo", preload));
        // Two frames give the handler's start-up and its first load time to complete before the
        // test asks about availability.
        EngineHost.Frames(2);
        return ads;
    }

    /// <summary>Puts a Google account on the device without signing it in (the player has not logged in yet).</summary>
    private static void GoogleAccountOnDevice(string name, string imageUrl = null)
    {
        PlayGamesPlatform.Instance.SignInForTest(name, imageUrl);
        PlayGamesPlatform.Instance.SignOut();
    }

    /// <summary>The scene's SocialManager; it signs in automatically when it wakes.</summary>
    private static SocialManager SocialScene()
    {
        SocialManager social = Build<SocialManager>("SocialManager");
        // Two frames let the automatic sign-in finish, so tests can read
        // SocialManager.Authenticated right after.
        EngineHost.Frames(2);
        return social;
    }

    private string SmallPng()
    {
        // A 33-byte buffer whose first head.Length bytes come from head and whose remaining bytes
        // stay zero.
        byte[] png = new byte[33];
        byte[] head = { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32 };
        Array.Copy(head, png, head.Length);
        string path = Path.Combine(DataPath, "avatar.png");
        File.WriteAllBytes(path, png);
        return "file://" + path;
    }

    // ---------- J11.1 ads ----------

    [Fact]
    public void J11_1_WatchARewardedVideoThroughTheAdLayer()
    {
        AdMobHandler ads = AdsScene();
        // The handler registers itself as the shared ads handler, and VideoAdHandler routes
        // through that instance.
        Assert.Same(ads, AAdsHandler.Instance);
        Assert.True(ads.IsRewardedVideoAvailable());

        int rewards = 0;
        AdStandIn.CompleteNextVideo = true;
        VideoAdHandler.Instance.ShowRewardVideo(() => rewards++);

        Assert.Equal(1, rewards);
        // A shown video is used up, so availability is false until another preload.
        Assert.False(ads.IsRewardedVideoAvailable());
    }

    [Fact]
    public void RewardedVideo_ReportsOneResultAndOnlyAWatchedVideoRewards()
    {
        AdMobHandler ads = AdsScene();
        // The platform is switched to iPhone before the first show.
        EngineHost.Platform = RuntimePlatform.IPhonePlayer;
        var results = new List<string>();
        ads.OnRewardedVideoAdResultComplete += tag => results.Add(tag);
        ads.OnRewardedVideoAdResultIncomplete += tag => results.Add(tag);
        int hides = 0;
        ads.OnRewardedVideoAdHide += tag => hides++;

        int rewards = 0;
        // No CompleteNextVideo here, so this show is a skipped video: no reward and only the
        // incomplete tag.
        VideoAdHandler.Instance.ShowRewardVideo(() => rewards++);
        Assert.Equal(0, rewards);
        Assert.Equal(new[] { "admob-rw-incomplete" }, results);
        // A skipped video still gives the game's audio back and hides one second later.
        Assert.False(AudioListener.pause);
        // 1.1 seconds of game time passes the one-second delay before the hide event; checking
        // earlier would still count 0 hides.
        EngineHost.RunFor(1.1f);
        Assert.Equal(1, hides);

        results.Clear();
        // The first video was used, so a new one is preloaded and given a frame to load before the
        // second show.
        ads.PreloadRewardedVideoAd();
        EngineHost.Frame();
        AdStandIn.CompleteNextVideo = true;
        VideoAdHandler.Instance.ShowRewardVideo(() => rewards++);
        Assert.Equal(1, rewards);
        // results was cleared, so exactly one complete tag proves a watched video does not also
        // report incomplete.
        Assert.Equal(new[] { "admob-rw-complete" }, results);
    }

    [Fact]
    public void RewardedVideo_NotLoadedShowsNothingAndLoadsOne()
    {
        AdMobHandler ads = AdsScene(preload: false);
        string shown = null;
        ads.OnRewardedVideoAdShow += tag => shown = tag;

        int rewards = 0;
        AdStandIn.CompleteNextVideo = true;
        // With preloading off nothing is loaded yet, so the show raises no show event and gives no
        // reward even though completion is armed.
        VideoAdHandler.Instance.ShowRewardVideo(() => rewards++);
        Assert.Null(shown);
        Assert.Equal(0, rewards);

        // A frame after the failed show, a video is loaded, so the failed call also started a
        // load.
        EngineHost.Frame();
        Assert.True(ads.IsRewardedVideoAvailable());
    }

    [Fact]
    public void AdLayer_KeepsTheFirstHandler()
    {
        AdMobHandler first = AdsScene();
        // The second handler finds an instance already registered and destroys itself, leaving the
        // first in place.
        AdMobHandler second = AdsScene();
        Assert.Same(first, AAdsHandler.Instance);
        // Unity's overloaded == reports a destroyed component as null, which is why == is used
        // here rather than Assert.Null.
        Assert.True(second == null);
    }

    [Fact]
    public void Interstitial_HideEventComesOneSecondAfterClose()
    {
        AdMobHandler ads = AdsScene();
        var events = new List<string>();
        ads.OnInterstitialAdShow += tag => events.Add(tag);
        ads.OnInterstitialAdHide += tag => events.Add(tag);
        ads.PreloadInterstitialAd();
        EngineHost.Frame();
        // Interstitials are not loaded at start here, so the test preloads one and lets a frame
        // pass first.
        Assert.True(ads.IsInterstitialAvailable());

        ads.ShowInterstitialAd();
        // The show event arrives at once; the hide event waits for the one-second delay.
        Assert.Equal(new[] { "admob-inter-show" }, events);
        EngineHost.RunFor(1.1f);
        Assert.Equal(new[] { "admob-inter-show", "admob-inter-hide" }, events);
    }

    [Fact]
    public void Banner_LoadsAtStartAndHeyzapRemoveBannerHidesIt()
    {
        AdMobHandler ads = AdsScene();
        // The banner view is a private field, read by reflection to check its load and display
        // state.
        BannerView banner = Field<BannerView>(ads, "_bannerAd");
        Assert.True(banner.IsLoaded);
        Assert.True(banner.IsShown);

        // Building the remove-banner object is enough to hide the banner; no method is called on
        // it.
        Build<HeyzapRemoveBanner>("RemoveBanner");
        Assert.False(banner.IsShown);

        // Showing again moves the banner to the bottom, but 1.1 seconds later it is hidden again
        // while the remove-banner object is still alive.
        ads.ShowBannerAd(AAdsHandler.BannerPosition.Bottom);
        Assert.True(banner.IsShown);
        Assert.Equal(AdPosition.Bottom, banner.Position);
        EngineHost.RunFor(1.1f);
        Assert.False(banner.IsShown);
    }

    // ---------- J11.2 sign-in ----------

    [Fact]
    public void J11_2_SignInAtStartAndSignOut()
    {
        GoogleAccountOnDevice("Ann");
        var raised = new List<bool>();
        // OnAuthenticated is a static event; Dispose clears it after the test.
        SocialManager.OnAuthenticated += ok => raised.Add(ok);

        // No call is made here: the manager signs in while waking, raising the event once with
        // true.
        SocialScene();
        Assert.True(SocialManager.Authenticated);
        Assert.Equal("Ann", SocialManager.UserName);
        Assert.Equal(new[] { true }, raised);

        raised.Clear();
        // Signing out through the logout component raises the event again with false.
        Build<AuthenticateUser>("Logout").SignOut();
        Assert.False(SocialManager.Authenticated);
        Assert.Equal(new[] { false }, raised);
    }

    [Fact]
    public void SignIn_OptOutSkipsStartButManualLoginSignsInAndPromptsAgain()
    {
        GoogleAccountOnDevice("Ann");
        // Zero in "PromptGoogleLogin" switches off the automatic sign-in at start, so the account
        // stays signed out.
        PlayerPrefs.SetInt("PromptGoogleLogin", 0);

        SocialScene();
        Assert.False(SocialManager.Authenticated);

        // A manual login signs in anyway, and one frame later the preference is back to 1, so
        // later starts sign in on their own again.
        Build<AuthenticateUser>("Login").LoginIn();
        EngineHost.Frame();
        Assert.True(SocialManager.Authenticated);
        Assert.Equal(1, PlayerPrefs.GetInt("PromptGoogleLogin", -1));
    }

    [Fact]
    public void SignIn_FailingOnlineStopsPromptsButOfflineKeepsThem()
    {
        // With no network the manager does not sign in, and "PromptGoogleLogin" is left as is; the
        // default of 1 also covers a key that was never written.
        EngineHost.InternetReachability = NetworkReachability.NotReachable;
        SocialScene();
        Assert.False(SocialManager.Authenticated);
        Assert.Equal(1, PlayerPrefs.GetInt("PromptGoogleLogin", 1));

        EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        bool? result = null;
        // No account was put on the device, so this online attempt fails; the callback receives
        // false after a frame.
        SocialManager.SignIn(true, ok => result = ok);
        EngineHost.Frame();
        Assert.False(result.Value);
        // The default argument is 1, so reading 0 proves the failed online attempt wrote the
        // opt-out.
        Assert.Equal(0, PlayerPrefs.GetInt("PromptGoogleLogin", 1));
    }

    // ---------- J11.3 achievements and leaderboards ----------

    [Fact]
    public void J11_3_OpenAchievementsSigningInFirst()
    {
        GoogleAccountOnDevice("Ann");
        // Automatic sign-in is off, so the achievements button starts from a signed-out player.
        PlayerPrefs.SetInt("PromptGoogleLogin", 0);
        SocialScene();
        Assert.False(SocialManager.Authenticated);

        UIButton button = Build<UIButton>("Achievements", b => b.gameObject.AddComponent<ShowAchievementsUI>());
        // The first click only signs in; the screen is not opened in the same click, as the log
        // check shows.
        button.onClick.Invoke();
        EngineHost.Frame();
        Assert.True(SocialManager.Authenticated);
        Assert.False(Logged("Google Play Games: achievements screen opened"));

        // With the player signed in, the second click opens the screen and logs the exact message.
        button.onClick.Invoke();
        Assert.True(Logged("Google Play Games: achievements screen opened"));
    }

    [Fact]
    public void Leaderboards_ButtonSignsInThenOpensTheBoards()
    {
        GoogleAccountOnDevice("Ann");
        PlayerPrefs.SetInt("PromptGoogleLogin", 0);
        SocialScene();

        UIButton button = Build<UIButton>("Leaderboards", b => b.gameObject.AddComponent<ShowLeaderboardsUI>());
        // As with achievements, the first click signs in and the second opens the boards.
        button.onClick.Invoke();
        EngineHost.Frame();
        Assert.True(SocialManager.Authenticated);

        button.onClick.Invoke();
        Assert.True(Logged("Google Play Games: leaderboards screen opened"));
    }

    private static LeaderboardHighscore LeaderboardPanel()
    {
        // All references are assigned before the panel wakes, because its wake-up picks which
        // state object to show.
        return Build<LeaderboardHighscore>("Leaderboard", board =>
        {
            board.LeaderboardID = "endless_kills";
            board.NotLoggedInState = Child<RectTransform>("NotLoggedIn", board.transform).gameObject;
            board.LoggedInState = Child<RectTransform>("LoggedIn", board.transform).gameObject;
            board.WorldRank = Child<Text>("WorldRank", board.transform);
            board.SocialRank = Child<Text>("SocialRank", board.transform);
        });
    }

    [Fact]
    public void Leaderboard_LogInPostsTheKillsCachedWhileSignedOutAndShowsTheRank()
    {
        GoogleAccountOnDevice("Ann");
        PlayerPrefs.SetInt("PromptGoogleLogin", 0);
        SocialScene();
        // Kills stored in SecurePlayerPrefs while signed out are what LogIn is expected to post.
        SecurePlayerPrefs.SetInt("EndlessKills", 12);

        LeaderboardHighscore board = LeaderboardPanel();
        // Without sign-in the panel shows its signed-out state.
        Assert.True(board.NotLoggedInState.activeSelf);
        Assert.False(board.LoggedInState.activeSelf);

        board.LogIn();
        // Three frames cover the sign-in, the score post and the panel update; the rank reads "-"
        // until one is loaded.
        EngineHost.Frames(3);
        Assert.True(board.LoggedInState.activeSelf);
        Assert.Equal("-", board.WorldRank.text);
        Assert.True(Logged("Post score success: True"));

        // A new panel built while signed in loads the ranks, and both read "1" after the posted
        // score.
        LeaderboardHighscore reopened = LeaderboardPanel();
        EngineHost.Frames(2);
        Assert.Equal("1", reopened.WorldRank.text);
        Assert.Equal("1", reopened.SocialRank.text);
    }

    // ---------- J11.4 player card and links ----------

    [Fact]
    public void J11_4_PlayerCardShowsNameAvatarAndLevel()
    {
        GoogleAccountOnDevice("Ann", SmallPng());
        SocialScene();
        // A 1x1 texture stands in as the default avatar, so the check after sign-out can compare
        // by reference.
        Texture2D fallback = new Texture2D(1, 1);

        AvatarCard card = Build<AvatarCard>("AvatarCard", c =>
        {
            c.UserNameTekst = Child<Text>("Name", c.transform);
            c.Avatar = Child<RawImage>("Avatar", c.transform);
            c.PlayerLevel = Child<Text>("Level", c.transform);
            c.DefaultAvatar = fallback;
        });
        // Two frames let the card read the signed-in name and load the avatar from the file URL.
        EngineHost.Frames(2);

        Assert.Equal("Ann", card.UserNameTekst.text);
        Assert.Equal(64, card.Avatar.texture.width);
        // The level text is the account level as a string.
        Assert.Equal(Account.Instance.Level.ToString(), card.PlayerLevel.text);

        SocialManager.SignOut();
        // Signing out puts the fallback texture back on the card.
        Assert.Same(fallback, card.Avatar.texture);

        card.Facebook();
        Assert.StartsWith("https://www.facebook.com/", EngineHost.LastOpenedUrl);
        card.Twitter();
        Assert.StartsWith("https://twitter.com/", EngineHost.LastOpenedUrl);

        // A closed card no longer hangs on the manager's avatar listeners.
        UnityEngine.Object.Destroy(card.gameObject);
        EngineHost.Frame();
        // Reads the private OnAvatarImageLoaded delegate on the singleton; null means every
        // handler added by the card was removed when it was destroyed.
        Assert.Null(typeof(SocialManager).GetField("OnAvatarImageLoaded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WelbeVel.Singleton<SocialManager>.Instance));
    }

    [Fact]
    public void Links_FacebookButtonAndStorePages()
    {
        // This button needs no scene setup and opens a fixed page.
        Build<UIButton>("Facebook", b => b.gameObject.AddComponent<FacebookButton>()).onClick.Invoke();
        Assert.Equal("https://www.facebook.com/WelbeVel/", EngineHost.LastOpenedUrl);

        SocialManager social = SocialScene();
        SocialInfo info = ScriptableObject.CreateInstance<SocialInfo>();
        // The Android entry has a game ID for the rating page but an empty one for more games.
        info.Links.Add(new SocialInfo.PlatformLinks
        {
            Platform = RuntimePlatform.Android,
            RateMe = new SocialLinkID { GameID = "com.game.naval", PublisherID = "Pub" },
            MoreGames = new SocialLinkID { GameID = "", PublisherID = "Pub" }
        });
        // socialInfo is set through reflection because the test builds its own SocialInfo asset.
        typeof(SocialManager).GetProperty("socialInfo").SetValue(social, info);

        // The rating link is built from GameID as a Play Store details page.
        Assert.Equal("https://play.google.com/store/apps/details?id=com.game.naval", social.RateMeURL);
        // With GameID empty, the more-games link is a market search by PublisherID.
        Assert.Equal("market://search?q=pub:Pub", social.MoreGamesURL);
    }

    // ---------- J11.5 remote config ----------

    [Fact]
    public void J11_5_SwitchFeaturesByRemoteConfig()
    {
        // Each callback records its thread ID, so the test can check that fetch results are
        // delivered on this thread.
        int mainThread = Environment.CurrentManagedThreadId;
        var threads = new List<int>();
        RemoteConfigObject ads = new RemoteConfigObject { Key = "interstitial_ads_enabled" };
        RemoteConfigObject houseAds = new RemoteConfigObject { Key = "houseads" };
        // A second object with the same key as ads, to check that two waiters on one key are both
        // answered.
        RemoteConfigObject sameKeyAds = new RemoteConfigObject { Key = "interstitial_ads_enabled" };
        LoadInScenes.DynamicScene halloween = new LoadInScenes.DynamicScene { Key = "halloween_enabled", OnActiveSceneName = "HubHalloween" };
        LoadInScenes.DynamicScene offers = new LoadInScenes.DynamicScene { Key = "fullscreen_offer_cooldown", OnActiveSceneName = "HubOffers" };

        // Every OnValidate below is made before the fetch has finished, so they wait for the
        // result.
        Build<RemoteConfig>("RemoteConfig");
        object adsValue = null;
        bool houseAdsOff = false;
        ads.OnValidate(v => { adsValue = v; threads.Add(Environment.CurrentManagedThreadId); });
        houseAds.OnValidate(null, () => houseAdsOff = true);
        // Calls with no callbacks still set IsActive once the value arrives.
        sameKeyAds.OnValidate();
        halloween.OnValidate();
        offers.OnValidate();
        // Three frames let the fetch complete and the waiting objects get their answers.
        EngineHost.Frames(3);

        Assert.True(RemoteConfig.Initialized);
        // The value reaches the callback as a long, 1L here, not as an int or string.
        Assert.Equal(1L, adsValue);
        Assert.True(ads.IsActive);
        Assert.True(sameKeyAds.IsActive);
        // The off callback ran for houseads, and IsActive is false.
        Assert.True(houseAdsOff);
        Assert.False(houseAds.IsActive);
        // A disabled dynamic scene has an empty curScene; an enabled one takes OnActiveSceneName.
        Assert.Equal(string.Empty, halloween.curScene);
        Assert.Equal("HubOffers", offers.curScene);
        // A numeric value, 600L here, is kept in ConfigValue.
        Assert.Equal(600L, offers.ConfigValue);
        Assert.All(threads, id => Assert.Equal(mainThread, id));
    }

    [Fact]
    public void RemoteConfigObject_AnswersAgainFromWhatItKnows()
    {
        Build<RemoteConfig>("RemoteConfig");
        // The fetch is finished here, so the OnValidate calls below are answered from known
        // values.
        EngineHost.Frames(3);
        RemoteConfigObject houseAds = new RemoteConfigObject { Key = "houseads" };
        RemoteConfigObject ads = new RemoteConfigObject { Key = "interstitial_ads_enabled" };
        int off = 0;
        houseAds.OnValidate(null, () => off++);
        // Each call to an inactive key runs its off callback again, so two calls give a count of
        // 2.
        houseAds.OnValidate(null, () => off++);
        Assert.Equal(2, off);

        ads.OnValidate();
        Assert.True(ads.IsActive);
        // An active key does not call the off callback, so the count stays at 2.
        ads.OnValidate(null, () => off++);
        Assert.Equal(2, off);
    }

    [Fact]
    public void RemoteConfig_FetchedValuesAreCachedForTheNextRun()
    {
        Firebase.RemoteConfig.FirebaseRemoteConfig.SetServerValueForTest("houseads", "1");
        Firebase.RemoteConfig.FirebaseRemoteConfig.SetServerValueForTest("fullscreen_offer_cooldown", "300");
        Build<RemoteConfig>("RemoteConfig");
        EngineHost.Frames(3);
        Assert.True(RemoteConfig.Initialized);

        // Next run: before its fetch completes, the keys answer the values cached in "RemoteConfigSavedData".
        EngineHost.Restart();
        // After the restart the flag is cleared so the config counts as not fetched yet.
        RemoteConfig.Initialized = false;
        Build<RemoteConfig>("RemoteConfig");
        // One frame is not enough for the fetch to finish, as the Initialized check below shows.
        EngineHost.Frame();
        RemoteConfigObject houseAds = new RemoteConfigObject { Key = "houseads" };
        RemoteConfigObject offers = new RemoteConfigObject { Key = "fullscreen_offer_cooldown" };
        houseAds.OnValidate();
        offers.OnValidate();
        Assert.False(RemoteConfig.Initialized);
        // The keys still answer the values cached by the first run: houseads active with 1L, the
        // cooldown 300L.
        Assert.True(houseAds.IsActive);
        Assert.Equal(1L, houseAds.ConfigValue);
        Assert.Equal(300L, offers.ConfigValue);
    }

    // ---------- J11.6 e-mail ----------

    private static EMailService FeedbackPanel(string message, string sender)
    {
        // The three private fields take the Text children of the inputs, set before the component
        // wakes.
        return Build<EMailService>("Feedback", mail =>
        {
            InputField body = Child<InputField>("Body", mail.transform);
            InputField from = Child<InputField>("From", mail.transform);
            InputField topic = Child<InputField>("Topic", mail.transform);
            body.textComponent = Child<Text>("Text", body.transform);
            from.textComponent = Child<Text>("Text", from.transform);
            topic.textComponent = Child<Text>("Text", topic.transform);
            body.text = message;
            from.text = sender;
            topic.text = "Ships";
            SetField(mail, "mailText", body.textComponent);
            SetField(mail, "mailSenderText", from.textComponent);
            // mailPasswordText takes the topic field's Text.
            SetField(mail, "mailPasswordText", topic.textComponent);
        });
    }

    [Fact]
    public void J11_6_SendFeedbackByEMail()
    {
        // A local SMTP sink takes the message; SSL is turned off to talk to it.
        using (SmtpSink sink = new SmtpSink())
        {
            sink.Start();
            EMailService.SmtpHost = sink.Host;
            EMailService.SmtpPort = sink.Port;
            EMailService.SmtpSsl = false;
            EMailService mail = FeedbackPanel("More ships please", "ann@example.org");

            // SendFeedback returns after the send, so the sink already holds the message.
            mail.SendFeedback();

            SmtpSink.Message sent = Assert.Single(sink.Messages);
            Assert.Equal("Rate Feedback", sent.Subject);
            // Newlines are normalized to CRLF before comparing; the body is the sender, a blank
            // line, then the message.
            Assert.Equal("ann@example.org\r\n\r\nMore ships please", sent.Body.Replace(Environment.NewLine, "\r\n"));
            Assert.Equal(string.Empty, mail.transform.Find("Body").GetComponent<InputField>().text);
            Assert.Equal(string.Empty, mail.transform.Find("From").GetComponent<InputField>().text);
            // On success both inputs are emptied and the panel is deactivated.
            Assert.False(mail.gameObject.activeSelf);
        }
    }

    [Fact]
    public void EMail_FailedSendKeepsTheFeedbackAndThePanel()
    {
        int port;
        // The sink is started only to get a free port and disposed at once, so nothing listens on
        // that port.
        using (SmtpSink sink = new SmtpSink())
        {
            sink.Start();
            port = sink.Port;
        }
        EMailService.SmtpHost = "127.0.0.1";
        EMailService.SmtpPort = port;
        EMailService.SmtpSsl = false;
        EMailService mail = FeedbackPanel("More ships please", "ann@example.org");

        // The failed connect throws out of SendFeedback; the test does not depend on the exception
        // type.
        Assert.ThrowsAny<Exception>(() => mail.SendFeedback());
        Assert.Equal("More ships please", mail.transform.Find("Body").GetComponent<InputField>().text);
        // After the failure the typed message and the panel are both kept.
        Assert.True(mail.gameObject.activeSelf);
    }

    // ---------- J11.7 days since last played ----------

    [Fact]
    public void J11_7_ReadDaysSinceLastPlayed()
    {
        GoogleAccountOnDevice("Ann");
        SocialScene();
        // The stats component is added to an already active object, so it starts on the next
        // frame.
        Build<RectTransform>("Stats", r => r.gameObject.AddComponent<PlayerStatsData>());
        EngineHost.Frame();
        // A known account signed in from an earlier session reports 0 days.
        Assert.True(Logged("It has been 0 days"));
    }

    [Fact]
    public void PlayerStats_FirstSignInHasNoLastPlayedDay()
    {
        // A first-time sign-in with no signed-out step, so there is no last-played day.
        PlayGamesPlatform.Instance.SignInForTest("New player");
        SocialScene();
        Build<RectTransform>("Stats", r => r.gameObject.AddComponent<PlayerStatsData>());
        EngineHost.Frame();
        // Any line starting with "It has been" would mean a day count was reported.
        Assert.DoesNotContain(logs, l => l.StartsWith("It has been"));
    }

    // ---------- J11.8 server time and connectivity ----------

    /// <summary>A web page on 127.0.0.1 answering every GET with the given HTML, until disposed.</summary>
    private static HttpListener WebPage(string html, out string url)
    {
        // A TimeServer is started and disposed just to learn a free port for the listener.
        int port;
        using (TimeServer probe = new TimeServer())
        {
            probe.Start();
            port = probe.Port;
        }
        url = "http://127.0.0.1:" + port + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // The thread captures this variable; stopping or disposing the listener makes GetContext
        // throw, which ends the loop.
        HttpListener running = listener;
        new Thread(() =>
        {
            try
            {
                while (running.IsListening)
                {
                    HttpListenerContext context = running.GetContext();
                    byte[] page = Encoding.UTF8.GetBytes(html);
                    context.Response.OutputStream.Write(page, 0, page.Length);
                    // The response has no status set, so the default is used, and the same html is
                    // written for every request.
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // Stopped.
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    [Fact]
    public void J11_8_CheckTheConnectionAndGetServerTime()
    {
        // The clock lambda captures now, so changing the local later changes what the server
        // reports.
        DateTime now = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
        string url;
        // A page with this markup counts as online;
        // Connectivity_AnUnreachableOrForeignPageMeansOffline shows other text does not.
        using (HttpListener page = WebPage("<!doctype html><html itemscope=\"\" itemtype=\"http://schema.org/WebPage\" lang=\"en\"><head></head></html>", out url))
        using (TimeServer server = new TimeServer { Clock = () => now })
        {
            server.Start();
            DailyRewardService.ConnectivityCheckUrl = url;
            DateTime got = default(DateTime);
            string state = null;
            // The check runs once, and its result is passed into the service as the online flag.
            bool online = new DailyRewardService().CheckInternetConnectivity();
            using (var service = new ServerTimeService(online, new NistDateTimeParser(), new TcpConnection(server.Host, server.Port, 2000), new StreamResponse()))
            {
                service.GetServerTime((date, s) => { got = date; state = s; });

                // "Succes" is the state string the service reports on a good read, compared
                // exactly.
                Assert.Equal("Succes", state);
                Assert.Equal(now, got);
                Assert.Equal(DateTimeKind.Utc, got.Kind);

                // The same service asks again: while the server is down, then once it is back.
                server.Stop();
                service.GetServerTime((date, s) => state = s);
                Assert.Equal(TcpConnection.FailedToConnectMessage, state);
                // The restart reuses the same port so the service's connection settings still
                // point at it.
                server.Start(server.Port);
                // Moving the clock on proves the next answer comes from a new read, not an earlier
                // value.
                now = now.AddMinutes(1);
                service.GetServerTime((date, s) => { got = date; state = s; });
                Assert.Equal("Succes", state);
                Assert.Equal(now, got);
            }
        }
    }

    [Fact]
    public void ServerTime_NoInternetOrNoServerReportsWhyAndNoDate()
    {
        int port;
        using (TimeServer server = new TimeServer())
        {
            server.Start();
            port = server.Port;
        }

        var states = new List<string>();
        var dates = new List<DateTime>();
        // With the online flag false the service reports no connectivity without trying the port.
        using (var offline = new ServerTimeService(false, new NistDateTimeParser(), new TcpConnection("127.0.0.1", port, 500), new StreamResponse()))
            offline.GetServerTime((date, s) => { dates.Add(date); states.Add(s); });
        // Online but with nothing listening, the connect fails with the connection's own message.
        using (var closed = new ServerTimeService(true, new NistDateTimeParser(), new TcpConnection("127.0.0.1", port, 500), new StreamResponse()))
            closed.GetServerTime((date, s) => { dates.Add(date); states.Add(s); });

        Assert.Equal(new[] { "No Internet Connectivity", TcpConnection.FailedToConnectMessage }, states);
        // Both failures hand the callback default(DateTime), not a partial date.
        Assert.Equal(new[] { default(DateTime), default(DateTime) }, dates);
    }

    [Fact]
    public void Connectivity_AnUnreachableOrForeignPageMeansOffline()
    {
        string url;
        using (HttpListener page = WebPage("<html><body>Captive portal login</body></html>", out url))
        {
            DailyRewardService.ConnectivityCheckUrl = url;
            // A reachable page without the expected markup still counts as offline.
            Assert.False(new DailyRewardService().CheckInternetConnectivity());
        }
        // After the listener is disposed the URL is unreachable, which also counts as offline.
        Assert.False(new DailyRewardService().CheckInternetConnectivity());
    }

    // ---------- J11.9 permissions ----------

    [Fact]
    public void J11_9_AskAndroidPermissions()
    {
        bool? checkedResult = null;
        bool? requested = null;
        // Both requests store their callbacks on the manager until an answer arrives.
        PermissionManager.Instance.CheckPermissionAsync(PermissionManager.WriteExternalStorage, ok => checkedResult = ok);
        PermissionManager.Instance.RequestPermission(PermissionManager.WriteExternalStorage, ok => requested = ok);

        // The Java plugin answers through UnitySendMessage to the "PermissionManager" object.
        GameObject bridge = GameObject.Find("PermissionManager");
        // The answers are sent as strings to the named object, as the plugin would.
        bridge.SendMessage("permissionCheckCallbackInternal", "PERMISSION_GRANTED");
        bridge.SendMessage("permissionRequestCallbackInternal", "PERMISSION_DENIED");

        Assert.True(checkedResult.Value);
        Assert.False(requested.Value);
        // Each callback is cleared once it has run, so a later answer cannot call it twice.
        Assert.Null(PermissionManager.Instance.PermissionCheckCallback);
        Assert.Null(PermissionManager.Instance.PermissionRequestCallback);
    }

    // ---------- J11.10 achievements ----------

    [Fact]
    public void J11_10_TrackAchievementProgress()
    {
        // PlayerStatsUpdater is looked up by name in Account's assembly, then added to a new
        // object.
        new GameObject("PlayerStats").AddComponent(typeof(Account).Assembly.GetType("PlayerStatsUpdater"));
        EngineHost.Frame();
        GameObject enemy = new GameObject("Enemy");
        for (int i = 0; i < 7; i++)
            EventManager.EnemyKilled(enemy.transform);
        // Seven kills are counted toward the sink-10 goal but the done flag is still 0.
        Assert.Equal(7, SecurePlayerPrefs.GetInt("Achievement_sink_10_ships", 0));
        Assert.Equal(0, SecurePlayerPrefs.GetInt("AchievementDone_sink_10_ships", 0));
        for (int i = 0; i < 3; i++)
            EventManager.EnemyKilled(enemy.transform);
        // The tenth kill reaches the goal and sets the done flag to 1.
        Assert.Equal(1, SecurePlayerPrefs.GetInt("AchievementDone_sink_10_ships", 0));

        // The account's level-up counts on its own collection.
        Account.Instance.GainExperience(100);
        Assert.Equal(1, SecurePlayerPrefs.GetInt("Achievement_reach_level_5", 0));
    }

    [Fact]
    public void Achievement_ConstrainedValuesNeverGoBackAlsoInACopy()
    {
        Achievement best = new Achievement { Name = "Wave 5", Condition = RuleCondition.GreaterOrEqual, ConstraintValues = true, Goal = 5 };
        best.Current = 4;
        // With ConstraintValues set, a lower value is ignored: 4 then 2 leaves 4.
        best.Current = 2;
        Assert.Equal(4, best.Current);
        // 4 is below the goal of 5 under GreaterOrEqual, so Validate is false.
        Assert.False(best.Validate());

        // The copy keeps the constraint and the current value: 1 is ignored, 6 meets the goal.
        Achievement copy = Achievement.Copy(best);
        copy.Current = 1;
        Assert.Equal(4, copy.Current);
        copy.Current = 6;
        Assert.True(copy.Validate());
    }

    [Fact]
    public void Achievement_ResetOnlyWhenAllowed()
    {
        Achievement kept = new Achievement { Name = "Kept", Goal = 1 };
        kept.Current = 1;
        kept.Validate();
        // Without AllowReset, Reset leaves both the value and the completed flag unchanged.
        kept.Reset();
        Assert.Equal(1, kept.Current);
        Assert.True(kept.Completed);

        Achievement daily = new Achievement { Name = "Daily", Goal = 1, AllowReset = true };
        daily.Current = 1;
        daily.Validate();
        // With AllowReset, Reset puts Current back to 0 and clears Completed.
        daily.Reset();
        Assert.Equal(0, daily.Current);
        Assert.False(daily.Completed);
    }
}
