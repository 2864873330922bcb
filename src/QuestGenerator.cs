/*
 * Builds random hub quests and enemy groups, and copies the live quests into the account's save
 * lists. The two save methods turn each Quest into a QuestData, wrap it in a generatedQuests
 * holder, and replace one of Account.Instance's lists with the result. GenerateQuest scales a
 * reward and a requirement from the account level and returns a kill, deliver or collect quest.
 * GetEnemies spends a budget taken from a combat level on ships from enemyIDs, whose order sets
 * each ship's cost.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class QuestGenerator
{
    /// <summary>
    /// Holder for one saved QuestData. The account lists store these holders, not bare QuestData.
    /// </summary>
    public class generatedQuests
    {
        public QuestData quests;
    }

    /// <summary>
    /// The destinations a deliver quest can name; GenerateQuest picks one uniformly at random.
    /// </summary>
    static LocationID[] locationIDs = new LocationID[]
    {
        LocationID.Settlement_Agats,
        LocationID.Settlement_Ambon,
        LocationID.Settlement_Atlas,
        LocationID.Settlement_Babazar,
        LocationID.Settlement_Java,
        LocationID.Settlement_LabuanBay,
        LocationID.Settlement_Makassar,
        LocationID.Settlement_Manado,
        LocationID.Settlement_Manokwari,
        LocationID.Settlement_Maumere,
        LocationID.Settlement_PuluaBuru,
        LocationID.Settlement_Tarakan,
        LocationID.Settlement_Ternate,
        LocationID.Settlement_TiwiIslands,
        LocationID.Settlement_Sebamban,
        LocationID.Settlement_Sorong,
        LocationID.Settlement_Sulawesi,
    };

    /// <summary>
    /// Order matters here: GetEnemies charges index i a cost of UtilityFunctions.TwoToThePowerOf(i
    /// + 1). With LowerTier, it can swap an entry for entries one or two places lower.
    /// </summary>
    static ShipType[] enemyIDs = new ShipType[]
    {
        //Lower Tier Ships
        ShipType.Erie,
        ShipType.Minekaze,
        ShipType.Nicholas,

        //Higher Tier Ships
        ShipType.Shimakaze,
        ShipType.Cleveland,
    };

    /// <summary>
    /// Takes a snapshot of QuestManager's hub quests into Account.Instance.generatedQuests, in hub
    /// order. An empty hub leaves an empty saved list.
    /// </summary>
    public static void SaveActiveQuestData()
    {
        List <QuestData> temp = new List <QuestData>();
        Quest[] quests = QuestManager.GetHubQuests();

        for (int i = 0; i < quests.Length; i ++)
        {
            QuestData data                    = new QuestData();
            data.Amount                       = quests[i].Amount;
            data.CurrentAmount                = quests[i].CurrentAmount;
            data.Description                  = quests[i].Description;
            data.Experience                   = quests[i].Experience;
            data.FactionType                  = quests[i].FactionType;
            data.ItemType                     = quests[i].ItemType;
            data.LocationID                   = quests[i].LocationID;
            data.MainQuestID                  = quests[i].MainQuestID;
            data.QuestID                      = quests[i].QuestID;
            data.QuestType                    = quests[i].QuestType;
            data.Reward                       = quests[i].Reward;
            data.RewardInventory              = quests[i].RewardInventory;
            data.RewardType                   = quests[i].RewardType;
            data.Actived                      = quests[i].Actived;
            data.location                     = quests[i].location;
            temp.Add(data);
        }

        generatedQuests        gq;
        generatedQuests        generatedTempQuest;

        // A fresh list is assigned before filling, so earlier saved entries are dropped, not
        // merged.
        Account.Instance.generatedQuests.Property    = new List<generatedQuests>();

        for (int i = 0, count = temp.Count; i < count; i ++)
        {
            generatedTempQuest                       = new generatedQuests();
            generatedTempQuest.quests                = temp[i];
            gq                                       = generatedTempQuest;
            Account.Instance.generatedQuests.Property.Add(gq);
        }
    }

    /// <summary>
    /// Same copy as SaveActiveQuestData, but it reads the open QuestPage and writes CurrentQuests.
    /// With no QuestPage instance it returns early and leaves the saved list untouched.
    /// </summary>
    public static void SaveCurrentQuestData()
    {
        if (QuestPage.instance == null)
        {
            return;
        }

        List<QuestData> temp = new List<QuestData>();
        Quest[] quests       = QuestPage.instance.GetQuests();

        for (int i = 0; i < quests.Length; i ++)
        {
            QuestData data      = new QuestData();
            data.Amount         = quests[i].Amount;
            data.CurrentAmount  = quests[i].CurrentAmount;
            data.Description    = quests[i].Description;
            data.Experience     = quests[i].Experience;
            data.FactionType    = quests[i].FactionType;
            data.ItemType       = quests[i].ItemType;
            data.LocationID     = quests[i].LocationID;
            data.MainQuestID    = quests[i].MainQuestID;
            data.QuestID        = quests[i].QuestID;
            data.QuestType      = quests[i].QuestType;
            data.Reward         = quests[i].Reward;
            data.RewardInventory    = quests[i].RewardInventory;
            data.RewardType         = quests[i].RewardType;
            data.Actived            = quests[i].Actived;
            data.location           = quests[i].location;
            temp.Add(data);
        }

        generatedQuests            gq;
        generatedQuests            generatedTempQuest;

        Account.Instance.CurrentQuests.Property = new List<generatedQuests>();
        for (int i = 0, count = temp.Count; i < count; i ++)
        {
            generatedTempQuest = new generatedQuests();
            generatedTempQuest.quests = temp[i];
            gq = generatedTempQuest;
            Account.Instance.CurrentQuests.Property.Add(gq);
        }
    }

    /// <summary>
    /// The quest's experience comes from RewardManager for the account level, and its payout is the
    /// first item of a one-item reward list. When isDaily is set, amounts are tripled.
    /// </summary>
    public static Quest GenerateQuest(bool NoCollect, bool isDaily)
    {
        int level = Account.Instance.Level;
        int exp = RewardManager.GetExperienceFromQuestLevel(level);

        InventoryItem reward = RewardManager.GetReward(exp, 1)[0];

        // An active BetterQuests power-up makes every generated quest a daily one, so the tripling
        // below applies.
        if (PowerUpsManager.Instance.HasActivePowerUp(PowerUpType.BetterQuests))
        {
            isDaily = true;
        }

        if (isDaily)
        {
            reward.Amount *= 3;
        }

        int questType;
        // The int overload of Random.Range excludes its upper bound. Type 0 is kill, 1 is deliver
        // and 2 is collect, so NoCollect draws only 0 or 1.
        if (NoCollect)
        {
            questType = Random.Range(0, 2);
        }
        else
        {
            questType = Random.Range(0, 3);
        }

        if (questType == 0)
        {
            //Kill quest
            FactionType faction  = (FactionType)Random.Range(1, 7);
            // The faction is an int from 1 to 6 cast to FactionType, so the value 0 is never
            // chosen. The kill target is round(0.5 + 0.1 × level), with the level term tripled
            // when daily, and a floor of 1 (3 when daily). At level 12 this gives 1.7 → 2 kills,
            // or 4.1 → 4 kills when daily.
            uint        amount   = (uint)Mathf.Max(Mathf.RoundToInt(0.5f + 0.1f * level * ((isDaily) ? 3 : 1)), (isDaily) ? 3 : 1);
            // Kill progress starts at 0, and kill quests don't get the 1.5× reward applied to the
            // other types.
            return new Quest(QuestType.Kill, amount, faction, ItemType.None, LocationID.None, (uint)reward.Amount, reward.Type, (uint)exp, InventoryType.HubInventory, 0, MainQuestID.None, StoryQuestID.None);
        }
        else
        {
            // The requirement is capped at 1000 after any daily tripling, so 400 becomes 1000 when
            // daily, not 1200.
            InventoryItem requirement    = RewardManager.GetQuestRequirement(exp);
            int max                      = 1000;
            
            if (isDaily)
            {
                requirement.Amount       = Mathf.Min(requirement.Amount * 3f, max);
            }
            else
            {
                requirement.Amount       = Mathf.Min(requirement.Amount, max);
            }

            // Deliver and collect quests get 1.5× on top of any daily tripling. The uint cast
            // later truncates, so a reward of 7 becomes 10.
            reward.Amount *= 1.5f;

            //Deliver quest
            if (questType == 1)
            {
                LocationID location = locationIDs[Random.Range(0, locationIDs.Length)];

                // A deliver quest starts with the amount of the item already in the ship inventory
                // counted as progress.
                int amount = Account.Instance.GetItemCount(InventoryType.ShipInventory, requirement.Type);

                return new Quest(QuestType.Deliver, (uint)requirement.Amount, FactionType.None, requirement.Type, location, (uint)reward.Amount, reward.Type,
                    (uint)exp, InventoryType.ShipInventory, (uint)amount, MainQuestID.None, StoryQuestID.None);
            }
            else //Collect quest
            {
                // A collect quest counts the item in both the hub and ship inventories as its
                // starting progress.
                int amount = Account.Instance.GetItemCount(InventoryType.HubInventory, requirement.Type);
                amount += Account.Instance.GetItemCount(InventoryType.ShipInventory, requirement.Type);
                return new Quest(QuestType.Collect, (uint)requirement.Amount, FactionType.None, requirement.Type, LocationID.None, (uint)reward.Amount, reward.Type,
                    (uint)exp, InventoryType.HubInventory, (uint)amount, MainQuestID.None, StoryQuestID.None);
            }
        }
    }
    /// <summary>
    /// Spends a power budget on ships from the highest index down, at most three per call. Budget
    /// examples: combatLevel 10 gives round(3.5) = 4, and 6 gives round(2.5) = 2. The least budget,
    /// 1, buys the ship at index 0, so the list is never empty.
    /// </summary>
    public static List<ShipType> GetEnemies(int combatLevel, bool LowerTier)
    {
        List<ShipType> Enemies  = new List<ShipType>();

        // Mathf.RoundToInt sends a .5 to the even integer. So combatLevel 2 gives round(1.5) = 2,
        // and combatLevel 0 gives 1.
        int powerRemaining      = Mathf.RoundToInt(1 + 0.25f * combatLevel);

        int EnemiesGenerated    = 0;

        int len                 = enemyIDs.Length;

        // Going from the last index down spends the budget on the dearest affordable entry first.
        // That entry repeats while the budget covers it, and only then do cheaper indices get a
        // turn.
        for (int i = len - 1; i >= 0; i --)
        {
            int powerCost   = UtilityFunctions.TwoToThePowerOf(i + 1);

            while (powerCost <= powerRemaining)
            {
                // Checks the cap of three before anything is added on this pass.
                if (powerRemaining == 0 || (EnemiesGenerated >= 3))
                {
                    break;
                }
                // With LowerTier, an index above 1 is replaced by a group from lower indices. A
                // coin flip from Random.Range(0, 2) picks three of index i - 2 when i is at least
                // 3; otherwise the group is two of index i - 1. The budget is still charged the
                // cost of index i.
                if (i > 1 && LowerTier)
                {
                    int ThreeOrTwo  = Random.Range(0,2);
                    bool Three      = (ThreeOrTwo == 1) ? true : false;

                    if (Three && ( i >= 3))
                    {    //Add three enemies of a lower tier.
                        for (int additionLoop = 0; additionLoop < 3; additionLoop ++)
                        {
                            Enemies.Add(enemyIDs[i - 2]);
                            EnemiesGenerated ++;
                        }
                    }
                    else
                    {    //Add two enemies of a lower tier
                        for (int additionLoop = 0; additionLoop < 2; additionLoop ++)
                        {
                            Enemies.Add(enemyIDs[i - 1]);
                            EnemiesGenerated ++;
                        }
                    }
                }
                else
                {
                    Enemies.Add(enemyIDs[i]);           //Add 1 enemy of the current tier.
                    EnemiesGenerated ++;
                }

                // The cost of index i is taken off whichever ships were added.
                powerRemaining  -= powerCost;

                if (powerRemaining == 0 || (EnemiesGenerated >= 3))
                {
                    // A group added when two ships were already listed can push the count past
                    // three. In that case only the entry at index 3 is removed.
                    if (Enemies.Count > 3)              //If we added extra enemies to add up the total power to correspond to the combat level..
                    {
                        Enemies.RemoveAt(3);            //Remove excess enemy overspawned.
                    }

                    // This exits only the inner while. The outer for moves on to lower indices,
                    // where the check at the top of the while stops any further adds.
                    break;
                }
            }
        }

        return Enemies;
    }
}
