/*
 * Contract for daily reward state: the current day and its limit, two time stamps and two reset
 * flags. Claims are tracked by index through ClaimReward and RewardClaimed.
 */
using System;

namespace WelbeVel.GamerServices.DailyReward.Model
{
    public interface IDailyRewardModel
    {
        int CurrentDay { get; set; }
        int MaxDays { get; set; }
        DateTime SecureTime { get; set; }
        DateTime LastRewardedTime { get; set; }
        bool ResetAfterAbscence { get; set; }
        bool ResetAfterMaxDays { get; set; }

        void ClaimReward(int index);
        bool RewardClaimed(int index);
        void Reset();
        void Init();
    }
}
