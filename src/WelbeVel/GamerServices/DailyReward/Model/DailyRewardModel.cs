/*
 * Holds the streak state the controller works on: current and maximum day, the two reset flags,
 * and the check time and last reward time. It also keeps an array of per-day claimed flags, stored
 * as XML in SecurePlayerPrefs under "claimedRewards". OnRewardClaimed is static and shared by
 * every instance. Init subscribes UpdateRewards to it, so each claim and each LoadData rereads the
 * flags from storage and notifies any other subscribers, such as a view.
 */
using System;
using UnityEngine;
using WelbeVel.Serialize;

namespace WelbeVel.GamerServices.DailyReward.Model
{
    #region enums


    #endregion

    [System.Serializable]
    public class DailyRewardModel : IDailyRewardModel
    {
        private int currentDay;
        private int maxDays;
        private bool resetAfterAbsence;
        private bool resetAfterMaxDays;
        private DateTime secureTime;
        private DateTime lastRewardedTime;

        /// <summary>
        /// Index i holds the flag for reward day i + 1; the views read the current day's flag at
        /// CurrentDay - 1.
        /// </summary>
        private bool[] claimedRewards;

        /// <summary>
        /// Static, so subscribers stay attached across instances until they are removed.
        /// </summary>
        public static Action OnRewardClaimed;

        public void Init()
        {
            OnRewardClaimed += UpdateRewards;
            LoadData();
        }

        private void OnDisable()
        {
            OnRewardClaimed -= UpdateRewards;
        }

        protected void UpdateRewards()
        {
            // If deserialization yields null, an all-false array of maxDays entries is used
            // instead; maxDays must therefore be set before this runs.
            claimedRewards = SecurePlayerPrefs.GetString("claimedRewards", string.Empty).XmlDeserializeFromString<bool[]>() ?? new bool[maxDays];
        }

        public void LoadData()
        {
            // Reads first, then raises the action, so subscribers see the loaded flags; the raise
            // also runs UpdateRewards again through the Init subscription.
            UpdateRewards();
            if (OnRewardClaimed != null)
                OnRewardClaimed.Invoke();
        }

        #region properties
        public int CurrentDay
        {
            get { return currentDay; }
            set { currentDay = value; }
        }

        public int MaxDays
        {
            get { return maxDays; }
            set { maxDays = value; }
        }

        public DateTime SecureTime
        {
            get { return secureTime; }
            set { secureTime = value; }
        }

        public DateTime LastRewardedTime
        {
            get { return lastRewardedTime; }
            set { lastRewardedTime = value; }
        }
        public bool ResetAfterAbscence
        {
            get
            {
                return resetAfterAbsence;
            }

            set
            {
                resetAfterAbsence = value;
            }
        }
        public bool ResetAfterMaxDays
        {
            get
            {
                return resetAfterMaxDays;
            }
            set
            {
                resetAfterMaxDays = value;
            }
        }
        #endregion

        #region model methodes

        /// <summary>
        /// Starts a new streak: day, last reward time and the claimed flags are cleared; maxDays and
        /// the reset flags stay.
        /// </summary>
        public void Reset()
        {
            currentDay = 0;
            lastRewardedTime = DateTime.MinValue;
            // The new all-false array uses the current maxDays and is saved right away, so later
            // reads also see it cleared.
            claimedRewards = new bool[maxDays];
            SecurePlayerPrefs.SetString("claimedRewards", claimedRewards.XmlSerializeToString());
        }

        /// <summary>
        /// A missing array is created, and an array of the wrong size is resized to maxDays, which
        /// keeps the leading flags and pads with false. An index at or past the length sets
        /// nothing, but the flags are still saved and the action is still raised.
        /// </summary>
        public virtual void ClaimReward(int index)
        {

            if (claimedRewards == null)
                claimedRewards = new bool[maxDays];

            if (claimedRewards.Length != maxDays)
                Array.Resize(ref claimedRewards, maxDays);


            if (index < claimedRewards.Length)
                claimedRewards[index] = true;


            SecurePlayerPrefs.SetString("claimedRewards", claimedRewards.XmlSerializeToString());


            // Raising this runs UpdateRewards, which reloads the flags just saved.
            if (OnRewardClaimed != null)
                OnRewardClaimed.Invoke();
        }
        /// <summary>
        /// Out-of-range indices return false; for example, CurrentDay 0 gives index -1, which
        /// counts as unclaimed.
        /// </summary>
        public virtual bool RewardClaimed(int index)
        {
            if (claimedRewards == null)
                return false;

            if (index < 0 || index >= claimedRewards.Length)
                return false;

            return claimedRewards[index];
        }
        #endregion
    }
    #region SingleRewardDay
    [System.Serializable]
    public class RewardModel
    {
        #region Serializable variables
        public string Name;
        public int Amount;
        public string ShipName;
        public RewardType RewardType;
        #endregion
    }
    #endregion
}
