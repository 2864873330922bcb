using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A page of quest rows for a place (the hub or a settlement on the map). The last enabled page is
/// QuestPage.instance, whose quests QuestGenerator saves as the current quests.
/// </summary>
public abstract class QuestPage : MonoBehaviour
{
    public static QuestPage instance;

    [SerializeField]
    protected QuestObjectiveUI[] QuestSlots;

    /// <summary>
    /// Set once the page has found its rows, on its first enable.
    /// </summary>
    protected bool initialized;

    protected virtual void OnEnable()
    {
        // Rows not set in the Inspector are the page's own children.
        if (QuestSlots == null || QuestSlots.Length == 0)
        {
            QuestSlots = GetComponentsInChildren<QuestObjectiveUI>(true);
        }
        initialized = true;
        instance = this;
    }

    protected virtual void OnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// The quests shown in the page's active rows, in row order.
    /// </summary>
    public Quest[] GetQuests()
    {
        List<Quest> quests = new List<Quest>();
        if (QuestSlots != null)
        {
            for (int i = 0; i < QuestSlots.Length; i++)
            {
                if (QuestSlots[i] != null && QuestSlots[i].gameObject.activeSelf && QuestSlots[i].Quest != null)
                {
                    quests.Add(QuestSlots[i].Quest);
                }
            }
        }
        return quests.ToArray();
    }

    /// <summary>
    /// Points the page at a place; the menu data is the settlement's shop.
    /// </summary>
    public abstract void SetLocationID(LocationID id, WelbeVel.Hub.MenuBaseData MenuData);
}
