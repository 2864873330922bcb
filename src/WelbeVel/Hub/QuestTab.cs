/*
 * Stores a minimum quest amount, restricted to 1–6 in the Inspector.
 */
namespace WelbeVel.Hub
{
    using UnityEngine;

    public class QuestTab : MenuTab
    {
        #region Variables

        [Range(1, 6)]
        public int MinQuestAmount = 2;

        #endregion Variables
    }
}
