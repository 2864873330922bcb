/*
 * Sell-side market cell whose pending bar shows the pending amount on its own, instead of stacking
 * it on the current amount. Unlike the base version, SetAddAmount does not re-apply the state
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace WelbeVel.Hub
{
    public class MarketSellResourceItem : MarketResourceItem
    {
        public override void SetAddAmount(int value, bool animate = true)
        {
            _addAmount = value;

            if (_addAmountTween != null)
            {
                _addAmountTween.Kill();
            }

            if (CurrentAmountText != null)
            {
                CurrentAmountText.gameObject.SetActive(CurrentState == StateType.Selected || value != 0);
                CurrentAmountText.text = value.ToString();
            }

            if (AddAmountImage != null)
            {
                // Pending 3 with max 12 gives 0.25, whatever the current amount is; a pending
                // amount of 0 empties the bar.
                float amount = value == 0 ? 0 :(float)_addAmount / _maxAmount;

                if (animate)
                {
                    _addAmountTween = AddAmountImage.DOFillAmount(amount, 1).SetEase(Ease.InOutElastic);
                }
                else
                {
                    AddAmountImage.fillAmount = amount;
                }
            }
        }
    }
}
