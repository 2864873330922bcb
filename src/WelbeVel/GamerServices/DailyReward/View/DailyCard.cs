/*
 * Drives one card of the daily reward screen. SetPageText fills its labels from CardNumber, Titel
 * and Ammount, and SetButtonState shows the locked, claimed or current look. Click, wired to the
 * button in Awake, raises OnClick once and then marks the card claimed. The optional Model lets
 * Click check whether the reward is already recorded before raising OnClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.GamerServices.DailyReward.Model;

namespace WelbeVel.GamerServices.DailyReward.View
{
    /// <summary>
    /// One day's reward card. Only the Current card can be clicked; Unlocked means its reward was
    /// already claimed, Locked that its day has not come.
    /// </summary>
    public class DailyCard : MonoBehaviour
    {
        public int CardNumber;
        public string Titel;
        public int Ammount;

        [SerializeField] private Text cardNumberText;
        [SerializeField] private Text titleText;
        [SerializeField] private Text amountText;
        [SerializeField] private Button button;
        [SerializeField] private GameObject lockedObject;
        [SerializeField] private GameObject claimedObject;
        [SerializeField] private GameObject currentObject;

        public UnityEvent OnClick = new UnityEvent();

        private IDailyRewardModel model;
        private RewardState state;

        public IDailyRewardModel Model
        {
            set { model = value; }
        }

        /// <summary>
        /// The button falls back to one on this object. With neither, Click can still be called
        /// from code or events.
        /// </summary>
        protected virtual void Awake()
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }
            if (button != null)
            {
                button.onClick.AddListener(Click);
            }
        }

        public void SetPageText()
        {
            if (cardNumberText != null)
            {
                cardNumberText.text = CardNumber.ToString();
            }
            if (titleText != null)
            {
                titleText.text = Titel;
            }
            if (amountText != null)
            {
                amountText.text = Ammount.ToString();
            }
        }

        public void SetButtonState(RewardState state)
        {
            this.state = state;
            if (button != null)
            {
                // Each state shows exactly one of the three overlay objects, and an overlay left
                // unassigned is simply skipped.
                button.interactable = state == RewardState.Current;
            }
            if (lockedObject != null)
            {
                lockedObject.SetActive(state == RewardState.Locked);
            }
            if (claimedObject != null)
            {
                claimedObject.SetActive(state == RewardState.Unlocked);
            }
            if (currentObject != null)
            {
                currentObject.SetActive(state == RewardState.Current);
            }
        }

        /// <summary>
        /// Claims the card: only a Current card whose reward the model has not recorded yet.
        /// </summary>
        public void Click()
        {
            if (state != RewardState.Current)
            {
                return;
            }
            // CardNumber counts from 1 while the model counts from 0, so card 3 asks about reward
            // 2. A reward already recorded only updates the look, so OnClick is not raised twice
            // for it.
            if (model != null && model.RewardClaimed(CardNumber - 1))
            {
                SetButtonState(RewardState.Unlocked);
                return;
            }

            OnClick.Invoke();
            // Setting Unlocked after OnClick makes a second click return at the state check.
            SetButtonState(RewardState.Unlocked);
        }
    }
}
