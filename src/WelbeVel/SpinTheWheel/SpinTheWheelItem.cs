using UnityEngine;
using WelbeVel;

namespace WelbeVel.SpinTheWheel
{
    /// <summary>
    /// One slice of the wheel: its reward (gold or gems), its chance weight, the message shown
    /// when it is won and the effect played on it.
    /// </summary>
    public class SpinTheWheelItem : MonoBehaviour
    {
        public enum RewardType
        {
            Gold,
            Gems,
        }

        public RewardType Reward;
        public int Amount;
        public float Weight = 1f;
        public string PopupMessage;
        public GameObject WinningEffect;

        public void PlayWinningEffect()
        {
            if (WinningEffect != null)
            {
                WinningEffect.SetActive(true);
            }
        }

        public void ResetEffect()
        {
            if (WinningEffect != null)
            {
                WinningEffect.SetActive(false);
            }
        }

        /// <summary>
        /// Pays the slice's reward into the account, with the currency effect from the slice.
        /// </summary>
        public void GetReward()
        {
            switch (Reward)
            {
                case RewardType.Gold:
                    Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(Amount, transform.position);
                    break;
                case RewardType.Gems:
                    Singleton<Account>.Instance.IapCurrencyProperty.AddCurrency(Amount, transform.position);
                    break;
            }
        }
    }
}
