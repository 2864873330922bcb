/*
 * A view that, outside the tutorial, waits DelayedCall seconds after Start and then opens
 * RewardMenu if the current day's reward is not yet claimed. Its other view methods do nothing.
 * Each Awake stores the instance in the static Instance, so the latest one wins.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.UI;
using WelbeVel.GamerServices.DailyReward.Model;

namespace WelbeVel.GamerServices.DailyReward.View
{
    public class DailyRewardMessage : MonoBehaviour, IDailyRewardView
    {
        private IDailyRewardModel model;
        public static DailyRewardMessage Instance;
        [MenuName] public string RewardMenu;

        public float DelayedCall = 2f;

        #region properties

        public IDailyRewardModel Model
        {
            get { return model; }
            set { model = value; }
        }
        #endregion
        #region  view methodes

        // Triggered from the model.
        public event System.Action<int> ClaimReward;

        // Triggered from the controller.
        private void Start()
        {
            // SetUpdate(true) runs the delay on unscaled time, so it still elapses while
            // Time.timeScale is 0.
            if (!AnalyticsManager.IsTutorial) DOVirtual.DelayedCall(DelayedCall, OnMenuLoaded).SetUpdate(true);
        }

        void OnMenuLoaded()
        {
            // Checks the flag at CurrentDay - 1; at day 0 the index is -1, which reads as
            // unclaimed, so the menu opens.
            if (!Model.RewardClaimed(model.CurrentDay - 1) && !Model.RewardClaimed(model.CurrentDay - 1))
            {
                MenuManager.Instance.OpenMenu(RewardMenu, false, true);
            }
        }

        public void SetRewards(RewardModel[] rewardModel)
        {
        }


        // Triggered from the controller too.
        public void ShowAvailable()
        {

        }

        // Triggered from the model.
        public void UpdateView()
        {

        }
        #endregion

        private void Awake()
        {
            Instance = this;
        }

    }
}
