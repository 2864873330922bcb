/*
 * Holds per-projectile price factors for the ammo menu as a ScriptableObject asset, looked up by
 * projectile type.
 */
namespace WelbeVel.Hub
{
    using System;
    using UnityEngine;

    public class AmmoTab : MenuTab
    {
        #region Variables

        public UnlockInfo[] Unlocks;

        #endregion Variables

        /// <summary>
        /// Returns the first configured entry for the type. When none matches, a new entry with
        /// Price 1 is returned instead, so callers never receive null.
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
