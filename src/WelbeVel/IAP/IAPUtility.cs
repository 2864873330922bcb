/*
 * Static helpers that sort a spend amount or a ratio into spender tiers, and build discount text
 * for products that implement ISpecialOffer.
 */
using UnityEngine;
using WelbeVel.IAP.SpecialOffers;
using WelbeVel.IAP.Products;

namespace WelbeVel.IAP {
	public static class IAPUtility {
		public static SpenderType GetSpenderTypePrice(float price) {
			// Lower bounds are inclusive, so 5 is Mid and 30 is High.
			if (price < 5) {
				return SpenderType.Low;
			}
			else if (price < 30) {
				return SpenderType.Mid;
			}

			return SpenderType.High;
		}

		public static SpenderType GetSpenderTypePercentage(float percentage) {
			if (percentage < 0.3f) {
				return SpenderType.Low;
			}
			else if (percentage < 0.6f) {
				return SpenderType.Mid;
			}

			return SpenderType.High;
		}

		public static bool GetSpecialOfferDiscount(IAPProduct product, out string discountText) {
			var specialOffer = product as ISpecialOffer;
			if (specialOffer != null) {
				// The text carries a rich-text size tag; e.g. a Discount of 40 gives "40%
				// <Size=16>OFF</Size>".
				discountText = specialOffer.Discount + "% <Size=16>OFF</Size>";
				return true;
			}

			discountText = string.Empty;
			return false;
		}
	}
}
