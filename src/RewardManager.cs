/*
 * Derives rewards, requirements and ship stats from the account level and the database's global
 * stats. Static fields cache the last level seen, its item tier and the item types allowed at that
 * tier; SetPlayerValues refreshes them, and most public methods call it first. A gold amount comes
 * from a level formula, is scaled by experience against the level-up cost and jittered, and
 * becomes an item count by dividing by that item's base price. One shared list collects results,
 * which are copied out with ToArray so each caller gets its own array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using WelbeVel;
#pragma warning disable 0219, 0414

public class RewardManager
{
	/// <summary>
	/// Cached after the first successful lookup. While the database has none, each access retries,
	/// logs an error and returns null.
	/// </summary>
	private static GlobalStats gs;
	private static GlobalStats globalStats
    {
        get
        {
            if (gs == null)
            {
                gs = Singleton<Database>.Instance.GlobalStats;
            }
            if (gs == null)
            {
                Debug.LogError("Can't find GlobalStats!");
            }
            return gs;
        }
    }

    /// <summary>
    /// Both start at -1, so the first SetPlayerValues call computes them.
    /// </summary>
    private static int _level = -1;
    private static int _tier = -1;
    /// <summary>
    /// Item types whose tier is at or below the cached tier.
    /// </summary>
    private static ItemType[] _availableItems;

    private static void SetPlayerValues()
    {
        var level = Singleton<Account>.Instance.Level;
        if (level == _level)
            return;
        _level = level;

        const int levelBetweenTiers = 15;
        // The tier rises by 2 every 15 levels and is capped at 10: level 0 or 14 gives 2, level 15
        // gives 4, level 40 gives 6, and level 60 or above gives 10.
        var tier = Mathf.Min(Mathf.FloorToInt(_level / (float)levelBetweenTiers) * 2 + 2, 10);
        // The level is stored on every change, but the item list is rebuilt only when the tier
        // changes.
        if (tier == _tier)
            return;
        
        _tier = tier;
        _availableItems = Array.FindAll(globalStats.ItemStats, x => x.Tier <= _tier).Select(y => y.ItemType).ToArray();
    }

    public static InventoryItem[] GetReward(int experience, int rewardAmount)
    {
        // Zero experience or a zero amount logs an error and returns null instead of an array.
        if (experience == 0 || rewardAmount == 0)
        {
            Debug.LogError("Experience and RewardAmount cannot be 0");
            return null;
        }

        SetPlayerValues();

        var gold = GetGoldForLevel(_level);
        gold = RandomizeGoldAmount(gold, _level, experience);

        // The shared list still holds the previous call's result, so it must be cleared first.
        items.Clear();

        if (rewardAmount == 1)
        {
            var randomValue = UnityEngine.Random.Range(0, 100);
            // The integer Random.Range excludes 100. Values 0 to 60 (61 of 100) give pure gold;
            // the rest give one item worth the same gold.
            if (randomValue <= 60)
            {
                items.Add(new InventoryItem(ItemType.None, gold));
            }
            else
            {
                items.Add(GetProduce(gold));
            }

            return items.ToArray();
        }

        // With more than one reward, 10 to 30 percent of the gold (40 to 120 out of 400) is paid
        // directly, and the rest is split over rewardAmount - 1 items.
        var goldAmount = (int)UnityEngine.Random.Range(gold * 0.10f, gold * 0.30f);

        items.Add(new InventoryItem(ItemType.None, goldAmount));

        var currentReward = rewardAmount - 1;
        items.AddRange(GetProduces(gold - goldAmount, currentReward));

        return items.ToArray();
    }

    public static InventoryItem GetBonusLoot(int experience)
    {
        SetPlayerValues();

        // Calculate tier
        var upTier = Mathf.Min(_tier + 2, 10);
        // Item types from the cached tier up to two tiers above it, so tier 4 draws from tiers 4
        // to 6.
        var availableTiers = Array.FindAll(globalStats.ItemStats, x => x.Tier >= _tier && x.Tier <= upTier).Select(y => y.ItemType).ToArray();

        // Priced as if the player were ten levels higher, then halved unless the upper tier has
        // reached its cap of 10.
        var gold = GetGoldForLevel(_level + 10);
        gold = RandomizeGoldAmount(gold, _level, experience);

        if (upTier < 10)
            gold /= 2;

        var random = UnityEngine.Random.Range(0, availableTiers.Length);

        var randomItemType = availableTiers[random];

        // Bonus Effect
        if (Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.DoubleResources))
        {
            // The doubling comes after the halving, so both can apply.
            gold *= 2;
        }

        // ConvertValueToProduce divides by the base price, so gold below the base price gives 0
        // items.
        return ConvertValueToProduce(randomItemType, gold);
    }

    public static InventoryItem[] GetStructureRequirement(int level, int experience, InventoryItem[] presetItems)
    {
        items.Clear();

        SetPlayerValues();

        // Scales experience by the structure level's fraction: level 2 with 1000 experience gives
        // 350, and a preset amount of 2 then prices the item at 700 before it is turned into a
        // count.
        var calculatedExperience = (int)(experience * GetStructureModifier(level));
        for (var i = 0; i < presetItems.Length; i++)
        {
            items.Add(GetProduce(presetItems[i].Type, (int) (calculatedExperience * presetItems[i].Amount)));
        }

        return items.ToArray();
    }

    /// <summary>
    /// Levels 0 to 3 take a growing fraction; any other level, including negative ones, uses the
    /// full value.
    /// </summary>
    private static float GetStructureModifier(int level)
    {
        if (level == 0)
            return 0.05f;
        
        if (level == 1)
            return 0.15f;

        if (level == 2)
            return 0.35f;

        if (level == 3)
            return 0.5f;

        return 1;
    }

    public static InventoryItem GetQuestRequirement(int experience)
    {
        SetPlayerValues();

        // Half the level's base gold, for example 75 at level 4, before experience scaling and
        // jitter.
        var gold = GetGoldForLevel(_level) / 2;
        gold = RandomizeGoldAmount(gold, _level, experience);

        return GetProduce(gold);
    }

    public static int RandomizeGoldAmount(int gold, int level, int experience)
    {
        // Scales by experience over the level-up cost. At level 4 that cost is 300, so 150 gold
        // with 150 experience becomes 75.
        gold = (int)(gold * (experience * 1f / GetExperienceForLevelUp(level)));

        // Then adds an integer offset; for 75 the range is -7 to 6, because the upper bound is
        // excluded.
        gold += UnityEngine.Random.Range(-(gold / 10), (gold / 10));

        return gold;
    }

    /// <summary>
    /// Index chosen by the last GetProduce(int) call, so two consecutive picks never land on the
    /// same item.
    /// </summary>
    private static int lastProduce = -1;
    private static List<InventoryItem> items = new List<InventoryItem>();
    private static List<ItemType> _avItems = new List<ItemType>();
    /// <summary>
    /// Holds one third, which GetCrewBonus subtracts.
    /// </summary>
    public const float ThreeQuarter = 0.33333334f;

    private static InventoryItem[] GetProduces(int totalPrice, int rewardsAmount)
    {
        
        var produces = new List<InventoryItem>();
        
        // Works on a copy, so drawing items without replacement leaves the cached tier list
        // intact.
        _avItems = _availableItems.ToList();

        // Fraction of totalPrice still to hand out, starting at the whole.
        var tempTotalPrice = 1f;
        float amount;

        var availableItemsCount = _avItems.Count;
        for (var i = 0; i < rewardsAmount; i++) // each produce to be dropped
        {
            if (tempTotalPrice == 0)
                break;
            var randomProduce = _avItems[UnityEngine.Random.Range(0, availableItemsCount)];
            _avItems.Remove(randomProduce);
            availableItemsCount--;
            // The last slot, the last remaining type, or a remainder of 5 percent or less takes
            // everything left, which ends the loop on the next pass.
            if (i == rewardsAmount - 1 || availableItemsCount == 0 || tempTotalPrice <= 0.05f)
            {
                amount = tempTotalPrice;
                tempTotalPrice = 0;
            }
            else
            {
                // Other slots take a random share between 5 percent and the smaller of 65 percent
                // and what remains. With 300 and three slots, shares of 0.4, 0.3 and then 0.3 give
                // prices of 120, 90 and 90.
                amount = UnityEngine.Random.Range(0.05f, Mathf.Min(tempTotalPrice, 0.65f));
                tempTotalPrice -= amount;
            }
            // The price is truncated to an int, and GetProduce turns it into an item count.
            produces.Add(GetProduce(randomProduce, (int)(totalPrice * amount)));
        }

        return produces.ToArray();
    }

    public static InventoryItem GetProduce(int price)
    {
        // Fills the cached item list on first use if no other method has done so yet.
        if (_availableItems == null)
        {
            SetPlayerValues();
        }
        var rnd = -1;
        // Redraws until the index differs from the previous pick.
        while (rnd == -1 || lastProduce == rnd)
		{
            rnd = UnityEngine.Random.Range(0, _availableItems.Length);
		}
        lastProduce = rnd;
        var type = _availableItems[rnd];

        return ConvertValueToProduce(type, price);
    }

    private static InventoryItem GetProduce(ItemType type, int price)
    {
        // For a known type with a base price of 40, a price of 30 still yields 1 and a price of 90
        // yields 2.
        var stats = Array.Find(globalStats.ItemStats, x => x.ItemType == type);

        if (stats == null)
        {
            return new InventoryItem(type, type == ItemType.None ? price : 0);
        }
        // None (gold) yields the price itself and other unknown types 0, but known ones yield at
        // least 1 even when the price is below the base price.
        var amount = Mathf.Max(1, price / stats.BasePrice);

        return new InventoryItem(type, amount);
    }


    private static InventoryItem ConvertValueToProduce(ItemType produce, int value)
    {
        var stats = Array.Find(globalStats.ItemStats, x => x.ItemType == produce);

        var baseValue = 0;
        if (stats != null)
            baseValue = stats.BasePrice;

        // Integer division: a value of 90 with a base price of 40 yields 2, and 30 yields 0.
        return new InventoryItem(produce, value / baseValue);
    }

    #region Experience

    /// <summary>
    /// Grows linearly with the quest level, so level 5 gives 180.
    /// </summary>
    public static int GetExperienceFromQuestLevel(int questLevel)
    {
        return 100 + questLevel * 16;
    }

    /// <summary>
    /// Combat levels grow more slowly, 9 per level instead of 16.
    /// </summary>
    public static int GetExperienceFromCombatLevel(int questLevel)
    {
        return 100 + questLevel * 9;
    }

    public static int GetExperienceForLevelUp(int level)
    {
        // Level 4 needs 300; RandomizeGoldAmount divides by this cost.
        return 100 + level * 50;
    }

    public static int GetExperienceFromMainQuestLevel(int level)
    {
        return 100 + level * 50;
    }

    public static float GetExperienceFillAmount(int currentLevel, int currentExperience)
    {
        // Uses the same formula as GetExperienceForLevelUp, so at level 2 with 50 experience the
        // bar is 0.25 full.
        float _amount = 100 + currentLevel * 50;
        return (currentExperience) / _amount;
    }

    #endregion // Experience

    public static int GetGoldForLevel(int level)
    {
        // Level 4 gives 150.
        return 50 + level * 25;
    }

    public static int GetMainQuestReward(int level)
    {
        // Three quarters of the main quest experience, truncated, so level 3 gives 187.
        return (int)((100 + level * 50) * 0.75f);
    }

    public static int GetGlobalPrice(float value)
    {
        // Rounded to the nearest integer.
        return Mathf.RoundToInt(globalStats.CombinedPurchaseCost * value);
    }

    public static int GetCommanderPrice(float value)
    {
        return Mathf.RoundToInt(globalStats.CommanderPrice * value);
    }

    #region ShipStats

    public static float GetShipUpgrade(ShipUpgrade shipUpgrade, ShipStatistics shipStatistics, float Level01)
    {
        if (shipUpgrade == null || shipStatistics == null)
        {
            return 0f;
        }
        // Interpolates between the upgrade's Min and Max by the curve value at Level01, with
        // Mathf.Lerp clamping that factor to 0..1, then multiplies by the global stat. A null
        // argument gives 0.
        return Mathf.Lerp(shipUpgrade.Min, shipUpgrade.Max, globalStats.UpgradeCurve.Evaluate(Level01)) * shipStatistics.Value;
    }

	public static float[] GetShipEquipment(UpgradeSlotType type, PlayerShipData Data)
	{
		float baseStat = GetShipBaseStat(type, Data);
		float[] equipmentStats = ShipEquipmentManager.GetEquipmentStats(type, baseStat);

		return equipmentStats;
	}

	/// <summary>
	/// Maps the slot to the matching ship stat; any other slot type yields 0.
	/// </summary>
	public static float GetShipBaseStat(UpgradeSlotType type, PlayerShipData Data)
	{
		float baseStat = 0;
		switch (type)
		{
			case UpgradeSlotType.Hull:
				baseStat = Data.Health;
				break;
			case UpgradeSlotType.Damage:
				baseStat = Data.Damage;
				break;
			case UpgradeSlotType.Speed:
				baseStat = Data.Speed;
				break;
			case UpgradeSlotType.Crew:
				baseStat = Data.Crew;
				break;
			case UpgradeSlotType.Cargo:
				baseStat = Data.InventorySpace;
				break;
		}
		return baseStat;
	}

    public static int GetCrewPrice(float totalRecruits, float level01)
    {
        // The curve-derived unit price times the recruit count, rounded to the nearest integer.
        return Mathf.RoundToInt(globalStats.CrewPrice.LerpInvert(level01) * totalRecruits);
    }

    public static float GetCrewBonus(float value)
    {
        // Maps the range from one third to 1 onto 0 to 1, so 0.6667 gives 0.5.
        return (value - ThreeQuarter) / 0.6666666f;
    }

    // id is sail type.
    public static float GetSailUpgradeBoost(UpgradeSlotType slotType, string id)
    {
        // Only the Speed slot takes a sail bonus, and a null, empty or unknown id gives 0.
        if (slotType != UpgradeSlotType.Speed)
        {
            return 0f;
        }

        var db = Singleton<Database>.Instance;
        if (!string.IsNullOrEmpty(id))
        {
            var modifire = db.GetSailUpgrade(id);

            if (modifire != null)
            {
                return modifire.GetBoostValue(slotType) * db.GlobalStats.SailsUpgradeStrength;
            }
        }

        return 0f;
    }
    
    public static float GetGunUpgradeBoost(UpgradeSlotType slotType, string id)
    {
        // Follows the sail boost's pattern, for the Damage slot and gun upgrades.
        if (slotType != UpgradeSlotType.Damage)
        {
            return 0f;
        }

        var db = Singleton<Database>.Instance;
        if (!string.IsNullOrEmpty(id))
        {
            var modifire = db.GetGunUpgrade(id);

            if (modifire != null)
            {
                return modifire.GetBoostValue(slotType) * db.GlobalStats.GunsUpgradeStrength;
            }
        }

        return 0f;
    }

    public static float GetCommanderBoost(UpgradeSlotType slotType)
    {
        var commander = Singleton<Account>.Instance.CurrentCommander;
        // With no commander or no global stats the result is 0; missing stats for the slot also
        // log a warning.
        if (commander != null && Singleton<Database>.Instance.GlobalStats != null)
        {
            var statistics = Singleton<Database>.Instance.GlobalStats.GetShipStats(slotType);
            if (statistics != null)
            {
                return commander.GetBoost(slotType).Value * statistics.CommanderBoost;
            }
            Debug.LogWarning("Unable to find stats of the Commander type of " + slotType);
        }

        return 0f;
    }

    public static float CalcUpgrade(UpgradeSlotType slotType, PlayerShipData Data, ShipStats shipStats)
    {
        if (Data == null || shipStats == null)
        {
            Debug.Log("I GET A NULL ERROR HERE");
            return 0;
        }
        var baseValue = 0f;
        switch (slotType)
        {
            case UpgradeSlotType.Crew:
                // Crew and Cargo start from a flat base; other slots start at 0.
                baseValue = 25;
                break;
            case UpgradeSlotType.Cargo:
                baseValue = 15;
                break;
        }

        var value = 0f;
        // A missing upgrade entry leaves the curve evaluated at level 0.
        var x = shipStats.GetUpgrade(slotType);
        if (x != null)
        {
            value = x.Level01;
        }
        else
        {
            Debug.Log("Stats are null, setting level to 0");
        }
        // Sail and gun boosts return 0 outside Speed and Damage, so at most one of them adds
        // anything for a given slot.
        var level = RewardManager.GetShipUpgrade(Data.GetShipStats(slotType), Singleton<Database>.Instance.GlobalStats.GetShipStats(slotType), value) +
        RewardManager.GetCommanderBoost(slotType) +
        RewardManager.GetSailUpgradeBoost(slotType, Singleton<Account>.Instance.CurrentSailUpgradeId.Property) +
        RewardManager.GetGunUpgradeBoost(slotType, Singleton<Account>.Instance.CurrentGunUpgradeId.Property);
        
        // Bonus Effect
        var bonus = 1f;
        if (slotType == UpgradeSlotType.Damage && Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.DoubleDamage))
        {
            bonus = 2;
        }

        // The base is doubled along with the rest, so a Damage slot totalling 30 becomes 60 under
        // the power-up.
        return (baseValue + level)*bonus;
    }
    #endregion
}
