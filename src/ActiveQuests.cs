/*
 * Fills a quest page's slots with the quests for the page's location. SetQuests builds the list
 * when the page is enabled, or when SetLocationID runs after initialization. For the hub, each
 * generated account quest record is wrapped in a new Quest tagged with its list index. For any
 * other location, the quests come from QuestManager. Both paths show one slot per quest and hide
 * the rest, and differ only in the third flag passed to SetQuest.
 */
using System.Collections.Generic;

public class ActiveQuests : QuestPage
{
    public LocationID LocationID;
    
    protected override void OnEnable()
    {
        base.OnEnable();

        // LocationID.None means no location has been assigned yet, so the slots keep their current
        // content until SetLocationID supplies one.
        if (LocationID != LocationID.None)
        {
            SetQuests();
        }
    }

    private void SetHubQuests(List<Quest> newQuests)
    {
        int totalAmount = QuestSlots.Length;
        int currentAmount = newQuests.Count;
        // Walks every slot, not every quest. With 5 slots and 3 quests, slots 0-2 show quests and
        // slots 3-4 are hidden; quests beyond the slot count are never shown.
        for (int i = 0; i < totalAmount; i++)
        {
            if ( i < currentAmount)
            {
                QuestSlots[i].SetQuest(newQuests[i], true, true);
                QuestSlots[i].gameObject.SetActive(true);
            }
            else
            {

                QuestSlots[i].gameObject.SetActive(false);
            }
        }
    }

    private void SetQuests()
    {
        List<Quest> newQuests = new List<Quest>();

        if (LocationID == LocationID.Hub)
        {
            for (int i = 0; i < Account.Instance.generatedQuests.Property.Count; i++)
            {
                QuestData _data = Account.Instance.generatedQuests.Property[i].quests;
                Quest _quest = new Quest(
                _data.QuestType,
                _data.Amount,
                _data.FactionType,
                _data.ItemType,
                _data.LocationID,
                _data.Reward,
                _data.RewardType,
                _data.Experience,
                _data.RewardInventory, 
                _data.CurrentAmount, _data.QuestID,
                _data.MainQuestID,
                _data.StoryQuestID);
                // Records the index of the generatedQuests entry this Quest was built from.
                _quest.location = i;
                newQuests.Add(_quest);
            }
            SetHubQuests(newQuests);
        }
        else
        {
            // Quests for non-hub locations come as an array from QuestManager rather than from the
            // account.
            Quest[] quests = QuestManager.GetQuestsByLocationID(LocationID);
            SetMissionMapQuests(quests);
        }
    }

    private void SetMissionMapQuests(Quest[] quests)
    {
        int totalAmount = QuestSlots.Length;
        int currentAmount = quests.Length;
        for (int i = 0; i < totalAmount; i++)
        {
            if (i < currentAmount)
            {
                QuestSlots[i].SetQuest(quests[i], true, false);
                QuestSlots[i].gameObject.SetActive(true);
            }
            else
            {

                QuestSlots[i].gameObject.SetActive(false);
            }
        }
    }

    protected override void OnDisable()
    {
    }

    private void AcceptQuest(QuestObjectiveUI quest)
    {
    }

    public override void SetLocationID(LocationID id, WelbeVel.Hub.MenuBaseData MenuData)
    {
        LocationID = id;
        // Before initialization only the id is stored here, and no slots are touched.
        if (initialized)
        {
            SetQuests();
        }
    }
}
