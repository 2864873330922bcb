using System;
using UnityEngine;
using WelbeVel.Services.Api;

namespace WelbeVel.TimeTools
{
    /// <summary>
    /// UTC time that changing the device clock doesn't move: the last time the time server gave,
    /// plus the real time passed since. Until the server has answered (or when no server is set),
    /// it is the device clock.
    /// </summary>
    public static class ProtectedTime
    {
        private const string ServerSuccess = "Succes";

        /// <summary>
        /// The time server asked by ForceTimeUpdate; null means the device clock is used.
        /// </summary>
        public static IServerTime ServerTime;

        private static bool hasServerTime;
        private static DateTime serverUtc;
        private static float serverRealtime;

        /// <summary>
        /// Asks the time server again and raises TimeEvents.OnCheckResult with where the time now
        /// comes from.
        /// </summary>
        public static void ForceTimeUpdate()
        {
            if (ServerTime == null)
            {
                TimeEvents.CheckResult(hasServerTime ? HourCheckResult.ServerTime : HourCheckResult.DeviceTime);
                return;
            }

            ServerTime.GetServerTime((date, state) =>
            {
                if (state == ServerSuccess && date != default(DateTime))
                {
                    serverUtc = date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc);
                    serverRealtime = Time.realtimeSinceStartup;
                    hasServerTime = true;
                }
                else
                {
                    Debug.LogWarning("ProtectedTime: no server time (" + state + ")");
                }
                TimeEvents.CheckResult(hasServerTime ? HourCheckResult.ServerTime : HourCheckResult.DeviceTime);
            });
        }

        public static DateTime GetUTCTime()
        {
            if (hasServerTime)
            {
                return serverUtc.AddSeconds(Time.realtimeSinceStartup - serverRealtime);
            }
            return DateTime.UtcNow;
        }
    }
}
