/*
 * Contract for the daily reward display. It takes reward models and a model, refreshes itself, and
 * exposes a ClaimReward event carrying an integer.
 */
using System;
using WelbeVel.GamerServices.DailyReward.Model;

namespace WelbeVel.GamerServices.DailyReward.View
{
    public interface IDailyRewardView
    {
        IDailyRewardModel Model { get; set; }

        event Action<int> ClaimReward;

        void SetRewards(RewardModel[] rewardModel);
        void UpdateView();
        void ShowAvailable();
    }
}
