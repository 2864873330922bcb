/*
 * Button actions that grant the experience needed for the next level, or add ten million hard
 * currency to the account.
 */
using UnityEngine;

public class LevelUpCheatREMOVETHIS : MonoBehaviour
{
    public LevelUpCheatREMOVETHIS()
    {
    }

    public void LevelUpCheat()
    {
        WelbeVel.Singleton<Account>.Instance.GainExperience(RewardManager.GetExperienceForLevelUp(WelbeVel.Singleton<Account>.Instance.Level));
    }

    public void FreeMoney()
    {
        WelbeVel.Singleton<Account>.Instance.HardCurrency += 10000000;
    }
}
