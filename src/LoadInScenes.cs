/*
 * Drives the game's scene changes through one pattern: an entry point clears the shared list of
 * pending operations and queues one Single load, which replaces the open scenes, followed by
 * Additive overlays. It then starts ProcessSceneLoading. Most entry points also kill running
 * tweens first. The coroutine shows the loading screen, waits until every queued operation
 * finishes, then either runs the fake ad load or hides the screen, and raises OnDoneHandler.
 * Mission state arrives through EventManager events, and lastCampaign remembers the random
 * environment so a later unload can find it.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.LoadingScreen;
using WelbeVel.RemoteConfig;

public class LoadInScenes : Singleton<LoadInScenes>
{
    private const string missionMap = "MissionMap";

    /// <summary>
    /// Index into campaignNames of the environment last picked by GetSceneNames. -1 means none yet:
    /// UnloadMissionScenes then unloads no environment, and a random pick can never equal it.
    /// </summary>
    private int lastCampaign = -1;
    /// <summary>
    /// Random environments for non-story missions; GetSceneNames picks an index from 0 to Length -
    /// 1.
    /// </summary>
    private string[] campaignNames = new string[] { "NewCampaign1", "NewCampaign2", "NewCampaign3", "NewCampaign4", "NewCampaign5", "NewCampaign6" };

    public DynamicScene[] HolidayScenes;
    public RemoteConfigObject AdsEnabled;
    public string selectedCampaign;
    public string selectedMission;

    [HideInInspector]
    public int Difficulty;
    /// <summary>
    /// Cleared by the tutorial and match-maker loaders to skip the fake ad load.
    /// ProcessSceneLoading sets it back to true after every load, so clearing it affects only one
    /// load.
    /// </summary>
    public bool ShowAdvertisement;
    public bool ShowMissionScreen;

    /// <summary>
    /// Pending operations of the current batch. Every loader clears it before queuing, so it holds
    /// only the latest batch, and ProcessSceneLoading removes each operation once it is done.
    /// </summary>
    private List<AsyncOperation> asyncOperators = new List<AsyncOperation>();

    [HideInInspector]
    public int CurrentMission { get; protected set; }

    [HideInInspector]
    public int CurrentCampaign { get; protected set; }

    /// <summary>
    /// Raised at the very end of ProcessSceneLoading, after the loading screen is hidden or the
    /// fake load has started.
    /// </summary>
    public static event System.Action OnDoneHandler;

    public void LoadInitialization()
    {
        // Replaces every open scene with Initialization; unlike most loaders it does not call
        // DOTween.KillAll first.
        asyncOperators.Clear();
        asyncOperators.Add(SceneManager.LoadSceneAsync("Initialization", LoadSceneMode.Single));

        StartCoroutine(ProcessSceneLoading());
    }

    protected override void Ini()
    {
        // Starting point is mission 1 of campaign 1.
        CurrentMission = 1;
        CurrentCampaign = 1;
    }

    private void OnEnable()
    {
        // Each handler added here is removed in OnDisable, so EventManager events reach this
        // component only while it is enabled.
        EventManager.OnSetCampaign += EventManager_SetCampaign;
        EventManager.OnSetDifficulty += EventManager_SetDifficulty;
        EventManager.OnSetMission += EventManager_SetMission;
        EventManager.OnLoadNextMission += EventManager_LoadNextMission;
        EventManager.OnRestartMission += EventManager_RestartMission;
        EventManager.OnLoadMenu += EventManager_LoadMenu;
        EventManager.OnRestartEndless += EventManager_RestartEndless;
    }

    private void OnDisable()
    {
        EventManager.OnSetCampaign -= EventManager_SetCampaign;
        EventManager.OnSetDifficulty -= EventManager_SetDifficulty;
        EventManager.OnSetMission -= EventManager_SetMission;
        EventManager.OnLoadNextMission -= EventManager_LoadNextMission;
        EventManager.OnRestartMission -= EventManager_RestartMission;
        EventManager.OnLoadMenu -= EventManager_LoadMenu;
        EventManager.OnRestartEndless -= EventManager_RestartEndless;
    }

    private void EventManager_SetCampaign(int item)
    {
        // The event carries a zero-based index that is stored one-based: item 0 gives campaign 1.
        // Missions, by contrast, are stored exactly as sent.
        CurrentCampaign = item + 1;
    }

    private void EventManager_SetMission(int item)
    {
        CurrentMission = item;
    }

    private void EventManager_SetDifficulty(SharedInt item)
    {
        Debug.Log("Difficulty is now: " + item.Value);
        // The SharedInt itself goes into Behavior Designer's global variables as DifficultyLevel,
        // so behavior trees can read it; its plain value is cached in Difficulty.
        GlobalVariables.Instance.SetVariable("DifficultyLevel", item);
        Difficulty = item.Value;
    }

    public void LoadMenu()
    {
        EventManager_LoadMenu();
    }

    private void UnloadBaseScenes()
    {
        // Every unload is guarded by isLoaded, so overlays that are not open are skipped and this
        // can run after any mode.
        if (SceneManager.GetSceneByName("Essentials").isLoaded) SceneManager.UnloadSceneAsync("Essentials");
        if (SceneManager.GetSceneByName("VictoryAnimation").isLoaded) SceneManager.UnloadSceneAsync("VictoryAnimation");
        if (SceneManager.GetSceneByName("TreasureMapAnimation").isLoaded) SceneManager.UnloadSceneAsync("TreasureMapAnimation");
        if (SceneManager.GetSceneByName("TreasureAnimation").isLoaded) SceneManager.UnloadSceneAsync("TreasureAnimation");
        if (SceneManager.GetSceneByName("DefeatAnimation").isLoaded) SceneManager.UnloadSceneAsync("DefeatAnimation");

        if (SceneManager.GetSceneByName("EndlessClearAnimation").isLoaded) SceneManager.UnloadSceneAsync("EndlessClearAnimation");
        if (SceneManager.GetSceneByName("EndlessFailAnimation").isLoaded) SceneManager.UnloadSceneAsync("EndlessFailAnimation");
    }

    private void UnloadMissionScenes(int mission, int campaign)
    {
        // Both are checked with isLoaded; the parameters are not used: the environment comes from
        // lastCampaign.
        if (SceneManager.GetSceneByName("MissionDestroy").isLoaded) SceneManager.UnloadSceneAsync("MissionDestroy");
        // While lastCampaign is still -1, no environment is unloaded.
        if (lastCampaign >= 0 && SceneManager.GetSceneByName(campaignNames[lastCampaign]).isLoaded) SceneManager.UnloadSceneAsync(campaignNames[lastCampaign]);
    }

    private void UnloadEndless()
    {
        // These are the Single environment and the gameplay overlay that LoadEndless opens.
        if (SceneManager.GetSceneByName("Campaign4").isLoaded) SceneManager.UnloadSceneAsync("Campaign4");
        if (SceneManager.GetSceneByName("Endless").isLoaded) SceneManager.UnloadSceneAsync("Endless");
    }

    public void LoadEndless()
    {
        DOTween.KillAll();
        asyncOperators.Clear();
        // Campaign4 serves as the endless environment; loaded Single, it closes all open scenes
        // before the overlays are added.
        asyncOperators.Add(SceneManager.LoadSceneAsync("Campaign4", LoadSceneMode.Single));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessClearAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessFailAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Endless", LoadSceneMode.Additive));

        StartCoroutine(ProcessSceneLoading());
    }

    public void ReloadAnimationScenes()
    {
        // Swaps only the endless clear and fail overlays for fresh copies and leaves the rest
        // open. The unloads are started but not tracked; only the new loads are waited on. Tweens
        // are not killed here.
        asyncOperators.Clear();
        if (SceneManager.GetSceneByName("EndlessClearAnimation").isLoaded) SceneManager.UnloadSceneAsync("EndlessClearAnimation");
        if (SceneManager.GetSceneByName("EndlessFailAnimation").isLoaded) SceneManager.UnloadSceneAsync("EndlessFailAnimation");

        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessClearAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessFailAnimation", LoadSceneMode.Additive));

        StartCoroutine(ProcessSceneLoading());
    }

    public void LoadMissionMap()
    {
        LoadMissionMapScene();
    }

    public void LoadGameplay()
    {
        // A story enemy during StoryQuest3 sends the player to the hub instead of into a battle;
        // every other case loads gameplay.
        if (PlayerData.CurrentEnemy != null && PlayerData.CurrentEnemy.IsStoryQuest && QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest3)
        {
            EventManager_LoadMenu();
        }
        else
        {
            LoadScenes();
        }
    }

    public void LoadTreasureGameplay()
    {
        LoadTreasureScenes();
    }

    private void LoadScenes()
    {
        DOTween.KillAll();
        asyncOperators.Clear();

        // With no current enemy, nothing loads and no loading screen appears, but tweens are
        // already killed and the list already cleared.
        if (PlayerData.CurrentEnemy == null) return;

        string environment;
        string mission;
        GetSceneNames(out environment, out mission);

        // The environment loads Single and closes every open scene, so everything queued after it
        // is added on top of it.
        asyncOperators.Add(SceneManager.LoadSceneAsync(environment, LoadSceneMode.Single));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));

        // Main quest enemies get the treasure-map reward animation instead of the normal victory
        // one; the defeat animation is loaded in both cases.
        if (PlayerData.CurrentEnemy.MainQuestEnemy)
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("TreasureMapAnimation", LoadSceneMode.Additive));
        }
        else
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("VictoryAnimation", LoadSceneMode.Additive));
        }
        asyncOperators.Add(SceneManager.LoadSceneAsync("DefeatAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync(mission, LoadSceneMode.Additive));

        StartCoroutine(ProcessSceneLoading());
    }

    private void GetSceneNames(out string environment, out string mission)
    {
        // Story quests take both scene names from the entry at CurrentStoryQuestIndex. All other
        // missions use MissionDestroy in a random environment different from the last one.
        if (PlayerData.CurrentEnemy != null && PlayerData.CurrentEnemy.IsStoryQuest)
        {
            StoryQuestProperties storyQuestProperties = Database.Instance.StoryQuestline.StoryQuestLineProperties[Account.Instance.CurrentStoryQuestIndex];
            environment = storyQuestProperties.EnvironmentSceneName;
            mission = storyQuestProperties.MissionSceneName;
            return;
        }

        int random = lastCampaign;
        // Range with int arguments excludes the upper bound, so random is 0 to 5.
        random = UnityEngine.Random.Range(0, campaignNames.Length);
        if (random == lastCampaign)
            random = (int)Mathf.Repeat(random + 1, campaignNames.Length);
        // Stored so the next pick avoids it and UnloadMissionScenes can find this environment.
        lastCampaign = random;

        environment = campaignNames[random];
        mission = "MissionDestroy";
    }

    private void LoadTreasureScenes()
    {
        DOTween.KillAll();
        asyncOperators.Clear();

        // The quest entry for PlayerData.CurrentTreasureID supplies MapScene, which replaces the
        // open scenes, and TreasureScene, which is added along with MissionHiddenTreasure.
        TreasureData treasureData = Database.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID).TreasureData;

        asyncOperators.Add(SceneManager.LoadSceneAsync(treasureData.MapScene, LoadSceneMode.Single));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("TreasureAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("DefeatAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync(treasureData.TreasureScene, LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("MissionHiddenTreasure", LoadSceneMode.Additive));

        StartCoroutine(ProcessSceneLoading());
    }

    private void LoadMissionMapScene()
    {
        DOTween.KillAll();
        asyncOperators.Clear();

        asyncOperators.Add(SceneManager.LoadSceneAsync(missionMap, LoadSceneMode.Single));

        // The story overlay for the map is added only when four things hold: a story quest is
        // active, its type is not ReachLevel, its index is inside the questline array, and it
        // names a scene. Otherwise only MissionMap loads.
        if (QuestManager.StoryQuest != null && QuestManager.StoryQuest.QuestType != QuestType.ReachLevel)
        {
            if (Account.Instance.CurrentStoryQuestIndex < Database.Instance.StoryQuestline.StoryQuestLineProperties.Length)
            {
                StoryQuestProperties storyQuestProperties = Database.Instance.StoryQuestline.StoryQuestLineProperties[Account.Instance.CurrentStoryQuestIndex];
                if (!string.IsNullOrEmpty(storyQuestProperties.MissionMapSceneName))
                {
                    asyncOperators.Add(SceneManager.LoadSceneAsync(storyQuestProperties.MissionMapSceneName, LoadSceneMode.Additive));
                }
            }
        }

        StartCoroutine(ProcessSceneLoading());
    }

    public void LoadMissionMapTutorial()
    {
        // Tutorial loads start the ad cooldown and skip the fake ad load, for this load only.
        ShowAdvertisement = false;

        DOTween.KillAll();
        asyncOperators.Clear();
        Singleton<LoadingScreen>.Instance.SetAdCooldown();
        asyncOperators.Add(SceneManager.LoadSceneAsync(missionMap, LoadSceneMode.Single));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Tutorial", LoadSceneMode.Additive));

        StartCoroutine(ProcessSceneLoading());
    }

    public void LoadGameplayTutorial(int tutorialMission)
    {
        ShowAdvertisement = false;

        DOTween.KillAll();
        asyncOperators.Clear();
        Singleton<LoadingScreen>.Instance.SetAdCooldown();
        asyncOperators.Add(SceneManager.LoadSceneAsync("Battlemap_Islands", LoadSceneMode.Single));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));

        // Tutorial mission scenes are numbered: tutorialMission 2 loads MissionTutorial2.
        asyncOperators.Add(SceneManager.LoadSceneAsync("MissionTutorial" + tutorialMission, LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Tutorial", LoadSceneMode.Additive));

        StartCoroutine(ProcessSceneLoading());
    }

    public void LoadHubTutorial()
    {
        ShowAdvertisement = false;

        DOTween.KillAll();
        asyncOperators.Clear();
        Singleton<LoadingScreen>.Instance.SetAdCooldown();
        asyncOperators.Add(SceneManager.LoadSceneAsync("Hub", LoadSceneMode.Single));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Tutorial", LoadSceneMode.Additive));

        StartCoroutine(ProcessSceneLoading());
    }

    public void LoadMatchMaker()
    {
        // Skips the fake ad load but, unlike the tutorial loaders, starts no ad cooldown.
        ShowAdvertisement = false;

        DOTween.KillAll();
        asyncOperators.Clear();
        asyncOperators.Add(SceneManager.LoadSceneAsync("MatchMaker", LoadSceneMode.Single));

        StartCoroutine(ProcessSceneLoading());
    }

    private void EventManager_LoadNextMission()
    {
        // The unloads run first, while lastCampaign still names the old environment. LoadScenes
        // then picks a new environment and overwrites it.
        UnloadBaseScenes();
        UnloadEndless();
        UnloadMissionScenes(CurrentMission, CurrentCampaign);

        CurrentMission++;
        // The campaign is derived from the new mission number, so any value set earlier through
        // SetCampaign is replaced here.
        CurrentCampaign = GetCampaign(CurrentMission);

        LoadScenes();
    }

    private int GetCampaign(int mission)
    {
        // Maps missions 1-3 to campaign 1, 4-8 to 2, 9-13 to 3, 14-18 to 4, and 19 or higher to 5.
        // For example, mission 8 gives 2 and mission 9 gives 3; zero or negatives give 1.
        if (mission < 4) return 1;
        else if (mission < 9) return 2;
        else if (mission < 14) return 3;
        else if (mission < 19) return 4;
        else return 5;
    }

    private IEnumerator ProcessSceneLoading()
    {
        // Read once before loading starts, so a change while scenes load does not affect this
        // load's ad decision.
        bool canShowAd = Account.Instance.CanShowAd;
        LoadingScreen.Instance.ShowLoadingScreen();

        // Waits one frame after showing the loading screen before raising EventManager.LoadScene
        // and polling.
        yield return null;

        EventManager.LoadScene();

        while (asyncOperators.Count > 0)
        {
            // Walking backwards keeps RemoveAt from shifting an unchecked operation into an index
            // already passed.
            for (int i = asyncOperators.Count - 1; i >= 0; i--)
            {
                if (asyncOperators[i].isDone) asyncOperators.RemoveAt(i);
            }
            yield return null;
        }

        // Both the account and this load must allow an ad for LoadFake to run; otherwise the
        // screen is simply hidden.
        if (canShowAd && ShowAdvertisement)
        {
            LoadingScreen.Instance.LoadFake();
        }
        else
        {
            LoadingScreen.Instance.HideLoadingScreen();
        }

        // Reset so suppression by a tutorial or match-maker load lasts only that one load.
        ShowAdvertisement = true;

        if (OnDoneHandler != null) OnDoneHandler();
    }

    private void EventManager_RestartMission()
    {
        // CurrentMission is not advanced, but for non-story missions GetSceneNames still picks a
        // new environment that differs from the last.
        UnloadBaseScenes();
        UnloadEndless();
        UnloadMissionScenes(CurrentMission, CurrentCampaign);

        LoadScenes();
    }

    private void EventManager_RestartEndless()
    {
        // Restarts endless mode by unloading the overlays and reopening everything LoadEndless
        // loads.
        UnloadBaseScenes();
        UnloadEndless();

        LoadEndless();
    }

    private void EventManager_LoadMenu()
    {
        // Loads Hub plus the current story quest's hub overlay, under the same conditions as the
        // mission map; this path does not kill tweens.
        asyncOperators.Clear();
        asyncOperators.Add(SceneManager.LoadSceneAsync("Hub", LoadSceneMode.Single));
        if (QuestManager.StoryQuest != null && QuestManager.StoryQuest.QuestType != QuestType.ReachLevel)
        {
            if (Account.Instance.CurrentStoryQuestIndex < Database.Instance.StoryQuestline.StoryQuestLineProperties.Length)
            {
                StoryQuestProperties storyQuestProperties = Database.Instance.StoryQuestline.StoryQuestLineProperties[Account.Instance.CurrentStoryQuestIndex];
                if (!string.IsNullOrEmpty(storyQuestProperties.HubSceneName))
                {
                    asyncOperators.Add(SceneManager.LoadSceneAsync(storyQuestProperties.HubSceneName, LoadSceneMode.Additive));
                }
            }
        }

        StartCoroutine(ProcessSceneLoading());
    }

    public string GetCurrentScene()
    {
        return SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Remote-configurable scene entry; once validated, curScene holds OnActiveSceneName, and until
    /// then it stays empty.
    /// </summary>
    [System.Serializable]
    public class DynamicScene : RemoteConfigObject
    {
        public string OnActiveSceneName;

        [HideInInspector]
        public string curScene = string.Empty;

        public override void OnValidate(System.Action<object> callback = null, System.Action disabledCallback = null)
        {
            base.OnValidate(callback);
        }

        protected override void Validated()
        {
            curScene = OnActiveSceneName;
        }
    }
}
