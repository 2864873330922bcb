using System;

namespace WelbeVel.TimeTools
{
    /// <summary>
    /// Events of the protected clock.
    /// </summary>
    public static class TimeEvents
    {
        /// <summary>
        /// Raised after every time check (ProtectedTime.ForceTimeUpdate).
        /// </summary>
        public static event Action<HourCheckResult> OnCheckResult;

        public static void CheckResult(HourCheckResult result)
        {
            if (OnCheckResult != null)
            {
                OnCheckResult(result);
            }
        }
    }
}
