/*
 * Applies the result of a battle against PlayerData.CurrentEnemy to the account when the screen is
 * enabled. On a win it adds the gold reward, moves the obtained loot into the ship inventory, and
 * advances quests, experience and analytics. On a loss it logs the failure, may send early story
 * quests straight back to the mission map, and lowers dynamic difficulty. It then fills the
 * currency and loot views, stores a new health modifier, removes lost crew, saves the player and
 * calls ChangeTimeScale with 0. The reward-video buttons hand a callback to VideoAdHandler that
 * doubles the gold or leaves for the menu, and tweens from the bar and pulse helpers are kept in
 * _tweenPool so KillAllTweens can stop them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WelbeVel;
using System;
using System.Collections.Generic;
using WelbeVel.Analytics;

public class MissionFinishUI : MonoBehaviour
{
	public enum eFailType
	{
		Failed,
		Complete
	}
	[Space]
	public eFailType FailType;

	[Serializable]
	public class StatsBar
	{
		public Text CashText;
		public Transform CashObject;
		public Text GoldText;
		public Transform GoldObject;
		public CanvasGroup CanvasGroup;
		[HideInInspector]
		public float CurrentCashCount;
		[HideInInspector]
		public float CurrentGoldCount;
	}

	[Space]
	public WelbeVel.UI.UIButton RewardVideo;
	public GameObject RewardVideoDisabled;
	public GameObject MissionStats;
	public StatsBar CurrentCurrency;
	public StatsBar Reward;
	public StatsBar CrewLost;
	[Header("Produce")]
	public GameObject SlotPrefab;
	public Transform Container;
	public GameObject LootBar;

	/// <summary>
	/// Enemy this screen reports on; null means no enemy was set, and then no rewards, quests or
	/// difficulty changes are applied.
	/// </summary>
	private MissionMap.EnemyShipData curData;
	/// <summary>
	/// Loot fetched on a win and read again by SetEndScreenResult to build slots, so OnEnable must
	/// fill it before that call.
	/// </summary>
	private InventoryItem[] rewards;
	private List<InventorySlot> slots;

	protected List<Tween> _tweenPool = new List<Tween>();
	public float Speed = 1f;
	public int GoldReward = 2;
	
	void OnEnable()
	{
		var account = Singleton<Account>.Instance;

		curData = PlayerData.CurrentEnemy;
		
		if (curData != null)
		{
			// If we won
			if (FailType == eFailType.Complete)
			{
				// Fetched before any account change, so the same array that is granted below is
				// the one displayed.
				rewards = EventManager.RequestObtainedLoot();
				
				if (curData.GoldReward != null)
				{
					account.HardCurrency += (int)curData.GoldReward.Amount;
				}
				
				if (rewards != null)
				{
					// Give player the rewards
					for (int i = 0; i < rewards.Length; ++i)
					{
						account.AddInventoryItem(InventoryType.ShipInventory, rewards[i]);
					}
				}
				
				// Progress quest
				QuestManager.HandleProgression(curData.Faction, 1);
				
				// Save completed progress for analytics
				AnalyticsManager.CreateEvent("Combat Complete", "Level " + curData.Level);
				
				// Complete/Progress quests
				if (curData.IsMainQuest)
				{
					// Save the quest completion
					AnalyticsManager.CreateEvent("Quests", "Completed Main Quest " + account.CurrentMainQuestIndex);
					
					// Give the main quest treasure map
					account.ActiveTreasureMaps.Property.Add((TreasureID)account.CurrentMainQuestIndex);
					
					// The index is logged and turned into a treasure ID before this increment, so
					// both refer to the quest just finished.
					account.CurrentMainQuestIndex++;
					
					HubEvents.QuestCompleted();
					
					// Set the Exp gain
					account.GainExperience((int)QuestManager.MainQuest.Experience);
					
					// Ready the player to accept a new main quest
					SecurePlayerPrefs.SetInt("AcceptedMainQuest", 0);
					
					QuestManager.ClearMainQuest();
				}
				else if (curData.IsStoryQuest)
				{
					// Save the quest completion
					AnalyticsManager.CreateEvent("Quests", "Completed Story Quest " + account.CurrentStoryQuestIndex);
					
					account.CurrentStoryQuestIndex++;
					// Set the Exp gain
					account.GainExperience((int)QuestManager.StoryQuest.Experience);
					
					HubEvents.QuestCompleted();
					
					// Check if the completion of the current quest signals the next story quest
					QuestManager.CheckStoryQuest();
				}
				else
				{
					// RateScreen shows its prompt once this counter reaches 3, so the third
					// ordinary win triggers it.
					PlayerPrefs.SetInt("AskToRate",PlayerPrefs.GetInt("AskToRate", 0)+1);
					account.GainExperience(curData.Experience);
					// Each ordinary win raises difficulty by a third: three wins add 1, and an
					// ordinary loss takes a third back.
					account.DynamicDifficulty += (1f/3f);
				}
			}
			else
			{
				AnalyticsManager.CreateEvent("Combat Failed", "Level " + curData.Level);
				
				// If we lost and are in a story quest
				if (curData.IsStoryQuest)
				{
					// For the first three story quests a loss returns here, so none of the
					// currency display, health, crew or time-scale steps below run.
					if (QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest1 ||
					    QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest2 ||
					    QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest3)
					{
						LoadInScenes.Instance.LoadMissionMap();
						return;
					}
				}
				
				// Dont get weaker when you lose
				if (!curData.IsMainQuest)
				{
					account.DynamicDifficulty -= (1f/3f);
				}
			}
		}
		
		// Shown after the win branch has added gold, so the total already includes this battle's
		// reward.
		CurrentCurrency.CashText.text = account.HardCurrency.ToString();
		CurrentCurrency.CurrentCashCount = account.HardCurrency;
		
		CurrentCurrency.GoldText.text = account.IAPCurrency.ToString();
		CurrentCurrency.CurrentGoldCount = account.IAPCurrency;

		SetEndScreenResult();
		
		var playerHealth = FindObjectOfType<PlayerHealth>();
		// Read before SetHealthModifier overwrites the modifier, so this is health now minus the
		// value stored before the battle, e.g. 0.6 - 1.0 = -0.4.
		var currentHealth = playerHealth.CurrentHealth01 - PlayerData.GetHealthModifier();
		
		// If we lost set the healthmodifier to low
		if (FailType == eFailType.Failed)
		{
			// A loss always stores 0.1, whatever health was left.
			PlayerData.SetHealthModifier(0.1f);
		}
		else
		{
			PlayerData.SetHealthModifier(playerHealth.CurrentHealth01);
		}
		
		var player = GameManager.Instance.Player.GetComponent<Player>();

		float maxCrew = player.MaxCrew;
		// PlayerData.GetHealthModifier() = the healthbar after battle;
		var calculateLostCrew = Mathf.Min(-(player.MaxCrew * (currentHealth / 4f)), player.ShipSaveStats.CurrentCrew);
		// The cast truncates, so 2.9 becomes 2.
		var lostCrew = (int) calculateLostCrew;
		
		player.ShipSaveStats.CurrentCrew -= lostCrew;
		player.Save();
		
		CrewLost.CashText.text = lostCrew.ToString();
		
		// The bar and pulse tweens call SetUpdate(true), which lets DOTween run them while the
		// time scale is zero.
		EventManager.ChangeTimeScale(0f, true);

		AnalyticsManager.CreateScreen("End Result");
	}

	protected void Awake()
	{
		// RewardVideo may be unassigned; then no ad button is wired.
		if (RewardVideo != null)
		{
			RewardVideo.onClick.AddListener(OnClick);
		}
	}

	protected virtual void SetEndScreenResult()
	{
		// fill end screen with reward/exp etc
		switch (FailType)
		{
		case eFailType.Complete:
			// Destroy mission stats if we came from endless mode
			if (curData == null)
			{
				if (MissionStats != null)
				{
					MissionStats.SetActive(false);
				}
			}
			else
			{
				// Only the gold reward is shown in the reward bar; it is not animated here.
				if (curData.GoldReward != null)
				{
					// Set animated Cash reward
					Reward.CashText.text = "+" + curData.GoldReward.Amount.ToString();
					Reward.CurrentGoldCount = curData.GoldReward.Amount;
				}
			}
			
			// Check loot
			if (rewards != null)
			{
				var rewardCount = rewards.Length;
				for (int i = 0; i < rewardCount; ++i)
				{
					// Empty items get no slot, but LootBar below is shown whenever the array has
					// any entries, even if all of them are None.
					if (rewards[i].Type == ItemType.None)
					{
						continue;
					}
					
					var slotTransform = Instantiate (SlotPrefab).transform;
					slotTransform.SetParent(Container);
					// Reset after reparenting, because SetParent keeps the world scale and would
					// otherwise shrink or grow the slot under a scaled canvas.
					slotTransform.localScale = Vector3.one;
					
					var inventorySlot = slotTransform.GetComponent<InventorySlot>();
					inventorySlot.Initialize(rewards[i], 0);
				}
				
				LootBar.SetActive(rewardCount > 0);
			}
			else
			{
				LootBar.SetActive(false);
			}
			
			break;
		case eFailType.Failed:
			// Destroy reward summary from endscreen
			if (LootBar != null)
			{
				LootBar.SetActive(false);
			}

			break;
		}
	}
	
	/// <summary>
	/// Counts the bar's cash and gold texts from their stored current values to the targets over
	/// Speed seconds after delay. Each frame writes the value back, so a later call continues from
	/// where this one stopped. For example, 0 to 150 shows "+ 0" rising to "+ 150". invert only
	/// changes the cash prefix to "- ", and fade sets the alpha to 0 and fades it to 1 over half a
	/// second.
	/// </summary>
	protected void SetBarStats(StatsBar statsBar, float delay, float cash = 0, float gold = 0, bool invert = false, bool fade = true)
	{
		Tween tween;
		
		if (statsBar.CashText != null)
		{
			tween = DOVirtual.Float(statsBar.CurrentCashCount, cash, Speed, (a) =>
			                        {
				statsBar.CurrentCashCount = a;

				statsBar.CashText.text = (invert ? "- " : "+ ") + Mathf.Round(a).ToString();
			});
			_tweenPool.Add(tween);
			tween.SetUpdate(true);
			tween.SetDelay(delay);
		}
		
		if (statsBar.GoldText != null)
		{
			tween = DOVirtual.Float(statsBar.CurrentGoldCount, gold, Speed, (a) =>
			                        {
				statsBar.CurrentGoldCount = a;
				
				statsBar.GoldText.text = "+ " + Mathf.Round(a).ToString();
			});
			tween.SetUpdate(true);
			tween.SetDelay(delay);
			_tweenPool.Add(tween);
		}
		
		if (statsBar.CanvasGroup != null && fade)
		{
			statsBar.CanvasGroup.alpha = 0f;
			statsBar.CanvasGroup.DOFade(1f, 0.5f).SetDelay(delay).SetUpdate(true);
		}
	}

	/// <summary>
	/// Skips a value that already equals the stored count. Otherwise it shows the stored count at
	/// once and switches to the new value when the punch starts after delay. The parameter hides
	/// the CurrentCurrency field of the same name.
	/// </summary>
	protected void PulseEffect(StatsBar CurrentCurrency, int newCashCurrency, int newGoldCurrency, float delay)
	{
		if (CurrentCurrency.CashObject != null && newCashCurrency != CurrentCurrency.CurrentCashCount)
		{
			if (CurrentCurrency.CashText != null)
			{
				CurrentCurrency.CashText.text = CurrentCurrency.CurrentCashCount.ToString();

			}
			var punchTween = CurrentCurrency.CashObject.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.6f, 5, 1).SetDelay(delay).SetUpdate(true).OnStart(() =>
			                                                                           {

				if (CurrentCurrency.CashText != null)
				{

					CurrentCurrency.CashText.text = newCashCurrency.ToString();
				}
			});
			_tweenPool.Add(punchTween);
			
		}
		
		if (CurrentCurrency.GoldObject != null && newGoldCurrency != CurrentCurrency.CurrentGoldCount)
		{

			if (CurrentCurrency.GoldText != null)
			{

				// Before the punch, gold shows with a "+" prefix; the value set when it starts has
				// none.
				CurrentCurrency.GoldText.text = "+" + CurrentCurrency.CurrentGoldCount.ToString();
			}
			var punchTween = CurrentCurrency.GoldObject.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.6f, 5, 1).SetDelay(delay).SetUpdate(true).OnStart(() =>
			                                                                           {

				if (CurrentCurrency.GoldText != null)
				{

					CurrentCurrency.GoldText.text = newGoldCurrency.ToString();
				}
			});
			_tweenPool.Add(punchTween);
		}
	}

	protected void OnClick()
	{
		AnalyticsManager.CreateEvent("VideoRewards", "Watch Double Reward after Win");
		// RewardVideoComplete runs only through the ad handler's callback.
		VideoAdHandler.Instance.ShowRewardVideo(RewardVideoComplete);
	}

	public void KillAllTweens()
	{
		foreach (var id in _tweenPool)
		{
			if (id != null)
			{

				id.Kill();
			}
		}

		_tweenPool.Clear();
		
	}

	/// <summary>
	/// Assumes the win branch already added the gold once. Adding it again and showing Amount × 2
	/// reflects the doubled total, and disabling the button keeps it from being claimed twice.
	/// </summary>
	protected virtual void RewardVideoComplete()
	{
		var account = Singleton<Account>.Instance;
		// Adds the gold reward a second time, so the screen shows it doubled.
		if (curData != null && curData.GoldReward != null)
		{
			Singleton<Account>.Instance.HardCurrency += (int)curData.GoldReward.Amount;
			Reward.CashText.text = (curData.GoldReward.Amount * 2).ToString();
		}
		
		CurrentCurrency.CashText.text = account.HardCurrency.ToString();
		CurrentCurrency.CurrentCashCount = account.HardCurrency;

		RewardVideo.Interactable = false;
		RewardVideoDisabled.SetActive(true);
		
		// Reset Ad
		LoadInScenes.Instance.ShowAdvertisement = false;

		AnalyticsManager.CreateEvent("VideoRewards", "Complete Double Reward after Win");
	}

	// Reward video for fast travel to port
	public void OnPortClick()
	{
		AnalyticsManager.CreateEvent("VideoRewards", "Watch Fast Travel");
		VideoAdHandler.Instance.ShowRewardVideo(GoToPortKeepItems);
	}

	/// <summary>
	/// After a death this drops the inventory before loading the menu; GoToPortKeepItems is the
	/// ad-rewarded path that skips the drop.
	/// </summary>
	public void GoToPort()
	{
		// If we died
		if (FailType == eFailType.Failed)
		{
			Singleton<Account>.Instance.DropInventoryOnDeath();
		}
		else
		{
			// Reset Ad
			LoadInScenes.Instance.ShowAdvertisement = false;
			AnalyticsManager.CreateEvent("VideoRewards", "Complete Fast Travel");
		}

		LoadInScenes.Instance.LoadMenu();
	}
	
	// Go to the port without losing items
	public void GoToPortKeepItems()
	{
		// Reset Ad
		LoadInScenes.Instance.ShowAdvertisement = false;

		AnalyticsManager.CreateEvent("VideoRewards", "Complete Fast Travel");
		LoadInScenes.Instance.LoadMenu();
	}
	
	// Reward video for keeping you're cargo type after you died
	public void OnKeepCargoClick()
	{
		AnalyticsManager.CreateEvent("VideoRewards", "Watch Keep Cargo after Death");
		VideoAdHandler.Instance.ShowRewardVideo(KeepCargo);
	}
	
	/// <summary>
	/// Loads the menu without calling DropInventoryOnDeath, so the cargo is kept.
	/// </summary>
	void KeepCargo()
	{
		AnalyticsManager.CreateEvent("VideoRewards", "Complete Keep Cargo after Death");
		// Reset Ad
		LoadInScenes.Instance.ShowAdvertisement = false;

		LoadInScenes.Instance.LoadMenu();
	}
}
