using System;
using UnityEngine;

/// <summary>
/// A campaign mission's texts and what it pays per difficulty (0 Normal, 1 Hard, 2 Veteran); the
/// mission offers the difficulties it has rewards for.
/// </summary>
[CreateAssetMenu(fileName = "Mission", menuName = "Warships/Mission", order = 1)]
public class MissionDataObject : ScriptableObject
{
    public string TitleLocalisationID;
    public string SubTitle;
    public string DescriptionLocalisationID;
    [TextArea]
    public string Description;

    public Reward[] Rewards = new Reward[0];

    [Serializable]
    public class Reward
    {
        public int Money;
        public int Gold;
    }

    public bool HasDifficulty(int difficulty)
    {
        return difficulty >= 0 && Rewards != null && difficulty < Rewards.Length;
    }

    /// <summary>
    /// Money and gold paid on that difficulty (0 when the mission doesn't offer it).
    /// </summary>
    public void GetReward(int difficulty, out int money, out int gold)
    {
        money = 0;
        gold = 0;
        if (HasDifficulty(difficulty))
        {
            money = Rewards[difficulty].Money;
            gold = Rewards[difficulty].Gold;
        }
    }
}
