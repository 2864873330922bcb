using System.Globalization;
using UnityEngine;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// The player's statistics (ships destroyed, shots, missions, play time ...), by the ids in
    /// PlayerStatsUpdater. Each total is kept in the profile (SecurePlayerPrefs, key
    /// "PlayerStats_" + id), so it outlives a restart and goes with a profile reset.
    /// </summary>
    public class PlayerStatsManager : Singleton<PlayerStatsManager>
    {
        private const string KeyPrefix = "PlayerStats_";

        public void IncrementStat(string id, long amount)
        {
            Add(id, amount);
        }

        /// <summary>
        /// For totals with fractions; GetStat reads them back in whole units.
        /// </summary>
        public void IncrementDouble(string id, double amount)
        {
            Add(id, amount);
        }

        /// <summary>
        /// The total so far in whole units; 0 for a stat never counted.
        /// </summary>
        public long GetStat(string id)
        {
            return (long)Read(id);
        }

        private void Add(string id, double amount)
        {
            if (string.IsNullOrEmpty(id))
            {
                Debug.LogWarning("PlayerStatsManager: stat without an id");
                return;
            }

            double total = Read(id) + amount;
            SecurePlayerPrefs.SetString(KeyPrefix + id, total.ToString("R", CultureInfo.InvariantCulture));
        }

        private double Read(string id)
        {
            double total;
            string stored = SecurePlayerPrefs.GetString(KeyPrefix + id, string.Empty);
            if (double.TryParse(stored, NumberStyles.Float, CultureInfo.InvariantCulture, out total))
            {
                return total;
            }
            return 0d;
        }
    }
}
