/*
 * Contract for the daily reward backend. It fetches a time and a connectivity status, loads and
 * saves the current day and last rewarded time, and exposes an ILoadSave.
 */
using System;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward.Service
{
    public interface IDailyRewardService
    {
        ILoadSave LoadSave { get; set; }

        DateTime GetSecureTime();
        bool CheckInternetConnectivity();
        int LoadCurrentDay();
        DateTime LoadLastRewardedDay();
        void SaveCurrentDay(int day);
        void SaveLastRewardedDay(DateTime time);
    }
}
