/*
 * Runs the start screen. LoadData runs on Awake and again whenever SecurePlayerPrefs reports
 * loaded data. It enables Continue only when "SaveGameExists" is set, and it shows a badge
 * counting unseen What's New screens. Continue shows the loading screen and loads two frames
 * later. New Game either shows the overwrite warning or goes through the tutorial choice, which
 * wipes and rebuilds an existing profile first. Every path ends in LoadGame, which shows the house
 * interstitial if one exists, resumes on its close event and then picks the scene.
 * ResetPlayerPrefs wipes the prefs but keeps purchases and bought currency.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Analytics;
using WelbeVel.UI;
using WelbeVel.Serialize;
using WelbeVel.LoadingScreen;
using WelbeVel.IAP;
using WelbeVel.Notification;
using System.Collections;
using WelbeVel;
using DG.Tweening;

public class StartMenu : MonoBehaviour
{
    public Button Continuebutton;
    public GameObject NewGameWarning;
    public GameObject WatchTutorial;
	
	private bool saveExists;
	private bool playTutorial;

    [HideInInspector]
    public int saveSlotIndex;

    public GameObject NewMessageNotification;
    public Text NewMessageAmount;

    public WhatsNewMenu WhatsNewMenu;
    public UIButton WhatsNewMenuButton;

    public Texture2D icon;

	void Awake()
	{
        LoadInScenes.Instance.ShowAdvertisement = false;
        AnalyticsManager.CreateScreen("StartMenu");
        // Subscribing keeps the button and badge current when saved data loads again later;
        // OnDestroy removes the handler.
        SecurePlayerPrefs.OnDataLoaded += LoadData;
        LoadData();
	}

    void LoadData()
	{
        saveExists = SecurePlayerPrefs.GetInt("SaveGameExists", 0) != 0;

        Continuebutton.interactable = saveExists;

        WhatsNewMenuButton.onClick.AddListener(OnWhatsNewClick);

        int lastVersionLoaded = SecurePlayerPrefs.GetInt("NewUpdatesAmount", 0);

        // Counts unseen screens. With 5 screens and a stored 3, the badge shows 2. WhatsNewMenu
        // stores the count when it opens, and a result of zero or less leaves the badge as it is.
        int newUpdateCount = WhatsNewMenu.Screens.Length - lastVersionLoaded;

		if (newUpdateCount > 0)
		{
            NewMessageNotification.SetActive(true);
            NewMessageAmount.text = newUpdateCount.ToString();
		}
	}

    void OnWhatsNewClick()
    {
        NewMessageNotification.SetActive(false);
    }

    void OnDestroy()
	{
		if(vg_interstitial.instance != null) { 
				// Removes the close handler that LoadGame may have added, so a later close event
				// does not reach this destroyed menu.
				vg_interstitial.instance.OnClose -= LoadGameAfterHouseAd;
		}

        SecurePlayerPrefs.OnDataLoaded -= LoadData;
	}

	public void ContinueButton()
	{
		Continue();
	}

	public void NewGameButton()
	{
		NewGame(saveExists);
	}

	public void Continue()
	{
        // Stopping by name first means repeated taps restart Load rather than running two loads at
        // once.
        StopCoroutine("Load");
		StartCoroutine("Load");
	}

	public void NewGame(bool usedSaveSlot)
	{
		if(saveExists && usedSaveSlot)
		{
			NewGameWarning.SetActive(true);
		}
		else
		{
            PlayTutorial();
		}
	}

    public void NewGame(bool usedSaveSlot, int saveSlotNum)
    {
        saveSlotIndex = saveSlotNum;
        NewGame(usedSaveSlot);
    }

	public void PlayTutorial()
	{
		playTutorial = true;

        PlayGameAfterTutorialMessage();
	}

    public void DontPlayTutorial()
	{
        playTutorial = false;

		TutorialUI.SkipAllTutorials();
        PlayGameAfterTutorialMessage();
    }

    void PlayGameAfterTutorialMessage()
	{
        if (saveExists)
        {
            DoRestart();
        }
        else
        {
            LoadGame();
        }
	}

	public void DoRestart()
	{
		Singleton<LoadingScreen>.Instance.ShowLoadingScreen();

        // Waits half a second so the loading screen shows before the wipe. The true argument and
        // SetUpdate(true) both use unscaled time, so a zero time scale does not hold the call.
        DOVirtual.DelayedCall(0.5f, () => 
        { 
			RestartGame();
            LoadGame();
        }, true).SetUpdate(true);
	}

    IEnumerator Load()
    {
        Singleton<LoadingScreen>.Instance.ShowLoadingScreen(); //ShowLoadingScreen

        // Two empty frames let the loading screen render before the load work starts.
        yield return null;
        yield return null;
		
        LoadGame();
    }

	void LoadGame()
	{
		if(vg_interstitial.instance != null) {
			// The load resumes from the interstitial's close event, and returning here keeps it
			// from running twice.
			vg_interstitial.instance.OnClose += LoadGameAfterHouseAd;
			vg_interstitial.instance.ShowInterstitial();
			return;
		}

		LoadGameAfterHouseAd();
	}

	void LoadGameAfterHouseAd()
	{
        LoadInScenes.Instance.ShowAdvertisement = false;

        SecurePlayerPrefs.SetInt("SaveGameExists", 1);

        Singleton<LoadingScreen>.Instance.SetAdCooldown();

        FixShowAd();

        QuestManager.CheckStoryQuest();

        // A player on the first story quest goes straight to gameplay against an enemy built from
        // the current story quest entry. Otherwise the LoadHub pref, read as 1 when missing,
        // chooses the hub menu over the mission map.
        if (QuestManager.StoryQuest != null && QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest1)
        {
            StoryQuestProperties storyQuest = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex];
            PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(storyQuest);
            PlayerData.CurrentEnemy.StoryQuestEnemy = true;

            LoadInScenes.Instance.LoadGameplay(); //Load the mission UI
        }
        else if (SecurePlayerPrefs.GetInt("LoadHub", 1) == 1)
        {
            LoadInScenes.Instance.LoadMenu(); //Load UI
        }
        else
        {
            LoadInScenes.Instance.LoadMissionMap(); //Load MissionMap
        }
    }

    void RestartGame()
	{
        ResetPlayerPrefs();

        // The wipe clears the skip flag too, so "don't play the tutorial" is set again on the new
        // profile.
        if (!playTutorial)
        {
            TutorialUI.SkipAllTutorials();
        }
	}

    //Call with the reset button
    public void ResetPlayerPrefs()
	{
        // Bought amounts are read before DeleteAll clears them, then written back at the end.
        int tempCurrency = SecurePlayerPrefs.GetInt("PurchasedCurrency", 0);
        int tempIAPCurrency = SecurePlayerPrefs.GetInt("PurchasedIAPCurrency", 0);

        bool canShowAd = false;

        var products = IAPManager.Instance.GetAllProducts();
        // Records which products report purchased after the wipe and reload, so their rewards can
        // be granted again below.
        bool[] temp = new bool[products.Length];

        PushNotification.RemoveAllLocalNotifications();

        SecurePlayerPrefs.DeleteAll();

        // Reloads the account from the emptied prefs, which gives it a new profile's values.
        Account.Instance.Load();

        for (int i = 0; i < products.Length; i++)
		{
            temp[i] = products[i].IsPurchased;

            if(products[i].IsPurchased)
			{
                canShowAd = true;
			}
		}

		// Any purchased product or bought currency sets canShowAd. It is stored inverted at the
		// end, so true writes CanShowAd 0, which FixShowAd reads as ads already off.
		if(tempCurrency > 0 || tempIAPCurrency > 0)
		{
            canShowAd = true;
		}

        string data = SecurePlayerPrefs.GetString("CollectedTreasureMaps", string.Empty);
        if(data != string.Empty)
        {
            var savedList = SerializeToString.XmlDeserializeFromString<System.Collections.Generic.List<int>>(data);
        }

        for (int i = 0; i < products.Length; i++)
		{
            if(temp[i])
			{
                // Grants each purchased product's reward again to the new account.
                products[i].OnProductPurchase();
            }
		}

        // Saved before the kept amounts are written, so the re-applied rewards are in the prefs.
        Account.Instance.Save();

        SecurePlayerPrefs.SetInt("PurchasedCurrency", tempCurrency);
        // Hard currency restarts at exactly the bought amount, so 200 bought gives 200.
        SecurePlayerPrefs.SetInt("HardCurrency", tempCurrency);

        // After a reset the IAP currency never starts below 5; the tally keeps only what was bought.
        SecurePlayerPrefs.SetInt("PurchasedIAPCurrency", tempIAPCurrency);
        SecurePlayerPrefs.SetInt("IAPCurrency", Mathf.Max(tempIAPCurrency, 5));

        SecurePlayerPrefs.SetInt("CanShowAd", (canShowAd ? 0 : 1));

        // Read again, so the account holds the kept amounts over the re-applied rewards.
        Account.Instance.Load();

        QuestManager.Initialise();
    }

	//Disables ads for players who purchased something
	void FixShowAd()
	{
        // 0 means ads are already off. A missing key reads as 1, so the checks below run.
        if (SecurePlayerPrefs.GetInt("CanShowAd", 1) == 0)
		{
            return;
		}

        // Bought currency, or any purchased product below, turns ads off; nothing here turns them
        // back on.
        if (SecurePlayerPrefs.GetInt("PurchasedCurrency", 0) > 0)
		{
            SecurePlayerPrefs.SetInt("CanShowAd", 0);

            return;
        }

        var products = IAPManager.Instance.GetAllProducts();

        for (int i = 0; i < products.Length; i++)
        {
            if (products[i].IsPurchased)
            {
                SecurePlayerPrefs.SetInt("CanShowAd", 0);

                break;
            }
        }
    }

    private int left = 0;
    private int right = 0;
    public void TapCheatButtonLeft()
	{
        left++;
	}
    public void TapCheatButtonRight()
    {
        // Each right tap also takes one from left, so five left taps followed by five right taps
        // reach left 0 and right 5.
        left--;
        right++;

        if(left == 0 && right == 5)
		{
            SecurePlayerPrefs.SetInt("SaveGameExists", 1);
            // Sets story quest index 4 in both the prefs and the live account, then opens the hub
            // menu.
            SecurePlayerPrefs.SetInt("CurrentStoryQuestIndex", 4);
            Account.Instance.CurrentStoryQuestIndex = 4;

            LoadInScenes.Instance.LoadMenu();
		}
    }
}
