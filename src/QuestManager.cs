/*
 * Keeps the player's active quests in a static list loaded from the account's quest data, moves
 * their progress on from inventory and gameplay reports, and pays rewards when a quest is claimed.
 * Several getters and every create method call Initialise themselves, with a warning, if it has
 * not run yet. After each change the item, faction and location flag arrays are rebuilt from
 * scratch, so the IsXRequiredByQuest checks answer from the current list. Creating, abandoning or
 * claiming a quest keeps TotalQuestsCount in step with the list and hands the list back to the
 * account through Save. The main and story quests live in their own properties, outside the list
 * and its flags.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class QuestManager {
    #region Properties
    /// <summary>
    /// Every CreateQuest overload compares against this with ==, so those methods add nothing once
    /// four quests are held.
    /// </summary>
    public const int QUESTS_MAX = 4;

    #endregion

    #region Variables

    /// <summary>
    /// Indexed by the integer value of the enum (ItemType here, FactionType and LocationID below).
    /// HandleRequirements clears and refills all three arrays. An enum value at or above the array
    /// length throws IndexOutOfRangeException on lookup.
    /// </summary>
    private static bool[] itemRequired = new bool[21];
    private static bool[] factionRequired = new bool[7];
    private static bool[] locationRequired = new bool[46];
    /// <summary>
    /// The capacity only presizes the list; Initialise adds however many entries the account data
    /// holds.
    /// </summary>
    private static List<Quest> quests = new List<Quest>(QUESTS_MAX);
    /// <summary>
    /// Set by the first Initialise. It guards the event subscription and triggers lazy
    /// initialisation in the getters and creators.
    /// </summary>
    private static bool init = false;
    #endregion

    /// <summary>
    /// Returns the live list itself, typed as the non-generic ICollection.
    /// </summary>
    public static System.Collections.ICollection Quests {
        get { return quests; }
    }
    /// <summary>
    /// Must equal quests.Count, because HandleRequirements indexes quests from 0 up to this value;
    /// every add and remove below adjusts it by one.
    /// </summary>
    public static int TotalQuestsCount { get; protected set; }
    public static Quest MainQuest { get; protected set; }
    public static Quest StoryQuest { get; protected set; }

    public static void Initialise() {
        TotalQuestsCount = Account.Instance.QuestData.Property.Count;
        // Clearing first lets Initialise run again to reload from the account without duplicating
        // entries.
        quests.Clear();
        for(int i = 0; i < TotalQuestsCount; ++i) {
            QuestData data = Account.Instance.QuestData.Property[i];
            Quest quest = new Quest(   data.QuestType,
                                data.Amount,
                                data.FactionType,
                                data.ItemType,
                                data.LocationID,
                                data.Reward,
                                data.RewardType,
                                data.Experience,
                                data.RewardInventory,
                                data.CurrentAmount,
                                data.QuestID,
                                data.MainQuestID,
                                data.StoryQuestID
                            );
            quests.Add(quest);
        }

        // Subscribing on the first call alone keeps a reload from attaching the handler twice and
        // running it twice per event.
        if(!init) {
            HubEvents.OnItemAmountChanged += HubEvents_OnItemAmountChanged;
        }
        HandleRequirements();
        init = true;
    }

    /// <summary>
    /// Finaliser of an instance removing a static subscription; the rest of the class works without
    /// any instance being created.
    /// </summary>
    ~QuestManager() {
        HubEvents.OnItemAmountChanged -= HubEvents_OnItemAmountChanged;
    }

    /// <summary>
    /// Example: hub holds 6 and ship holds 4 of an item, so Collect quests for it are set to 10; if
    /// the ship inventory changed, Deliver quests for that item at any location are set to 4. The
    /// uint casts drop any fractional part.
    /// </summary>
    static void HubEvents_OnItemAmountChanged(InventoryType inventory, ItemType item) {
        float shipAmount = InventoryBehaviour.GetInventoryAmount(Account.Instance.ShipInventory.Property, item);
        uint totalAmount = (uint)(InventoryBehaviour.GetInventoryAmount(Account.Instance.HubInventory.Property, item)+shipAmount);
        HandleProgression(item, totalAmount);

        if(inventory == InventoryType.ShipInventory) {
            totalAmount = (uint)shipAmount;
            Quest[] questArray = quests.FindAll(x => x.QuestType == QuestType.Deliver && x.ItemType == item).ToArray();
            HandleProgression(questArray, totalAmount, false);
        }
        // Raised even when no quest matched the item.
        HubEvents.InventoryUpdated();
    }

    #region Manager Methods
    public static Quest GetMainQuest() {
        if(!init) {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }
        // Returns the first listed quest carrying a main-quest ID, or null; it searches the list,
        // not the MainQuest property.
        return quests.Find(x => x.MainQuestID != MainQuestID.None);
    }

    public static Quest[] GetQuestsByLocationID(LocationID locationID)
    {
        if (!init)
        {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }
        return quests.FindAll(x => x.LocationID == locationID).ToArray();
    }

    public static Quest[] GetHubQuests() {
        if(!init) {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }
        // Deliver and ReachLocation quests are excluded here; GetQuestsByLocationID finds those.
        return quests.FindAll(x => x.QuestType == QuestType.Collect || x.QuestType == QuestType.Kill).ToArray();
    }

    /// <summary>
    /// Unlike the other getters this does not initialise, so before Initialise it finds nothing and
    /// returns null.
    /// </summary>
    public static Quest GetQuestByID(int questID)
    {
        return quests.Find(x => x.QuestID == questID);
    }

    public static bool IsItemRequiredByQuest(ItemType item) {
        return itemRequired[(int)item];
    }
    public static bool IsFactionRequiredByQuest(FactionType item) {
        return factionRequired[(int)item];
    }    
    public static bool IsLocationRequiredByQuest(LocationID item) {
        return locationRequired[(int)item];
    }

    /// <summary>
    /// An unknown ID does nothing. A found quest is removed, its flags rebuilt, and the list is
    /// saved and announced.
    /// </summary>
    public static void AbandonQuest(int questID) {
        Quest quest = quests.Find(x => x.QuestID == questID);
        if(quest != null) {
            quest.RemoveQuest();
            quests.Remove(quest);
            --TotalQuestsCount;

            HandleRequirements();
            Save();
            HubEvents.QuestListUpdated();
        }
    }

    public static void ClaimQuest(int questID, Vector3 UIPosition) {
        Quest quest = quests.Find(x => x.QuestID == questID);
        if(quest == null) {
            Debug.LogError("Unable to find specified Quest");
            return;
        }

        Account account = Account.Instance;

        // ItemType.None, as on Kill and ReachLocation quests built here, removes no items.
        // Non-Collect quests with an item, such as Deliver, take the full Amount from the quest's
        // RewardInventory.
        switch (quest.ItemType) {
            case ItemType.None:
                break;
            default:
                // When the hub holds fewer than the quest needs, the rest comes from the ship. For
                // example, with Amount 10 and 6 in the hub, 6 are removed from the hub
                // inventory and 4 from the ship.
                if(quest.QuestType == QuestType.Collect)
                {
                    int amountInInventory = account.GetItemCount(InventoryType.HubInventory, quest.ItemType);
                    if (amountInInventory < quest.Amount)
                    {
                        int amountToRemove = (int)quest.Amount - amountInInventory;
                        account.RemoveInventoryItem(InventoryType.HubInventory, new InventoryItem(quest.ItemType, amountInInventory));
                        account.RemoveInventoryItem(InventoryType.ShipInventory, new InventoryItem(quest.ItemType, amountToRemove));
                    }
                    else
                    {
                        account.RemoveInventoryItem(InventoryType.HubInventory, new InventoryItem(quest.ItemType, quest.Amount));
                    }
                }
                else
                    account.RemoveInventoryItem(quest.RewardInventory, new InventoryItem(quest.ItemType, quest.Amount));
                break;
        }

        
        

        // The quest is removed below whether or not the reward is paid now; the flag stops
        // experience and rewards being granted twice.
        if(!quest.RewardClaimed) {
            switch(quest.RewardType) {
                case ItemType.None:
                    // With no reward item, Reward counts hard currency, added with the screen
                    // position passed in.
                    account.HardCurrencyProperty.AddCurrency((int)quest.Reward, UIPosition);
                    break;
                default:
                    CameraUtilities.Instance.GetFlightCamera().ObjectFlightCamera();
                    InventoryType rewardInventory = quest.RewardInventory;

                    bool hasDoubleResources = PowerUpsManager.Instance.HasActivePowerUp(PowerUpType.DoubleResources);
                    // When RewardInventory is the zero value of its enum and the hub lacks room,
                    // the reward goes to the ship instead. Example: Reward 5 with DoubleResources
                    // active checks hub space for 10 and, lacking it, adds 10 to the ship; ship
                    // space is not checked.
                    if(quest.RewardInventory == 0) {
                        if(!account.InventoryHasSpace(InventoryType.HubInventory, quest.RewardType, (int)quest.Reward * (hasDoubleResources ? 2 : 1))) {
                            rewardInventory= InventoryType.ShipInventory;
                        }
                    }

                    // The stat receives the same doubled amount that goes into the inventory.
                    WelbeVel.SocialPlatforms.PlayerStatsManager.Instance.IncrementDouble(PlayerStatsUpdater.Loot_Collected, quest.Reward * (hasDoubleResources ? 2 : 1));

                    account.AddInventoryItem(rewardInventory, new InventoryItem(quest.RewardType, quest.Reward * (hasDoubleResources ? 2 : 1)));

                    
                    break;
            }
            // Experience is granted for both currency and item rewards.
            account.GainExperience((int)quest.Experience);
            quest.RewardClaimed = true;
        }

        // Flags are rebuilt and the list saved before QuestListUpdated, so listeners see the quest
        // already gone.
        quest.RemoveQuest();
        quests.Remove(quest);
        TotalQuestsCount--;

        HandleRequirements();
        Save();

        HubEvents.QuestListUpdated();

        WelbeVel.SocialPlatforms.PlayerStatsManager.Instance.IncrementStat(PlayerStatsUpdater.Quest_Completed, 1);
        WelbeVel.SocialPlatforms.SocialStatsManager.Instance.IncrementCollection(PlayerStatsUpdater.Quest_Completed);

        // The removed quest object is still held here, so its type can name the event.
        WelbeVel.Analytics.AnalyticsManager.CreateEvent("Quests", "Claimed " + quest.QuestType + " quest");
    }

    #endregion

    #region Methods
    /// <summary>
    /// Resetting before each rebuild stops flags from removed or finished quests lingering.
    /// </summary>
    static void ClearRequirements() {
        for(int i = 0; i < itemRequired.Length; ++i) {
            itemRequired[i] = false;
        }
        for(int i = 0; i < factionRequired.Length; ++i) {
            factionRequired[i] = false;
        }
        for(int i = 0; i < locationRequired.Length; ++i) {
            locationRequired[i] = false;
        }
    }

    /// <summary>
    /// Example: a Kill quest at 2 of 5 flags its faction; a Collect quest at 4 of 10 flags its
    /// item, but at 10 of 10 flags location entry 1 instead; a finished Deliver quest flags its own
    /// LocationID; ReachLocation always flags its location; ReachLevel flags nothing.
    /// </summary>
    static void HandleRequirements() {
        ClearRequirements();
        for(int i = 0; i < TotalQuestsCount; ++i) {
            switch(quests[i].QuestType) {
                case QuestType.Kill:
                    if(quests[i].CurrentAmount < quests[i].Amount) {
                        FactionType factionType = quests[i].FactionType;
                        factionRequired[(int)factionType] = true;
                    }
                    break;
                case QuestType.Collect:
                    if(quests[i].CurrentAmount < quests[i].Amount)
                    {
                        itemRequired[(int)quests[i].ItemType] = true;
                    }
                    else if (quests[i].CurrentAmount >= quests[i].Amount)
                    {
                        // Every finished Collect quest sets the same fixed entry, index 1,
                        // whatever LocationID it carries.
                        locationRequired[1] = true;
                    }
                    break;
                case QuestType.Deliver:
                    if(quests[i].CurrentAmount < quests[i].Amount) {
                        itemRequired[(int)quests[i].ItemType] = true;
                    }
                    else if (quests[i].CurrentAmount >= quests[i].Amount) {
                        locationRequired[(int)quests[i].LocationID] = true;
                    }
                    break;
                case QuestType.ReachLocation:
                    locationRequired[(int)quests[i].LocationID] = true;
                    break;
                case QuestType.ReachLevel:
                    break;
            }
        }
    }


    #endregion

    #region Progression Methods
    static void HandleProgression(Quest[] _quests, uint amount, bool additive = false) {
        int length = _quests.Length;

        // Kill reports add to progress while the other reports overwrite it with a total. Example:
        // a quest at 2 receiving 3 becomes 5 when additive, 3 when not.
        if(additive) {
            for (int i = 0; i < length; ++i) {
                _quests[i].CurrentAmountIncrease(amount);
            }
        } else { 
            for(int i = 0; i < length; ++i) {
                _quests[i].SetCurrentAmount(amount);
            }
        }

        // Flags are rebuilt here but nothing is saved; among the public overloads only the Kill
        // one calls Save afterwards.
        HandleRequirements();
    }

    /// <summary>
    /// Additive, so each call counts only the kills being reported, and saves.
    /// </summary>
    public static void HandleProgression(FactionType factionType, uint amount) {
        QuestType questType = QuestType.Kill;
        Quest[] questArray = quests.FindAll(x => x.QuestType == questType && x.FactionType == factionType).ToArray();
        HandleProgression(questArray, amount, true);
        Save();
    }

    /// <summary>
    /// The amount is a total, such as the hub plus ship sum passed by the inventory event handler.
    /// </summary>
    public static void HandleProgression(ItemType itemType, uint amount) {
        QuestType questType = QuestType.Collect;
        Quest[] questArray = quests.FindAll(x => x.QuestType == questType && x.ItemType == itemType).ToArray();
        HandleProgression(questArray, amount);
    }

    /// <summary>
    /// Matches on item and location, whereas the inventory event updates Deliver quests for the
    /// item at any location.
    /// </summary>
    public static void HandleProgression(ItemType itemType, LocationID location, uint amount) {
        QuestType questType = QuestType.Deliver;
        Quest[] questArray = quests.FindAll(x => x.QuestType == questType && x.LocationID == location && x.ItemType == itemType).ToArray();
        HandleProgression(questArray, amount);
    }

    /// <summary>
    /// Setting 1 meets the Amount of 1 that the location CreateQuest overload gives.
    /// </summary>
    public static void HandleProgression(LocationID location) {
        QuestType questType = QuestType.ReachLocation;
        Quest[] questArray = quests.FindAll(x => x.QuestType == questType && x.LocationID == location).ToArray();
        HandleProgression(questArray, 1);
    }

    #endregion

    #region Create
    #region Kill
    /// <summary>
    /// Returns null when full. Builds a Kill-style quest starting at 0 progress, with no item or
    /// location and the hub as reward inventory.
    /// </summary>
    public static Quest CreateQuest(QuestType questType, FactionType factionType, uint amount, uint reward, ItemType rewardType, uint experience) {
        if(!init) {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }
        if(TotalQuestsCount == QUESTS_MAX) {
            return null;
        } else {
            quests.Add(new Quest(questType, amount, factionType, ItemType.None, LocationID.None, reward, rewardType, experience, InventoryType.HubInventory, 0, MainQuestID.None, StoryQuestID.None));
            ++TotalQuestsCount;

            HandleRequirements();
            Save();

            // The new quest is the last element because Add appends and the count equals the list
            // length.
            return quests[TotalQuestsCount - 1];
        }
    }

    public static Quest CreateQuest(Quest quest)
    {
        if (!init)
        {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }
        if (TotalQuestsCount == QUESTS_MAX)
        {
            return null;
        }
        else
        {
            // Adds a new Quest built from the one passed in; unlike the other overloads this one
            // also raises QuestListUpdated.
            quests.Add(new Quest(quest, false));
            ++TotalQuestsCount;

            HandleRequirements();
            Save();

            HubEvents.QuestListUpdated();

            return quests[TotalQuestsCount - 1];
        }
    }

    #endregion
    #region Collect
    public static Quest CreateQuest(QuestType questType, ItemType itemType, uint amount, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory) {
        if(!init) {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }
        if(TotalQuestsCount == QUESTS_MAX) {
            return null;
        } else {
            // Progress starts from what the hub and the ship hold, as the inventory change event
            // counts it.
            uint currentAmount = (uint)(InventoryBehaviour.GetInventoryAmount(Account.Instance.HubInventory.Property, itemType) + InventoryBehaviour.GetInventoryAmount(Account.Instance.ShipInventory.Property, itemType));
            quests.Add(new Quest(questType, amount, FactionType.None, itemType, LocationID.None, reward, rewardType, experience, rewardInventory, currentAmount, MainQuestID.None, StoryQuestID.None));
            ++TotalQuestsCount;

            HandleRequirements();
            Save();

            return quests[TotalQuestsCount - 1];
        }
    }
    #endregion
    #region Deliver
    /// <summary>
    /// Progress starts at 0; the inventory event later sets it from the ship's amount of the item.
    /// </summary>
    public static Quest CreateQuest(QuestType questType, ItemType itemType, LocationID endLocation, uint amount, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory) {
        if(!init) {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }
        if(TotalQuestsCount == QUESTS_MAX) {
            return null;
        } else {
            quests.Add(new Quest(questType, amount, FactionType.None, itemType, endLocation, reward, rewardType, experience, rewardInventory, 0, MainQuestID.None, StoryQuestID.None));
            ++TotalQuestsCount;

            HandleRequirements();
            Save();

            return quests[TotalQuestsCount - 1];
        }
    }
    #endregion
    #region Location
    /// <summary>
    /// Amount is fixed at 1 so a single HandleProgression(LocationID) report completes it.
    /// </summary>
    public static Quest CreateQuest(QuestType questType, LocationID endLocation, uint reward,  ItemType rewardType, uint experience, InventoryType rewardInventory) {
        if(!init) {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }
        if(TotalQuestsCount == QUESTS_MAX) {
            return null;
        } else {
            quests.Add(new Quest(questType, 1, FactionType.None, ItemType.None, endLocation, reward, rewardType, experience, rewardInventory, 0, MainQuestID.None, StoryQuestID.None));
            ++TotalQuestsCount;

            HandleRequirements();
            Save();

            return quests[TotalQuestsCount - 1];
        }
    }
    #endregion
    #region MainQuests
    /// <summary>
    /// Compares MainQuest with the main quest line entry at the account's current index. Returns
    /// false when the line is finished, a matching quest is kept, or a quest was just created;
    /// returns true only when the level suffices but the AcceptedMainQuest pref is 0, which is also
    /// its default when unset.
    /// </summary>
    public static bool CheckMainQuest() {
        if(Account.Instance.CurrentMainQuestIndex >= Database.Instance.MainQuestline.MainQuestLineProperties.Length) {
            return false;
        }

        MainQuestProperties mainQuestProperties = Database.Instance.MainQuestline.MainQuestLineProperties[Account.Instance.CurrentMainQuestIndex];
        // A matching ReachLevel quest is kept while the level is still short and replaced once it
        // is reached; any other matching quest is kept as it is.
        if(MainQuest != null && MainQuest.MainQuestID == mainQuestProperties.ID) {
            if(MainQuest.QuestType == QuestType.ReachLevel) {
                if(Account.Instance.Level < mainQuestProperties.LevelRequired) {
                    return false;
                }
            } else {
                return false;
            }
        }

        if(Account.Instance.Level < mainQuestProperties.LevelRequired) {
            // Amount carries the required level, with no reward and the LevelUp ID.
            CreateMainQuest(QuestType.ReachLevel, (uint)mainQuestProperties.LevelRequired, LocationID.None, 0, ItemType.None, 0, InventoryType.HubInventory, MainQuestID.LevelUp);
            HubEvents.MainQuestUpdated();
            return false;
        }
        if(SecurePlayerPrefs.GetInt("AcceptedMainQuest", 0) == 0)
            return true;

        int experience = RewardManager.GetExperienceFromMainQuestLevel(mainQuestProperties.LevelRequired);
        float reward = RewardManager.GetMainQuestReward(mainQuestProperties.LevelRequired);

        // Writes the computed reward, truncated to int, back into the quest line entry.
        mainQuestProperties.Reward = (int)reward;
        // Amount again carries the required level; the target is the entry's mission location.
        CreateMainQuest(QuestType.ReachLocation, (uint)mainQuestProperties.LevelRequired, mainQuestProperties.MissionLocation, (uint)reward, ItemType.None, (uint)experience, InventoryType.HubInventory, mainQuestProperties.ID);
        HubEvents.MainQuestUpdated();

        return false;
    }
    /// <summary>
    /// Replaces MainQuest without adding it to the list, so the QUESTS_MAX check does not apply,
    /// and HandleRequirements and Save, which read only the list, leave it out of the flags and the
    /// saved list.
    /// </summary>
    public static Quest CreateMainQuest(QuestType questType, uint amount, LocationID endLocation, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory, MainQuestID mainQuestID) {
        if(!init) {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }
        
        MainQuest = new Quest(questType, amount, FactionType.None, ItemType.None, endLocation, reward, rewardType, experience, rewardInventory, 0, mainQuestID, StoryQuestID.None);

        HandleRequirements();
        Save();

        return MainQuest;
    }

    public static void ClearMainQuest() {
        MainQuest = null;
    }
    #endregion
    #region StoryQuests
    /// <summary>
    /// Same flow as CheckMainQuest without a return value or acceptance check: StoryQuest is
    /// cleared once the line is finished, rewards use the main-quest formulas, and the target
    /// location is always Story_Quest.
    /// </summary>
    public static void CheckStoryQuest() {
        if(Account.Instance.CurrentStoryQuestIndex >= Database.Instance.StoryQuestline.StoryQuestLineProperties.Length) {
            StoryQuest = null;
            return;
        }

        StoryQuestProperties storyQuestProperties = Database.Instance.StoryQuestline.StoryQuestLineProperties[Account.Instance.CurrentStoryQuestIndex];
        if(StoryQuest != null && StoryQuest.StoryQuestID == storyQuestProperties.ID) {
            if(StoryQuest.QuestType == QuestType.ReachLevel) {
                if(Account.Instance.Level < storyQuestProperties.LevelRequired) {
                    return;
                }
            } else {
                return;
            }
        }

        if(Account.Instance.Level < storyQuestProperties.LevelRequired) {
            CreateStoryQuest(QuestType.ReachLevel, (uint)storyQuestProperties.LevelRequired, LocationID.None, 0, ItemType.None, 0, InventoryType.HubInventory, StoryQuestID.LevelUp);
            HubEvents.StoryQuestUpdated();
            return;
        }

        int experience = RewardManager.GetExperienceFromMainQuestLevel(storyQuestProperties.LevelRequired);
        float reward = RewardManager.GetMainQuestReward(storyQuestProperties.LevelRequired);

        storyQuestProperties.Reward = (int)reward;
        CreateStoryQuest(QuestType.ReachLocation, (uint)storyQuestProperties.LevelRequired, LocationID.Story_Quest, (uint)reward, ItemType.None, (uint)experience, InventoryType.HubInventory, storyQuestProperties.ID);
        HubEvents.StoryQuestUpdated();
    }
    /// <summary>
    /// Like CreateMainQuest, StoryQuest is held outside the list, so it is not counted against
    /// QUESTS_MAX or included in the flags and saved list.
    /// </summary>
    public static Quest CreateStoryQuest(QuestType questType, uint amount, LocationID endLocation, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory, StoryQuestID storyQuestID) {
        if(!init) {
            Initialise();
            Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
        }

        StoryQuest = new Quest(questType, amount, FactionType.None, ItemType.None, endLocation, reward, rewardType, experience, rewardInventory, 0, MainQuestID.None, storyQuestID);

        HandleRequirements();
        Save();

        return StoryQuest;
    }

    public static void ClearStoryQuest() {
        StoryQuest = null;
    }
    #endregion
    #endregion

    #region SetData
    /// <summary>
    /// Hands over the whole list; it is called after every create, abandon, claim and Kill progress
    /// report.
    /// </summary>
    static void Save() {
        Account.Instance.SetQuestData(quests);
    }
    #endregion
}
