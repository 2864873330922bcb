using System;

/// <summary>
/// Save form of a Quest, written as XML with the account.
/// </summary>
[Serializable]
public class QuestData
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
    public bool Actived;
    public int location = -1;

    public QuestData()
    {
    }
}
