/*
 * Holds per-special-type price factors for the special powers menu, looked up by type.
 */
namespace WelbeVel.Hub
{
    using System;
    using UnityEngine;

    public class SpecialPowersTab : MenuTab
    {
        #region Variables

        public UnlockInfo[] Unlocks;

        #endregion Variables

        /// <summary>
        /// Returns the first entry for the type, or a new entry with Price 1 when none matches, so
        /// the result is never null.
        /// </summary>
        public UnlockInfo GetFlagUnlockInfo(SpecialType type)
        {
            var UnlcoksInfo = Array.Find(Unlocks, x => x.Type == type);
            if (UnlcoksInfo != null)
            {
                return UnlcoksInfo;
            }

            return new UnlockInfo();
        }

        [Serializable]
        public class UnlockInfo
        {
            #region Variables
            public SpecialType Type;

            [Range(0, 1)]
            public float Price = 1;

            #endregion Variables
        }
    }
}
