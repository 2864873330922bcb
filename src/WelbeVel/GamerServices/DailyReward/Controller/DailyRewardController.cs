/*
 * Runs the daily-reward streak over a model, a view and a service, which must all be assigned
 * before Init because Init uses each of them. Init copies the settings into the model and loads
 * the day count and last reward time through the service. It stamps the model with the device
 * clock and decides whether a reward is due by comparing calendar dates. When a reward is due, it
 * raises OnRewardedResult, advances the day, raises OnRewarded and saves. Init also routes the
 * view's ClaimReward event to the model and repeats the view refresh on every
 * TimeEvents.OnCheckResult.
 */
using System;
using UnityEngine;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.Service;
using WelbeVel.GamerServices.DailyReward.View;
using WelbeVel.TimeTools;

namespace WelbeVel.GamerServices.DailyReward.Controller
{
    /// <summary>
    /// This contoller is to only run logic and trigger the corresponding, model, view and service layer.
    /// </summary>
    public class DailyRewardController : IDailyRewardController
    {
        private IDailyRewardModel model;
        private IDailyRewardView view;
        private IDailyRewardService service;

        /// <summary>
        /// Set by Init from the first reward check; OnTimeCheck reads it but does not recompute it.
        /// </summary>
        private bool rewardAvailable;
        /// <summary>
        /// Gates every Debug.Log call in CheckRewardResult.
        /// </summary>
        private bool DEBUG = false;
        /// <summary>
        /// Lets SetRewarded advance and save at most once for each controller instance, however
        /// often a reward check passes.
        /// </summary>
        private bool onlyOnce = true;

        #region events
        /// <summary>
        /// Raised by CheckForReward with true when a reward is due and false otherwise.
        /// </summary>
        public event Action<bool> OnRewardedResult;
        /// <summary>
        /// Raised with the day number after it has been incremented.
        /// </summary>
        public event Action<int> OnRewarded;
        #endregion

        #region properties
        public IDailyRewardModel Model
        {
            get { return model; }
            set { model = value; }
        }
        public IDailyRewardView View
        {
            get { return view; }
            set { view = value; }
        }
        public IDailyRewardService Service
        {
            get { return service; }
            set { service = value; }
        }
        public bool RewardAvailable
        {
            get { return rewardAvailable; }
            set { rewardAvailable = value; }
        }
        #endregion

        #region controller methodes
        /// <summary>
        /// The order matters: CheckRewardResult reads ResetAfterAbscence, CurrentDay and
        /// LastRewardedTime, so the settings and Load must come before it. When a reward is
        /// available, ShowAvailable runs CheckForReward, so CheckRewardResult is evaluated a second
        /// time.
        /// </summary>
        public void Init(int maxDays, bool resetAfterAbscence, bool resetAfterMaxDays)
        {
            model.ResetAfterAbscence = resetAfterAbscence;
            model.ResetAfterMaxDays = resetAfterMaxDays;
            model.MaxDays = maxDays;
            Load();
            if (CheckSecureTime())
            {
                rewardAvailable = CheckRewardResult();
                UpdateView();
                if (rewardAvailable)
                    ShowAvailable();
            }

            // Each claim raised by the view reaches the model's ClaimReward with the card index.
            view.ClaimReward += model.ClaimReward;

            TimeEvents.OnCheckResult += OnTimeCheck;
        }

        /// <summary>
        /// Uses the rewardAvailable value set in Init. Because of onlyOnce, a reward check that
        /// passes here does not advance the day again after the first time.
        /// </summary>
        private void OnTimeCheck(HourCheckResult hourCheckResult)
        {
            if (CheckSecureTime())
            {
                UpdateView();
                if (rewardAvailable)
                    ShowAvailable();
            }
        }
        /// <summary>
        /// The result event fires before SetRewarded, so OnRewardedResult(true) listeners run
        /// before OnRewarded.
        /// </summary>
        public void CheckForReward()
        {
            if (CheckRewardResult())
            {
                onRewardedResult(true);
                SetRewarded();
            }
            else
            {
                onRewardedResult(false);
            }
        }
        /// <summary>
        /// Save then stamps SecureTime as the last rewarded time, so after Reset the stored time is
        /// the current moment and not the DateTime.MinValue that the model's Reset sets.
        /// </summary>
        public void Reset()
        {
            model.Reset();
            Save();
        }
        public void UpdateView()
        {
            view.UpdateView();
        }
        /// <summary>
        /// With nothing stored, the service defaults give day 0 and DateTime.MinValue, which
        /// CheckRewardResult treats as a first-time player.
        /// </summary>
        public void Load()
        {
            model.CurrentDay = service.LoadCurrentDay();
            model.LastRewardedTime = service.LoadLastRewardedDay();
        }
        /// <summary>
        /// The stored last-rewarded time is the latest SecureTime, which is the moment of the last
        /// check, not of the claim. The model keeps the same time, so later checks compare with it.
        /// </summary>
        public void Save()
        {
            model.LastRewardedTime = model.SecureTime;
            service.SaveCurrentDay(model.CurrentDay);
            service.SaveLastRewardedDay(model.SecureTime);
        }
        #endregion

        #region controller private methodes
        /// <summary>
        /// The check runs before the view is told, so the day counter is already advanced when the
        /// view shows the reward.
        /// </summary>
        private void ShowAvailable()
        {
            CheckForReward();
            view.ShowAvailable();
        }

        /// <summary>
        ///  Sets the current time from the local device clock.
        /// </summary>
        private bool CheckSecureTime()
        {
            model.SecureTime = System.DateTime.Now;
            return true;
        }

        /// <summary>
        /// Example with MaxDays 7 and ResetAfterMaxDays set at CurrentDay 7: Reset stores day 0,
        /// the day becomes 1, OnRewarded(1) fires and day 1 is saved. With the flag off, the day
        /// becomes 8, OnRewarded(8) fires and nothing is saved.
        /// </summary>
        private void SetRewarded()
        {
            if (!onlyOnce)
                return;

            onlyOnce = false;

            // A finished cycle starts again at the first reward when ResetAfterMaxDays is set.
            if (model.ResetAfterMaxDays && model.CurrentDay >= model.MaxDays)
            {
                Reset();
            }

            model.CurrentDay++;
            onRewarded(model.CurrentDay);

            // Without ResetAfterMaxDays the counter can pass MaxDays in memory but is never saved
            // above MaxDays.
            if (model.CurrentDay <= model.MaxDays)
                Save();
        }

        /// <summary>
        /// Raises only when the event has at least one subscriber.
        /// </summary>
        private void onRewarded(int day)
        {
            if (OnRewarded != null)
                OnRewarded.Invoke(day);
        }

        private void onRewardedResult(bool result)
        {
            if (OnRewardedResult != null)
                OnRewardedResult.Invoke(result);
        }

        /// <summary>
        /// So much uglyness, but should be easy to maintain and follow. 
        /// </summary>
        private bool CheckRewardResult()
        {
            if (DEBUG) Debug.Log("DailyReward - @CheckForReward");

            if (model.CurrentDay == 0)
            {
                if (DEBUG) Debug.Log("RewardDay = 0 so return true.");
                return true;
            }
            if (model.CurrentDay > 0)
            {
                if (DEBUG) Debug.Log("RewardDay is above 0, so look futher.");

                if (model.LastRewardedTime == DateTime.MinValue)
                {
                    if (DEBUG) Debug.Log("LastRewardedTime is DateTime.MinValue, so nothing changed. Return false for now!");
                    return false;
                }

                if (model.LastRewardedTime != DateTime.MinValue)
                {
                    if (DEBUG) Debug.Log("LastRewardedTime is not DateTime.MinValue, so look futher.");

                    // Only the dates are compared, so a reward last given at 23:50 gives a gap of
                    // 1 at 00:10 the next day, just twenty minutes later.
                    int timeDifference = (model.SecureTime.Date - model.LastRewardedTime.Date).Days;

                    if (timeDifference > 0)
                    {
                        if (model.ResetAfterAbscence)
                        {
                            if (DEBUG) Debug.Log("ResetAfterAbsence is true, so check the difference between the two days: " + timeDifference);

                            if (timeDifference < 2)
                            {
                                if (DEBUG) Debug.Log("Difference is less then 2, so its whithin 1 day!");
                                return true;
                            }
                            else if (timeDifference >= 2)
                            {
                                if (DEBUG) Debug.Log("Difference is more then 2, so its more then 1 day! Reset progress and reward day one again.");
                                // Reset sets the day to 0 and saves; the first reward is offered
                                // again at once.
                                Reset();
                                return true;
                            }
                        }
                        if (DEBUG) Debug.Log("SecureTime DayOfYear is above of LastRewardedTime DayOfYear.");
                        if (DEBUG) Debug.Log("SecureTime DayOfYear: " + model.SecureTime.DayOfYear.ToString());
                        if (DEBUG) Debug.Log("LastRewardedTime DayOfYear: " + model.LastRewardedTime.DayOfYear.ToString());
                        return true;
                    }
                    else if (timeDifference < 0)
                    {
                        if (DEBUG) Debug.Log("SecureTime DayOfYear is under LastRewardedTime DayOfYear.");
                        if (DEBUG) Debug.Log("SecureTime DayOfYear: " + model.SecureTime.DayOfYear.ToString());
                        if (DEBUG) Debug.Log("LastRewardedTime DayOfYear: " + model.LastRewardedTime.DayOfYear.ToString());
                        return false;
                    }
                    else
                    {
                        if (DEBUG) Debug.Log("SecureTime DayOfYear is not above or under LastRewardedTime DayOfYear. Maybe its the same.");
                        if (DEBUG) Debug.Log("SecureTime DayOfYear: " + model.SecureTime.DayOfYear.ToString());
                        if (DEBUG) Debug.Log("LastRewardedTime DayOfYear: " + model.LastRewardedTime.DayOfYear.ToString());
                        return false;
                    }
                }
            }
            if (DEBUG) Debug.Log("Don't qualify for a reward!");
            return false;
        }
        #endregion
    }
}
