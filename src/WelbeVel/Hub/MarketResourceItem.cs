/*
 * Market cell showing one item: an icon, a fill bar for the current amount, a second bar for a
 * pending amount, a price label, and a state of UnLocked, Selected or Locked. Fill ratios divide
 * by the stored max amount, so with a max of 0, SetMaxAmount and SetCurrentAmount give empty bars.
 * The amount setters kill any running DOTween fill tween before starting a new one, then re-apply
 * the current state so visibility follows the new amounts. SetState toggles button selection and
 * interactivity, the lock overlays and the gray plane, and dims cells that hold nothing and are
 * not selected.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WelbeVel.UI;

namespace WelbeVel.Hub
{
    public class MarketResourceItem : MonoBehaviour
    {
        public UIButton Button;
		[Space]
        public Image Icon;
        public Image CurrentAmountImage;
        public Image AddAmountImage;
		[Space]
        public Text CurrentAmountText;
        public Text Price;
		[Space]
        public GameObject GrayPlane;
		public GameObject Locked;
		public GameObject UnLocked;
        [Space]
        public GameObject Frame;
        [Space]
        public Color AmountColorNormal = Color.white;
        public Color AmountColorSelected = Color.white;
        public CanvasGroup CanvasGroup;
        /// <summary>
        /// Alpha applied to empty, unselected cells; visible cells use 1.
        /// </summary>
        public float MaxAlpha = 0.6f;

        public ItemStats Stats
        {
            get;
            protected set;
        }

        public StateType CurrentState
        {
            get;
            protected set;
        }

        protected int _maxAmount;
        protected int _currentAmount;
        protected int _addAmount;
        protected Tween _currentAmountTween;
        protected Tween _addAmountTween;

        public virtual void SetProduct(ItemStats stats)
        {
            Stats = stats;
            if (Icon != null)
            {
                // The sprite is replaced only when the database returns an entry for the item
                // type; otherwise the existing sprite stays.
                Database.Item itemDatabase = Singleton<Database>.Instance.GetItem(stats.ItemType);
                if (itemDatabase != null)
                {
                    Icon.sprite = itemDatabase.Icon;
                }
            }
        }

        public virtual void SetMaxAmount(int value)
        {
            _maxAmount = value;

            if (CurrentAmountImage != null)
            {
                // A max of 0 gives an empty bar instead of dividing by zero; current 3 with max 12
                // gives 0.25. Both bars are set instantly here, with no tween.
                CurrentAmountImage.fillAmount = _maxAmount == 0 ? 0 : (float)_currentAmount / _maxAmount;
            }

            if (AddAmountImage != null)
            {
                AddAmountImage.fillAmount = _maxAmount == 0 ? 0 : (float)_addAmount / _maxAmount;
            }
        }

        public virtual void SetPrice(int value)
        { 
            if( Price != null)
            {
                Price.text = value.ToString();
            }
        }

        public virtual void SetCurrentAmount(int value, bool animate = true)
        {
            _currentAmount = value;

            if (_currentAmountTween != null)
            {
                // Killing the old tween keeps it from continuing to drive the fill after the new
                // target is set.
                _currentAmountTween.Kill();
            }

            if (CurrentAmountImage != null)
            {
                float amount = _maxAmount == 0 ? 0 : (float)value / _maxAmount;

                if(animate)
                {
                    // Animates over one second with an elastic in-out ease, so the bar can
                    // overshoot briefly before settling.
                    _currentAmountTween = CurrentAmountImage.DOFillAmount(amount, 1) .SetEase(Ease.InOutElastic);
                }
                else
                {
                    CurrentAmountImage.fillAmount = amount;
                }               
            }

            // Re-applies the same state because the frame and alpha depend on _currentAmount.
            SetState(CurrentState);
        }

        public virtual void SetAddAmount(int value,bool animate = true)
        {
            _addAmount = value;

            if (_addAmountTween != null)
            {
                _addAmountTween.Kill();
            }

            if (CurrentAmountText != null)
            {
                // The label shows the pending amount, not the current one. It is visible when the
                // cell is selected or the pending amount is non-zero.
                CurrentAmountText.gameObject.SetActive(CurrentState == StateType.Selected || value != 0);
                CurrentAmountText.text = value.ToString();
            }

            if (AddAmountImage != null)
            {
                // The pending bar stacks on top of the current amount: current 4, add 2, max 12
                // gives 0.5. A pending amount of 0 empties the bar.
                float amount = value == 0 ? 0 : (float)(_currentAmount + _addAmount) / _maxAmount;

                if (animate)
                {
                    _addAmountTween = AddAmountImage.DOFillAmount(amount, 1).SetEase(Ease.InOutElastic);
                }
                else
                {
                    AddAmountImage.fillAmount = amount;
                }
            }

            SetState(CurrentState);
        }

        public virtual void SetState(StateType state)
        {
            CurrentState = state;

            if (Button != null)
            {
                Button.Selected = state == StateType.Selected;
                // Only Locked disables the button; both UnLocked and Selected leave it
                // interactive.
                Button.Interactable = state != StateType.Locked;
            }

            if (Locked != null)
            {
                Locked.SetActive(state == StateType.Locked);
            }

			if (UnLocked != null)
			{
				UnLocked.SetActive(state != StateType.Locked);
			}

            if (CurrentAmountText != null)
            {
                // A Locked cell hides the label even with a pending amount; Selected always shows
                // it.
                CurrentAmountText.gameObject.SetActive(state == StateType.Selected || (state != StateType.Locked && _addAmount != 0));
                CurrentAmountText.color = state == StateType.Selected ? AmountColorSelected : AmountColorNormal;
            }

            if (GrayPlane != null)
            {
                // The gray plane covers both Selected and Locked cells; only UnLocked removes it.
                GrayPlane.SetActive(state != StateType.UnLocked);
            }

            // A cell is visible if it holds a current or pending amount or is selected. For
            // example, 0 current, 0 pending and UnLocked gives alpha MaxAlpha and hides the frame.
            bool isVisible = _currentAmount != 0 || _addAmount != 0 || state == StateType.Selected;

            if (CanvasGroup != null)
            {
                CanvasGroup.alpha = isVisible ? 1 : MaxAlpha;
            }

            if (Frame != null)
            {
                Frame.SetActive(isVisible);
            }
        }

        public enum StateType
        {
            UnLocked,
            Selected,
            Locked
        }
    }
}
