using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.IAP.UI;

namespace WelbeVel.IAP.SpecialOffers.UI
{
	/// <summary>
	/// A store button that also shows the special offer running on its product: the discount
	/// badge and the time left (HH:MM:SS). Both are hidden while no offer runs on the product.
	/// </summary>
	public abstract class IAPButtonSpecialOffer : IAPButtonDefault {
		[Header("Special Offer")]
		public GameObject DiscountGameObject;
		public Text DiscountText;
		public Text TimerText;

		protected override void OnEnable() {
			base.OnEnable();
			UpdateOffer();
		}

		protected virtual void Update() {
			UpdateOffer();
		}

		private void UpdateOffer() {
			SpecialOfferBase offer = Singleton<IAPManager>.Instance.GetRunningOffer(IAPProduct);
			bool running = offer != null;

			if (TimerText != null) {
				TimerText.gameObject.SetActive(running);
			}

			if (running) {
				long ticksLeft = Math.Max(0L, offer.GetEndTime().Ticks - DateTime.UtcNow.Ticks);
				TimeSpan left = new TimeSpan(ticksLeft);
				SetTimeText(((int)left.TotalHours).ToString("00") + ":" + left.Minutes.ToString("00") + ":" + left.Seconds.ToString("00"));
			}

			// The badge is driven here only for discounted products; other buttons fill it
			// themselves.
			string discountText;
			if (IAPProduct != null && IAPUtility.GetSpecialOfferDiscount(IAPProduct, out discountText)) {
				if (DiscountGameObject != null) {
					DiscountGameObject.SetActive(running);
				}
				if (DiscountText != null) {
					DiscountText.text = discountText;
				}
			}
		}

		protected virtual void SetTimeText(string time) {
			if (TimerText != null) {
				TimerText.text = time;
			}
		}
	}
}
