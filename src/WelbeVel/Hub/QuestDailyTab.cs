/*
 * Holds per-projectile price factors for the daily quest menu, looked up by projectile type.
 */
namespace WelbeVel.Hub
{
    using System;
    using UnityEngine;

    public class QuestDailyTab : MenuTab
    {
        #region Variables

        public UnlockInfo[] Unlocks;

        #endregion Variables

        /// <summary>
        /// Returns the first entry for the type, or a new entry with Price 1 when none matches, so
        /// the result is never null.
        /// </summary>
        public UnlockInfo GetFlagUnlockInfo(ProjectileType type)
        {
            var UnlockInfo = Array.Find(Unlocks, x => x.Type == type);
            if (UnlockInfo != null)
            {
                return UnlockInfo;
            }

            return new UnlockInfo();
        }

        [Serializable]
        public class UnlockInfo
        {
            #region Variables

            public ProjectileType Type;

            [Range(0, 1)]
            public float Price = 1;

            #endregion Variables
        }
    }
}
