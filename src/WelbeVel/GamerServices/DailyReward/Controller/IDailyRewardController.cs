/*
 * Contract for a daily reward controller that holds a model, a view and a service. It is
 * configured through Init and reports through the OnRewardedResult and OnRewarded events.
 */
using System;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.Service;
using WelbeVel.GamerServices.DailyReward.View;

namespace WelbeVel.GamerServices.DailyReward.Controller
{
    public interface IDailyRewardController
    {
        event Action<bool> OnRewardedResult;
        event Action<int> OnRewarded;

        IDailyRewardModel Model { get; set; }
        IDailyRewardView View { get; set; }
        IDailyRewardService Service { get; set; }

        bool RewardAvailable { get; set; }

        /// <summary>
        /// maxDays and the two reset flags line up with MaxDays, ResetAfterAbscence and
        /// ResetAfterMaxDays on IDailyRewardModel.
        /// </summary>
        void Init(int maxDays, bool resetAfterAbscence, bool resetAfterMaxDays);
        void CheckForReward();
    }
}
