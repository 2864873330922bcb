using System;

/// <summary>
/// A live quest: kill ships of a faction, collect or deliver goods, reach a place or a level, or a
/// step of the main or story questline. Progress is CurrentAmount out of Amount; the reward is
/// paid once (RewardClaimed). QuestData is its save form.
/// </summary>
public class Quest
{
    public QuestType QuestType;
    public uint Amount;
    public uint CurrentAmount;
    public FactionType FactionType;
    public ItemType ItemType;
    public LocationID LocationID;

    public uint Reward;
    public ItemType RewardType;
    public uint Experience;
    public InventoryType RewardInventory;

    public int QuestID;
    public MainQuestID MainQuestID;
    public StoryQuestID StoryQuestID;
    public string Description;
    /// <summary>
    /// True while the quest is taken and running; cleared by RemoveQuest.
    /// </summary>
    public bool Actived;
    /// <summary>
    /// The quest's slot in the list it is shown in; -1 when it has none.
    /// </summary>
    public int location = -1;

    /// <summary>
    /// A new quest, with a fresh id from the account.
    /// </summary>
    public Quest(QuestType questType, uint amount, FactionType factionType, ItemType itemType, LocationID locationID, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory, uint currentAmount, MainQuestID mainQuestID, StoryQuestID storyQuestID)
        : this(questType, amount, factionType, itemType, locationID, reward, rewardType, experience, rewardInventory, currentAmount, Account.Instance.NewQuestID, mainQuestID, storyQuestID)
    {
    }

    /// <summary>
    /// A quest read back from its save, keeping its id.
    /// </summary>
    public Quest(QuestType questType, uint amount, FactionType factionType, ItemType itemType, LocationID locationID, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory, uint currentAmount, int questID, MainQuestID mainQuestID, StoryQuestID storyQuestID)
    {
        QuestType = questType;
        Amount = amount;
        FactionType = factionType;
        ItemType = itemType;
        LocationID = locationID;
        Reward = reward;
        RewardType = rewardType;
        Experience = experience;
        RewardInventory = rewardInventory;
        CurrentAmount = currentAmount;
        QuestID = questID;
        MainQuestID = mainQuestID;
        StoryQuestID = storyQuestID;
        Actived = true;
        Description = CreateDescription();
    }

    /// <summary>
    /// A copy of the quest. With newID the copy gets a fresh id from the account, otherwise it
    /// keeps the original's id.
    /// </summary>
    public Quest(Quest quest, bool newID)
        : this(quest.QuestType, quest.Amount, quest.FactionType, quest.ItemType, quest.LocationID, quest.Reward, quest.RewardType, quest.Experience, quest.RewardInventory, quest.CurrentAmount,
               newID ? Account.Instance.NewQuestID : quest.QuestID, quest.MainQuestID, quest.StoryQuestID)
    {
        Description = quest.Description;
        RewardClaimed = quest.RewardClaimed;
        location = quest.location;
    }

    public bool RewardClaimed { get; set; }

    public bool IsComplete
    {
        get { return CurrentAmount >= Amount; }
    }

    /// <summary>
    /// Called before the quest leaves its list (claimed or abandoned): it no longer runs or holds
    /// a slot.
    /// </summary>
    public void RemoveQuest()
    {
        Actived = false;
        location = -1;
    }

    /// <summary>
    /// Adds progress, never past Amount.
    /// </summary>
    public void CurrentAmountIncrease(uint amount)
    {
        SetCurrentAmount(CurrentAmount + amount);
    }

    /// <summary>
    /// Sets progress, never past Amount.
    /// </summary>
    public void SetCurrentAmount(uint amount)
    {
        CurrentAmount = Math.Min(amount, Amount);
    }

    /// <summary>
    /// A plain objective text such as "Kill 3 Pirates ships" or "Deliver 20 Lumber to Port Royal".
    /// </summary>
    private string CreateDescription()
    {
        switch (QuestType)
        {
            case QuestType.Kill:
                return "Kill " + Amount + " " + FactionType + " ships";
            case QuestType.Collect:
                return "Collect " + Amount + " " + ItemType;
            case QuestType.Deliver:
                return "Deliver " + Amount + " " + ItemType + " to " + LocationID;
            case QuestType.ReachLocation:
                return "Sail to " + LocationID;
            case QuestType.ReachLevel:
                return "Reach level " + Amount;
        }
        return QuestType.ToString();
    }
}
