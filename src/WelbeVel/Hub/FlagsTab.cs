/*
 * Holds per-flag-category unlock levels and price factors for the flags menu, looked up by
 * category.
 */
namespace WelbeVel.Hub
{
    using System;
    using UnityEngine;

    public class FlagsTab : MenuTab
    {
        #region Variables

        public UnlockInfo[] Unlocks;

        #endregion Variables

        /// <summary>
        /// Returns the configured entry itself, so changing it changes the asset's data. With no
        /// match, a new entry with LockedLevel 0 and Price 1 comes back instead of null.
        /// </summary>
        public UnlockInfo GetFlagUnlockInfo(FlagCategory FlagCategory)
        {
            var UnlockInfo = Array.Find(Unlocks, x => x.FlagCategory == FlagCategory);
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

            public FlagCategory FlagCategory;
            public int LockedLevel;

            [Range(0, 1)]
            public float Price = 1;

            #endregion Variables
        }
    }
}
