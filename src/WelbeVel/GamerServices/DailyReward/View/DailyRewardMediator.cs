/*
 * Builds a controller, model and service in Awake and wires them to the IDailyRewardView component
 * on the same GameObject, sizing the streak by the inspector Rewards array. MaxDays is set before
 * model.Init so the claimed flags get that length. The service's storage is assigned before
 * controller.Init, which loads through it. OnEnable and OnDisable attach and detach this object's
 * handlers on the controller events and the model's static OnRewardClaimed.
 */
using UnityEngine;
using WelbeVel.Utility;
using WelbeVel.GamerServices.DailyReward.Controller;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.Service;

namespace WelbeVel.GamerServices.DailyReward.View
{
    /// <summary>
    ///  This DailyRewardMediator wires the daily reward controller, model,
    ///  view and service together.
    /// </summary>
	public class DailyRewardMediator : MonoBehaviour
	{
		#region private references
		private IDailyRewardController controller;
		private IDailyRewardModel model;
		private IDailyRewardView view;
		private IDailyRewardService service;
		private ILoadSave LoadSave;
		#endregion

		#region serializable fields
		public bool ResetAfterAbscence;
        public bool ResetAfterMaxDays;
        public RewardModel[] Rewards;
		#endregion

		#region mediator methodes
		protected virtual void Awake()
		{
            controller = new DailyRewardController();
			model = new DailyRewardModel();
			// If the GameObject has no IDailyRewardView, this is null and the later view calls
			// throw.
			view = GetComponent<IDailyRewardView>();
			service = new DailyRewardService();

			// One streak day for each configured reward.
			model.MaxDays = Rewards.Length;        
			controller.Model = model;
			controller.View = view;
			controller.Service = service;
			view.Model = model;
            view.SetRewards(Rewards);
            
			service.LoadSave = new PlayerPrefsLoadSave();
            // OnEnable, which runs after Awake, removes this handler before adding it again, so the
            // view gets UpdateView once for each claim.
            DailyRewardModel.OnRewardClaimed += view.UpdateView;

            // Init raises OnRewardClaimed, so the view refreshes once here, before controller.Init
            // has loaded CurrentDay.
            model.Init();
			controller.Init(Rewards.Length, ResetAfterAbscence, ResetAfterMaxDays);
		}
        

        protected virtual void OnEnable()
        {
            // Awake assigns controller before Unity's first OnEnable, so this is null only if
            // Awake did not finish.
            if(controller != null)
            {
                controller.OnRewarded += controller_OnRewarded;
                controller.OnRewardedResult += controller_OnRewardedResult;
                DailyRewardModel.OnRewardClaimed -= view.UpdateView;
                DailyRewardModel.OnRewardClaimed += view.UpdateView;
            }
        }
        
        protected virtual void OnDisable()
        {
            if (controller != null)
            {
                controller.OnRewardedResult -= controller_OnRewardedResult;
                controller.OnRewarded -= controller_OnRewarded;
                DailyRewardModel.OnRewardClaimed -= view.UpdateView;
            }
            // Counts the days before CurrentDay whose flag is still false.
            int rewardIfNotClaimedYet = 0;
            for (int i = 0; i < model.CurrentDay; i++)
            {
                if (!model.RewardClaimed(i))
                    rewardIfNotClaimedYet++;
            }
        }

        private void controller_OnRewarded(int day)
        {
        }

        private void controller_OnRewardedResult(bool result)
        {
        }
        #endregion
    }
}
