using System;
using UnityEngine;

namespace WelbeVel.SpinTheWheel
{
    /// <summary>
    /// A wheel of weighted rewards with a saved number of spins. Every new day grants DailySpins
    /// more spins; claiming an item spends one. Spins, the day of the last grant and the last
    /// claimed item are saved in PlayerPrefs.
    /// </summary>
    public abstract class SpinTheWheelBase : MonoBehaviour
    {
        [Header("Wheel")]
        public SpinTheWheelItem[] WheelItems = new SpinTheWheelItem[0];
        /// <summary>
        /// Spins granted on each new day.
        /// </summary>
        public int DailySpins = 1;
        public string SaveId = "DailySpin";

        private int spinCount;
        private string lastSpinDay;
        private int lastClaimedItem = -1;

        public int SpinCount
        {
            get { return spinCount; }
        }

        protected virtual void Awake()
        {
            spinCount = PlayerPrefs.GetInt(SaveId + "_Spins", 0);
            lastSpinDay = PlayerPrefs.GetString(SaveId + "_LastDay", string.Empty);
            lastClaimedItem = PlayerPrefs.GetInt(SaveId + "_LastItem", -1);
        }

        /// <summary>
        /// Called whenever the spins may have changed; grants the day's spins on a new day.
        /// </summary>
        protected virtual void SpinChanged()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (lastSpinDay != today)
            {
                lastSpinDay = today;
                spinCount += DailySpins;
                Save();
            }
        }

        /// <summary>
        /// A random item index, each item weighted by its Weight; -1 when the wheel is empty.
        /// </summary>
        public int GetGenerateItem()
        {
            float total = 0f;
            for (int i = 0; i < WheelItems.Length; i++)
            {
                total += Mathf.Max(0f, WheelItems[i].Weight);
            }
            if (WheelItems.Length == 0)
            {
                return -1;
            }
            if (total <= 0f)
            {
                return UnityEngine.Random.Range(0, WheelItems.Length);
            }

            float pick = UnityEngine.Random.Range(0f, total);
            for (int i = 0; i < WheelItems.Length; i++)
            {
                pick -= Mathf.Max(0f, WheelItems[i].Weight);
                if (pick < 0f)
                {
                    return i;
                }
            }
            return WheelItems.Length - 1;
        }

        /// <summary>
        /// The item was won: one spin is spent.
        /// </summary>
        public void ItemClaimed(int index)
        {
            spinCount = Mathf.Max(0, spinCount - 1);
            lastClaimedItem = index;
        }

        public void Save()
        {
            PlayerPrefs.SetInt(SaveId + "_Spins", spinCount);
            PlayerPrefs.SetString(SaveId + "_LastDay", lastSpinDay ?? string.Empty);
            PlayerPrefs.SetInt(SaveId + "_LastItem", lastClaimedItem);
            PlayerPrefs.Save();
        }
    }
}
