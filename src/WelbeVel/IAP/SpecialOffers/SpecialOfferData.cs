/*
 * Persisted timing for one offer, with helpers that classify it as not yet started, running or
 * expired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.IAP.UI;

namespace WelbeVel.IAP.SpecialOffers
{
    [Serializable]
	public class SpecialOfferData {
		public string Id;
		public int PushNotificationId = -1;
		public long TimeLength;
		public long StartTime;

		public SpecialOfferData() { }

		public DateTime GetEndTime() {
			return new DateTime(StartTime + TimeLength);
		}

		public ValidType IsValid() {
			if (DateTime.UtcNow.Ticks - StartTime < 0) {
				return ValidType.NotReady;
			}
			else if ((DateTime.UtcNow.Ticks - StartTime) < new DateTime(TimeLength).Ticks) {
				return ValidType.Ready;
			}

			return ValidType.Expired;
		}
	}

	public static class SpecialOfferDataHelper {
		public static SpecialOfferData GetValidOfferData(this List<SpecialOfferData> specialOfferData) {
			// Returns the first Ready entry, skipping nulls, or null when there is none.
			return specialOfferData.Find(a => a != null && a.IsValid() == ValidType.Ready);
		}
	}
}
