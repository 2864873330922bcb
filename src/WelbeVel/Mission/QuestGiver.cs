using UnityEngine;

namespace WelbeVel.Mission
{
    /// <summary>
    /// A board of quest offers. Each row shows a generated quest the player can take; once a row's
    /// quest is taken, AcceptQuest decides what the row does next (here: offer a new quest).
    /// </summary>
    public abstract class QuestGiver : MonoBehaviour
    {
        [SerializeField]
        protected QuestObjectiveUI[] QuestSlots;

        /// <summary>
        /// Daily boards offer the bigger daily quests.
        /// </summary>
        protected virtual bool isDaily
        {
            get { return false; }
        }

        protected virtual void OnEnable()
        {
            // Rows not set in the Inspector are the board's own children.
            if (QuestSlots == null || QuestSlots.Length == 0)
            {
                QuestSlots = GetComponentsInChildren<QuestObjectiveUI>(true);
            }

            for (int i = 0; i < QuestSlots.Length; i++)
            {
                QuestSlots[i].OnAccept += AcceptQuest;
            }
        }

        protected virtual void OnDisable()
        {
            for (int i = 0; i < QuestSlots.Length; i++)
            {
                QuestSlots[i].OnAccept -= AcceptQuest;
            }
        }

        /// <summary>
        /// The row's quest was taken: the row offers a new one.
        /// </summary>
        protected virtual void AcceptQuest(QuestObjectiveUI quest)
        {
            quest.SetQuest(NewQuest(), true, true);
        }

        /// <summary>
        /// A new quest offer for one of the rows.
        /// </summary>
        internal Quest NewQuest()
        {
            return QuestGenerator.GenerateQuest(false, isDaily);
        }
    }
}
