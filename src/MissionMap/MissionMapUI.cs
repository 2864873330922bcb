/*
 * Drives the mission map's pop-up menus. It listens to MissionMapEvents for entering a settlement,
 * hub or treasure spot, showing a main or story quest, or starting combat, and opens the matching
 * panel. The settlement and port panels are built once in Awake under one menu root and are then
 * only toggled. The combat, quest and treasure dialogs are serialized references whose accept and
 * decline callbacks lead either to a scene load or back to the map. Every opening handler calls
 * MissionMapEvents.OpenMenu, while the close button and the decline callbacks call CloseMenu.
 */
using static Database;
using DG.Tweening;
using DYP;
using GameSparks.Api.Responses;
using UnityEngine;
using WelbeVel;
using WelbeVel.Hub;
using WelbeVel.UI;

namespace MissionMap
{
	public class MissionMapUI : MonoBehaviour
	{
		[SerializeField] private RectTransform UIMenuRoot = null;
		[SerializeField] private WelbeVel.Hub.ShopMenuUI ShopMenu = null;
		[SerializeField] private RectTransform UIMenuParent = null;
		[SerializeField] private GameObject SettlementUIPrefab = null, PortUIPrefab = null, QuestUIPrefab = null;
		private SettlementUI settlementUI = null;
		private PortUI portUI = null;

		private DOTweenAnimation shopMenuTween = null;

		[SerializeField] private EngageCombatUI engageCombatUI = null;
		[SerializeField] private StartMainQuestUI mainQuestUI = null;
		[SerializeField] private MissionMapHiddenTreasureUI hiddenTreasureUI = null;

		private QuestPage[] questPages = null;
		private int pageCount;

		[SerializeField] private UIButton closeMenuButton = null;

		/// <summary>
		/// Holds the settlement whose menu is open and is reset to LocationID.None when the menu
		/// closes.
		/// </summary>
		private LocationID currentSettlement = default(LocationID);

		public UIButton CloseMenuButton { get { return closeMenuButton; } }

		/// <summary>
		/// These subscriptions mirror OnDisable one for one, so a disabled UI receives no map
		/// events. All three serialized dialogs are dereferenced here and must be assigned.
		/// Declining a treasure mission reuses OnEscapeCombat.
		/// </summary>
		private void OnEnable()
		{
			MissionMapEvents.OnEnterSettlement += OnEnterSettlement;
			MissionMapEvents.OnEnterHub += OnEnterHub;
			MissionMapEvents.OnShowMainQuest += OnShowMainQuest;
			MissionMapEvents.OnShowStoryQuest += OnShowStoryQuest;
			MissionMapEvents.OnStartCombat += OnStartCombat;
			MissionMapEvents.OnEnterTreasureLocation += OnEnterTreasureLocation;

			engageCombatUI.OnEngageCombat += OnEngageCombat;
			engageCombatUI.OnEscapeCombat += OnEscapeCombat;

			mainQuestUI.OnEngageCombat += OnEngageCombat;
			mainQuestUI.OnEscapeCombat += OnEscapeCombat;

			hiddenTreasureUI.OnAcceptMission += OnAcceptTreasureMission;
			hiddenTreasureUI.OnDeclineMission += OnEscapeCombat;
		}

		private void OnDisable()
		{
			MissionMapEvents.OnEnterSettlement -= OnEnterSettlement;
			MissionMapEvents.OnEnterHub -= OnEnterHub;
			MissionMapEvents.OnShowMainQuest -= OnShowMainQuest;
			MissionMapEvents.OnShowStoryQuest -= OnShowStoryQuest;
			MissionMapEvents.OnStartCombat -= OnStartCombat;
			MissionMapEvents.OnEnterTreasureLocation -= OnEnterTreasureLocation;

			engageCombatUI.OnEngageCombat -= OnEngageCombat;
			engageCombatUI.OnEscapeCombat -= OnEscapeCombat;

			mainQuestUI.OnEngageCombat -= OnEngageCombat;
			mainQuestUI.OnEscapeCombat -= OnEscapeCombat;

			hiddenTreasureUI.OnAcceptMission -= OnAcceptTreasureMission;
			hiddenTreasureUI.OnDeclineMission -= OnEscapeCombat;
		}

		private void Awake()
		{
			// Quest data is initialised before the settlement prefab and its quest pages are
			// created below.
			QuestManager.Initialise();

			closeMenuButton.onClick.AddListener(OnMenuCloseButton);

			UIMenuRoot.gameObject.SetActive(false);

			ShopMenu.gameObject.SetActive(true);
			// Existing listeners are removed first, so the shop's close button runs only this
			// class's close handler.
			ShopMenu.CloseButton.onClick.RemoveAllListeners();
			ShopMenu.CloseButton.onClick.AddListener(OnMenuCloseButton);
			shopMenuTween = ShopMenu.GetComponent<DOTweenAnimation>();

			settlementUI = Instantiate(SettlementUIPrefab, UIMenuParent, false).GetComponent<SettlementUI>();
			settlementUI.gameObject.SetActive(false);
			// The true argument includes inactive children, which is needed because the settlement
			// UI was deactivated on the line above. The count is cached for the loop in
			// OnEnterSettlement.
			questPages = settlementUI.GetComponentsInChildren<QuestPage>(true);
			pageCount = questPages.Length;

			portUI = Instantiate(PortUIPrefab, UIMenuParent, false).GetComponent<PortUI>();
			portUI.gameObject.SetActive(false);
			portUI.ButtonEnterPort.onClick.AddListener(OnReturnToPort);
		}

		private void ShowMenu()
		{
			UIMenuRoot.gameObject.SetActive(true);

			// Rewinding before playing restarts the shop tween from its beginning on every
			// opening, even if it already finished an earlier time.
			shopMenuTween.DORewind();
			shopMenuTween.DOPlayForward();

			// Registers the close handler under key 9. OnMenuCloseButton unregisters the same key,
			// so the two must stay in step.
			Singleton<EscapeHandler>.Instance.Register(9, OnMenuCloseButton);
		}

		private void OnEnterSettlement(LocationID settlement, ShopData shopData)
		{
			int level = 0;
			int experience = RewardManager.GetExperienceFromQuestLevel(level);
			InventoryItem item = RewardManager.GetQuestRequirement(experience);

			currentSettlement = settlement;

			ShowMenu();

			// Every quest page is handed the entered settlement and its shop data on each visit,
			// so the pages show that settlement rather than the previous one.
			settlementUI.gameObject.SetActive(true);
			for (int i = 0; i < pageCount; i++)
			{
				questPages[i].SetLocationID(settlement, shopData);
			}

			MissionMapEvents.OpenMenu();
		}

		private void OnEnterHub()
		{
			ShowMenu();

			portUI.gameObject.SetActive(true);

			MissionMapEvents.OpenMenu();
		}

		/// <summary>
		/// Hides the root and both panels whichever one was shown, so one handler serves
		/// settlements and the hub. It is bound to the menu close button, the shop close button and
		/// the escape handler.
		/// </summary>
		public void OnMenuCloseButton()
		{
			currentSettlement = LocationID.None;

			if (UIMenuRoot != null)
				UIMenuRoot.gameObject.SetActive(false);

			if (settlementUI != null)
				settlementUI.gameObject.SetActive(false);

			if (portUI != null)
				portUI.gameObject.SetActive(false);


			MissionMapEvents.CloseMenu();

			Singleton<EscapeHandler>.Instance.UnRegister(9);
		}
		
		private void OnReturnToPort()
		{
			// The time scale is set back to 1 before leaving the map scene, as OnEngageCombat and
			// OnAcceptTreasureMission also do.
			EventManager.ChangeTimeScale(1f, true);
			Singleton<LoadInScenes>.Instance.LoadMenu();
		}

		private void OnStartCombat(Transform ship)
		{
			engageCombatUI.StartCombat(ship);

			MissionMapEvents.OpenMenu();
		}

		private void OnShowMainQuest()
		{
			mainQuestUI.ShowMainMission();

			MissionMapEvents.OpenMenu();
		}

		private void OnShowStoryQuest()
		{
			mainQuestUI.ShowStoryMission();

			MissionMapEvents.OpenMenu();
		}

		private void OnEnterTreasureLocation()
		{
			hiddenTreasureUI.ShowMainMission();

			MissionMapEvents.OpenMenu();
		}
		
		private void OnEngageCombat()
		{
			EventManager.ChangeTimeScale(1f, true);
			Singleton<LoadInScenes>.Instance.LoadGameplay();
		}

		private void OnAcceptTreasureMission()
		{
			// A treasure run has no enemy, so CurrentEnemy is cleared. The ship's pose comes from
			// the PlayerMapShip handler that returns its transform, and it is saved so
			// PlayerMapShip.Awake can restore it when LocationSet is true.
			PlayerData.CurrentEnemy = null;

			Transform player = MissionMapEvents.RequestPlayer();
			PlayerData.MapLocation = player.position;
			PlayerData.MapRotation = player.eulerAngles;

			EventManager.ChangeTimeScale(1f, true);
			Singleton<LoadInScenes>.Instance.LoadTreasureGameplay();
		}

		/// <summary>
		/// Shared by the escape choice of both combat dialogs and the treasure decline. It only
		/// closes the menu and leaves the ship on the map.
		/// </summary>
		private void OnEscapeCombat()
		{
			MissionMapEvents.CloseMenu();
		}
	}
}
