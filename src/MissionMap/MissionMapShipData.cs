/*
 * Builds the data for an enemy ship on the mission map and pays out its rewards after a won fight.
 * The int constructor rolls level, faction, ship types, crew and reward cargo around the player's
 * level, while the quest constructors take fixed values from main or story quest properties. The
 * info panels read Level, LevelBarAmount, CargoAmount and the quest checks, and
 * ResolveSuccessfulCombat credits cargo, gold and experience to the account.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using WelbeVel;

namespace MissionMap
{
	public class EnemyShipData
	{
		public readonly string Name;
		public readonly int Level;
		public readonly int DynamicDifficulty;
		public readonly FactionType Faction;
		public readonly InventoryItem GoldReward;
		public readonly ShipType ShipType;
		public readonly ShipType[] Adds;

		public readonly float LevelBarAmount;

		public int Experience;

		private const int PIRATE_SPAWN_CHANCE = 1;

		private const int CREW_LEVEL_FACTOR = 5;
		private const int CREW_RANDOM_FACTOR = 20;
		private const int CREW_BASE = 10;

		public const int LEVEL_RANGE = 3;

		private bool UseLowerTierShips;

		public bool MainQuestEnemy;
		public bool StoryQuestEnemy;

		public readonly bool IsMainQuest;
		public readonly bool IsStoryQuest;

		public EnemyShipData(int playerLevel)
		{
			playerLevel = Mathf.Max(0, playerLevel);

			if (playerLevel <= 2)
			{
				// Integer Random.Range excludes its max, so at player level 2 or below Level spans
				// 0 to playerLevel + 3; above that it spans playerLevel - 3 to playerLevel + 2.
				Level = UnityEngine.Random.Range(0, playerLevel + 3 + 1);
			}
			else
			{
				Level = UnityEngine.Random.Range(playerLevel - 3, playerLevel + 3);
			}

			DynamicDifficulty = Mathf.FloorToInt(Account.Instance.DynamicDifficulty);

			// A float roll below 1 out of 7 gives a pirate, about one time in seven; otherwise an
			// integer roll picks faction values 1 to 6.
			Faction = UnityEngine.Random.Range(0.0f, 7.0f) < PIRATE_SPAWN_CHANCE ? FactionType.Pirate : (FactionType)UnityEngine.Random.Range(1, 7);
			Name = GetGameplayNames.GetRandomShipName(Faction);
			
			if (playerLevel >= 20)
			{
				var randomLowerShip = UnityEngine.Random.Range(0, 2);
				UseLowerTierShips = randomLowerShip == 1 ? true : false;
			}


			// The first listed type is the ship itself; any remaining types become Adds, which
			// stays null when there are none.
			List<ShipType> allEnemyTypes = QuestGenerator.GetEnemies(Level, UseLowerTierShips);
			ShipType = allEnemyTypes[0];

			allEnemyTypes.RemoveAt(0);
			if (allEnemyTypes.Count > 0)
				Adds = allEnemyTypes.ToArray();

			// Example: player level 5 and Level 4 give 10 + (0 to 19) + 5 * (5 - 3 + 4), so 40 to
			// 59 crew; the level term never drops below zero.
			CrewAmount = CREW_BASE + UnityEngine.Random.Range(0, CREW_RANDOM_FACTOR) + Mathf.Max(0, CREW_LEVEL_FACTOR * (playerLevel - LEVEL_RANGE + Level));



			float playerMin = playerLevel - LEVEL_RANGE;
			float playerMax = playerLevel + LEVEL_RANGE;

			// Places Level within the player's ±3 window: player 5 and Level 4 give (4 - 2) / 6 ≈
			// 0.33.
			LevelBarAmount = (Level - playerMin) / (playerMax - playerMin);

			Experience = RewardManager.GetExperienceFromCombatLevel(this.Level);

			// Integer division raises difficulty by one step per 200 experience, clamped to 2..6;
			// 500 experience gives 3 + 2 = 5.
			int difficulty = Mathf.Clamp(3 + ((Experience - 100) / 200), 2, 6);
			Cargo = RewardManager.GetReward(Experience, difficulty);

			// Counted from the full reward array, before the gold entry is split off below.
			CargoAmount = Mathf.Max(0, Cargo.Length - 1);

			// The gold entry is skipped, so only goods are doubled.
			if (PowerUpsManager.Instance.HasActivePowerUp(PowerUpType.DoubleResources))
			{
				for (int i = 0; i < Cargo.Length; i++)
				{
					if (Cargo[i].Type == ItemType.None) continue;
					Cargo[i].Amount *= 2;
				}
			}

			// Only the first gold entry becomes GoldReward; FindAll then drops every gold entry,
			// leaving goods only in Cargo.
			GoldReward = Array.Find(Cargo, x => x.Type == ItemType.None);

			if (GoldReward != null)
			{
				Cargo = Array.FindAll(Cargo, x => x.Type != ItemType.None);
			}
		}

		public EnemyShipData(MainQuestProperties mainQuest)
		{
			var mainQuestLine = Database.Instance.MainQuestline;

			Level = mainQuest.LevelRequired;
			Faction = FactionType.None;
			Name = mainQuestLine.GetEnemyName(mainQuest.ID);
			ShipType = mainQuest.Enemy;
			// Without a player level, Level fills both terms: Level 6 gives 10 + (0 to 19) + 5 *
			// 9, so 55 to 74 crew.
			CrewAmount = CREW_BASE + UnityEngine.Random.Range(0, CREW_RANDOM_FACTOR) + Mathf.Max(0, CREW_LEVEL_FACTOR * (Level - LEVEL_RANGE + Level));
			Experience = mainQuest.Experience;
			GoldReward = new InventoryItem(ItemType.None, mainQuest.Reward);
			Cargo = new InventoryItem[0];
			IsMainQuest = true;
		}

		public EnemyShipData(StoryQuestProperties storyQuest)
		{
			var storyQuestLine = Database.Instance.StoryQuestline;

			Level = storyQuest.LevelRequired;
			Faction = FactionType.None;
			Name = storyQuestLine.GetEnemyName(storyQuest.ID);
			CrewAmount = CREW_BASE + UnityEngine.Random.Range(0, CREW_RANDOM_FACTOR) + Mathf.Max(0, CREW_LEVEL_FACTOR * (Level - LEVEL_RANGE + Level));
			GoldReward = new InventoryItem(ItemType.None, storyQuest.Reward);
			Cargo = new InventoryItem[0];

			int healthShipIndex = Database.Instance.GetShipIndex(Account.Instance.CurrentShipId.Property, true);

			// Building a story enemy resets the health modifier of the player's current ship to 1.
			PlayerData.PlayerHealthModifiers[healthShipIndex] = 1f;
			IsStoryQuest = true;
		}

		public InventoryItem[] Cargo
		{
			get; protected set;
		}

		public int CargoAmount
		{
			get; protected set;
		}

		public int CrewAmount
		{
			get; protected set;
		}

		public void SetTutorial()
		{
			Cargo = new InventoryItem[]{ new InventoryItem(ItemType.Lumber, 5) };
		}

		public void SetCrewAmount(int newAmount)
		{
			CrewAmount = newAmount;
		}

		public bool HasQuestItem()
		{
			// Gold is already split off from Cargo, so every entry is a good.
			for (int i = 0; i < Cargo.Length; i++)
			{
				if (QuestManager.IsItemRequiredByQuest(Cargo[i].Type)) return true;
			}

			return false;
		}

		public bool HasQuestFaction()
		{
			return QuestManager.IsFactionRequiredByQuest(Faction);
		}

		public void ResolveSuccessfulCombat(bool hasBoarded)
		{
			var account = Account.Instance;

			int length = Cargo.Length;

			for (int i = 0; i < length; i++)
			{
				var item = Cargo[i];

				if (item.Type != ItemType.None)
				{
					// Without boarding, each good is added at half its amount.
					account.AddInventoryItem(InventoryType.ShipInventory, hasBoarded ? item : new InventoryItem(item.Type, item.Amount / 2));
				}
			}

			// Quest progress is credited once for the ship's faction; quest-built enemies carry
			// FactionType.None.
			QuestManager.HandleProgression(Faction, 1u);

			if (GoldReward != null)
			{
				account.HardCurrency += (int)GoldReward.Amount;
			}

			account.GainExperience(Experience);
		}
	}

	/// <summary>
	/// Rolls a random enemy around the account's current level.
	/// </summary>
	public class MissionMapShipData
	{
		public static EnemyShipData GenerateShip()
		{
			return new EnemyShipData(Account.Instance.Level);
		}
	}
}
