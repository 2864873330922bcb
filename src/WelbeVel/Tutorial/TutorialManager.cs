/*
 * Runs the tutorial as a chain of numbered chapters, saving progress to PlayerPrefs under
 * "TutorialIndex". On Start it reads the saved chapter and opens the menu at that same position in
 * Menus, so menu order and chapter numbers must match. Each Complete method stores the next
 * chapter number before asking LoadInScenes for the next scene, so a reload resumes at the
 * following menu. The Set, Give and Hide methods prepare the current scene by removing the
 * DailyRewards menu, hiding map ships and locations, and topping up lumber and ammo. NextChapter
 * raises a static event, and TutorialUI.HideAllTutorials stays true until OnDestroy.
 */
using MissionMap;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.UI;
using UnityEngine.UI;
using WelbeVel.Hub;

namespace WelbeVel.Tutorial
{
    /// <summary>
    /// Manages different steps in the tutorial mode. Should be placed in the tutorial scene.
    /// </summary>
    public class TutorialManager : TutorialMenuManager 
	{
        /// <summary>
        /// Chapter number, from 0 up to 7 as set by the Complete methods; Start also uses it as a
        /// menu index.
        /// </summary>
        private int curIndex;
        /// <summary>
        /// Static, so triggers and ContinueTutorial can advance the tutorial without holding a
        /// reference to the manager.
        /// </summary>
        public static event EventManager.Event OnNextChapter;
        private InputManager im;
        private MissionMap.MissionMap missionMap;
        private MissionMap.MapLocation[] locations;

        /// <summary>
        /// Found lazily and cached; the !im test is Unity's destroyed-object check, so a destroyed
        /// InputManager is looked up again.
        /// </summary>
        InputManager inputManager
        {
            get { if (!im) im = FindObjectOfType<InputManager>(); return im; }
        }


        // Use this for initialization
        protected override void Start () 
		{
            base.Start();
            AnalyticsManager.IsTutorial = true;
            AnalyticsManager.CreateEvent("Tutorial", "Tutorial start");

            // Check if we are on the right index.
            curIndex = PlayerPrefs.GetInt("TutorialIndex", 0);
            // base.Start has already opened StartupMenu. OpenMenu(int) returns early when the
            // saved index lies outside Menus or is already current.
            OpenMenu(curIndex);
            // Regular tutorial popups stay hidden while this manager exists; OnDestroy turns them
            // back on.
            TutorialUI.HideAllTutorials = true;
        }

        void SaveTutorialIndex()
        {
            // Read back by Start, so the next session resumes at this chapter.
            PlayerPrefs.SetInt("TutorialIndex", curIndex);
        }

        public static void NextChapter()
        {
            // With no subscribers this does nothing.
            if (OnNextChapter != null)
                OnNextChapter();
        }


        public void SetSpeedToZero()
        {
        }

        /// <summary>
        /// Paired with AnalyticsEnd through the same ID text.
        /// </summary>
        public void AnalyticsStart(string ID)
        {
            AnalyticsManager.CreateEvent("Tutorial", "Start " + ID);
        }

        public void AnalyticsEnd(string ID)
        {
            AnalyticsManager.CreateEvent("Tutorial", "Complete " + ID);
        }


        /// <summary>
        /// First step in tutorial.
        /// Tutorial chain: SetMapScreen -> CompleteMapScreen -> 
        /// </summary>
        public void SetMapScreen()
        {
            // A MissionMap must be loaded, or the next line throws. The found map is cached for
            // SetSettlements.
            missionMap = FindObjectOfType<MissionMap.MissionMap>();
            missionMap.gameObject.SetActive(false);

            MenuManager menuManager = MenuManager.Instance;
            if (menuManager == null)
                menuManager = FindObjectOfType<MenuManager>();

            // Array.Find returns null when no menu has this Id, so the DailyRewards entry must
            // exist. Its object is destroyed, not just hidden.
            MenuInfo menu = Array.Find(menuManager.Menus, x => x.Id == "DailyRewards");
            Destroy(menu.MenuRect.gameObject);
        }

        public void CompleteMapScreen()
        {
            Debug.Log("Load Gameplay!");
            // Chapter 1 is the first gameplay scene.
            curIndex = 1;
            SaveTutorialIndex();

            // The first gameplay tutorial takes argument 0 here and 1 in CompleteEngage.
            Singleton<LoadInScenes>.Instance.LoadGameplayTutorial(0);
        }

        public void GenerateEnemyData()
        {
            // Replaces the enemy for the next fight with tutorial settings applied by SetTutorial.
            PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(1);
            PlayerData.CurrentEnemy.SetTutorial();
        }

        public void CompleteGameplay()
        {
            Debug.Log("Load map!");
            curIndex = 2;
            SaveTutorialIndex();

            Singleton<LoadInScenes>.Instance.LoadMissionMapTutorial();
        }

        public void SetSettlements()
        {
            MenuManager menuManager = MenuManager.Instance;
            if (menuManager == null)
                menuManager = FindObjectOfType<MenuManager>();

            MenuInfo menu = Array.Find(menuManager.Menus, x => x.Id == "DailyRewards");
            Destroy(menu.MenuRect.gameObject);

            if (!missionMap)
                missionMap = FindObjectOfType<MissionMap.MissionMap>();

            // Stops spawning first so the ships hidden below are not replaced by new ones.
            missionMap.StopSpawning();

            MapShip[] ships = FindObjectsOfType<MapShip>();
            for (int i = 0; i < ships.Length; i++)
            {
                ships[i].gameObject.SetActive(false);
            }

            // Searches again when the list was never filled or any cached location was destroyed,
            // for example after a scene reload.
            if (locations == null || Array.Exists(locations, x => !x))
                locations = FindObjectsOfType<MapLocation>();
            for (int i = 0; i < locations.Length; i++)
            {
                MapLocation location = locations[i];
                // Only Clarence Town stays visible.
                if(location.LocationID != LocationID.Settlement_ClarenceTown)
                    location.gameObject.SetActive(false);
            }

            float lumber = InventoryBehaviour.GetInventoryAmount(Account.Instance.ShipInventory.Property, ItemType.Lumber);
            // Tops lumber up to exactly 5: holding 3 adds 2, and holding 7 adds nothing.
            if (lumber < 5)
            {
                Account.Instance.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 5 - lumber));
            }

            Quest[] quests = QuestManager.GetQuestsByLocationID(LocationID.Settlement_ClarenceTown);
            // A quest is created only when Clarence Town has none, so calling this step again does
            // not duplicate it.
            if (quests == null || quests.Length == 0)
                QuestManager.CreateQuest(QuestType.Deliver, ItemType.Lumber, LocationID.Settlement_ClarenceTown, 5, 160, ItemType.None, 0, InventoryType.ShipInventory);
        }

        public void SetHub()
        {
            // Uses the cached list as is, so SetSettlements or HideSettlements must have filled it
            // first or this throws.
            for (int i = 0; i < locations.Length; i++)
            {
                MapLocation location = locations[i];
                if (location.LocationID == LocationID.Hub)
                    location.gameObject.SetActive(true);
                else
                    location.gameObject.SetActive(false);
            }
        }
        
        public void CompleteAndLoadHub()
        {
            Debug.Log("Load Hub!");
            curIndex = 3;
            SaveTutorialIndex();
            Singleton<LoadInScenes>.Instance.LoadHubTutorial();
        }

        public void InitializeHub()
        {
            MenuManager menuManager = MenuManager.Instance;
            if (menuManager == null)
                menuManager = FindObjectOfType<MenuManager>();

            MenuInfo menu = Array.Find(menuManager.Menus, x => x.Id == "DailyRewards");
            Destroy(menu.MenuRect.gameObject);
        }

        public void CompleteHub()
        {
            curIndex = 4;
            SaveTutorialIndex();

            Singleton<LoadInScenes>.Instance.LoadMissionMapTutorial();
        }

        public void HideSettlements()
        {
            if (locations == null || Array.Exists(locations, x => !x))
                locations = FindObjectsOfType<MapLocation>();
            for (int i = 0; i < locations.Length; i++)
            {
                MapLocation location = locations[i];
                location.gameObject.SetActive(false);
            }
        }

        public void CompleteEngage()
        {
            curIndex = 5;
            SaveTutorialIndex();

            Singleton<LoadInScenes>.Instance.LoadGameplayTutorial(1);
        }

        public void GiveChainShotAmmo()
        {
            // Both special ammo counts are set to -1, then AmmoTypes is asked to read the amounts
            // again; ResetChainShotAmmo sets them back to 0.
            Account.Instance.AmmoAmounts.Property[ProjectileType.Chain] = -1;
            Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball] = -1;
            FindObjectOfType<AmmoTypes>().RequestAmmoAmounts();
        }

        public void ResetChainShotAmmo()
        {
            Account.Instance.AmmoAmounts.Property[ProjectileType.Chain] = 0;
            Account.Instance.AmmoAmounts.Property[ProjectileType.Fireball] = 0;
        }

        public void CompleteSpecialAmmoAndLoadHub()
        {
            curIndex = 6;
            SaveTutorialIndex();

            Singleton<LoadInScenes>.Instance.LoadHubTutorial();
        }

        public void GiveCargo()
        {
            float lumber = InventoryBehaviour.GetInventoryAmount(Account.Instance.ShipInventory.Property, ItemType.Lumber);
            // Tops lumber up to 9: holding 4 adds 5.
            if (lumber < 9)
            {
                Account.Instance.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 9 - lumber));
            }
        }

        public void OpenFirstMates()
        {
            UISwitchMenu switchMenu = FindObjectOfType<UISwitchMenu>();
            switchMenu.SelectedIndex = 1;
        }

        public void CompleteTutorial()
        {
            curIndex = 7;
            SaveTutorialIndex();

            // Unloading the Tutorial scene destroys this manager, which runs OnDestroy.
            GUIInputController.Instance.TurnOnByName("Hub/Buttons/Set Sail");
            SceneManager.UnloadSceneAsync("Tutorial");

            AnalyticsManager.CreateEvent("Tutorial", "Tutorial complete");
            AnalyticsManager.IsTutorial = false;
        }

        protected override void OnDestroy()
        {
            // The base restores the saved time scale, then regular tutorial popups are shown
            // again.
            base.OnDestroy();
            TutorialUI.HideAllTutorials = false;
        }
    }
}
