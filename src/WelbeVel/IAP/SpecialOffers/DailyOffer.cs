/*
 * Runs a weekday-scheduled offer as a state machine whose progress persists in SecurePlayerPrefs.
 * Initialize builds the machine and loads saved data, which picks the first state, and Update
 * ticks it; the Begin_ and Update_ methods below are named after the State values they handle.
 * FindNextSuitableDaily picks today's eligible slot with the shortest remaining delay, then either
 * waits (WaitForDelay) or stamps its times and product (ResetDailyTime) before CountDown, which
 * ends on expiry or purchase and searches again. With nothing eligible it idles in WaitADay until
 * the UTC weekday changes. Offers (configuration) and offersData (saved state) are parallel lists
 * sharing indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.IAP.UI;
using WelbeVel.TimeHelper;

namespace WelbeVel.IAP.SpecialOffers
{
    public class DailyOffer : SpecialOfferBase {
		protected enum State {
			None,
 			FindNextSuitableDaily,
			WaitForDelay,
			ResetDailyTime,
			CountDown,
			WaitADay,
		}

		public List<DailyOfferInfo> Offers = new List<DailyOfferInfo>();
		[IAPProductsName]
		public string DefaultProduct;

		/// <summary>
		/// Saved runtime state with one entry per Offers entry at the same index; Load and
		/// InitializeSpecialOffer rebuild it when the counts differ.
		/// </summary>
		protected List<DailyOfferData> offersData = new List<DailyOfferData>();
		/// <summary>
		/// Index into Offers of the active slot, or -1 when none is active; it is saved, so it
		/// survives restarts.
		/// </summary>
		protected int currentProductIndex = -1;
		protected int nextProductIndex;

		protected DayOfWeek dailyAvailableWeek;

		/// <summary>
		/// Not stored in the asset, so each session starts unloaded and the first Initialize or
		/// GetProduct reads the saved data.
		/// </summary>
		[NonSerialized]
		protected bool dataLoaded;

		protected StateMachine<State> state;
        public override bool IsSpecialOffer
        {
            get
            {
				if (state == null) {
					return false;
				}
				return state.currentState == State.CountDown;
			}
            protected set
            {

            }
        }

        /// <summary>
        /// Each call replaces the machine. If data is already loaded it only re-derives the
        /// starting state; otherwise Load does that after reading storage.
        /// </summary>
        public override void Initialize() {
			state = new StateMachine<State>(this);

			if (!dataLoaded) {
				Load();
			}
			else {
				InitializeSpecialOffer();
			}
		}

		public override void Update () {
			if (state != null) {
				state.Update();
			}
		}

		/// <summary>
		/// Chooses the starting state from saved data. No offers clears the index, and an
		/// out-of-range index searches afresh. A saved index resumes CountDown unless its countdown
		/// tick has passed, in which case it logs the expiry and searches. Without a machine, as
		/// when GetProduct triggers Load before Initialize, it stops after the offer check.
		/// </summary>
		protected virtual void InitializeSpecialOffer() {
			DateTime currentTime = DateTime.UtcNow;
			if (Offers == null || Offers.Count == 0) {
				currentProductIndex = -1;
				return;
            }

			if (state == null) {
				return;
			}

			if (currentProductIndex < 0 || currentProductIndex >= Offers.Count) {
				state.SetState(State.FindNextSuitableDaily, false);
			}
			else {
				if (offersData == null || offersData.Count != Offers.Count) {
					CreateDailyOffersData();
				}

				var offer = Offers[currentProductIndex];
				var offerData = offersData[currentProductIndex];
				if (offerData.CountDownTime - currentTime.Ticks <= 0) {
					Analytics.AnalyticsManager.CreateEvent("Purchases", "Special Offer " + GetProduct().ID + " has expired");
					state.SetState(State.FindNextSuitableDaily, false);
				}
				else {
					state.SetState(State.CountDown, false);
				}
			}
		}

		/// <summary>
		/// Custom timing counts from now. E.g. at 10:00 with a 2 h countdown and a 1 h delay, the
		/// offer ends at 12:00 and the slot is eligible again at 13:00, because the delay is added
		/// after the countdown. Otherwise both values end at 23:59:59 of the current UTC day.
		/// </summary>
		protected virtual void SetOfferTime(int index) {
			var offer = Offers[index];
			var offerData = offersData[index];
			var currentTime = DateTime.UtcNow;
			if (offer.CustomTime) {
				offerData.CountDownTime = currentTime.Add(offer.CountDownTime.GetTimeSpan()).Ticks;
				offerData.NextOfferDelay = currentTime.Add(offer.NextOfferDelay.GetTimeSpan() + offer.CountDownTime.GetTimeSpan()).Ticks;
            }
            else {
				DateTime endTime = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 23, 59, 59);
				offerData.CountDownTime = endTime.Ticks;
				offerData.NextOfferDelay = endTime.Ticks;
			}
		}

		// We dont check for expired dates or if the player has already bought the product
		// We just set the available product to the next in the List
		protected virtual void SetNewIAPProduct(int index) {
			var offer = Offers[index];
			var offerData = offersData[index];

			// No products no IAPProduct
			if (offer.ProductIds.Count == 0) {
				return;
			}

			// Holds only unpurchased products. Index keeps each entry's position in
			// offer.ProductIds, which is what CurrentProduct stores and GetProduct reads.
			var products = new List<ProductOrderInfo>();

			for (var i = 0; i < offer.ProductIds.Count; i++) {
				var id = offer.ProductIds[i];
				var iapProduct = IAPInfo.GetIAPProduct(id);
				// Remove products that are already has been bought
				if (iapProduct.IsPurchased) {
					continue;
                }

				var productOrderInfo = new ProductOrderInfo();
				productOrderInfo.Index = i;
				productOrderInfo.ProductId = id;
				productOrderInfo.IAPProduct = iapProduct;
				products.Add(productOrderInfo);
			}
			switch (offer.ProductOrder) {
				case ProductOrder.InOrder:
					// CurrentIndex walks the filtered list, while CurrentProduct holds the
					// ProductIds index. E.g. with three unpurchased products and CurrentIndex 0,
					// it moves to 1; if that entry is the product already shown, it moves to
					// (1+2)%3 = 0. An empty list gives CurrentProduct -1.
					offerData.CurrentIndex = products.Count == 0 ? 0 : (offerData.CurrentIndex + 1) % products.Count;
					var i = products.Count == 0 ? -1: products[offerData.CurrentIndex].Index;
					// If the new product index is the same as the current one, jump ahead
					if (offerData.CurrentProduct == i && products.Count > 0) {
						offerData.CurrentIndex = (offerData.CurrentIndex + 2) % products.Count;
						offerData.CurrentProduct = products.Count == 0 ? -1 : products[offerData.CurrentIndex].Index;
					}
					else {
						offerData.CurrentProduct = i;
                    }
					break;

				case ProductOrder.Random:
					offerData.CurrentProduct = products.Count == 0 ? -1 : products[Mathf.RoundToInt(UnityEngine.Random.Range(0, products.Count))].Index;
					break;
			}
			
		}

		/// <summary>
		/// True when the slot's configured EndDay is negative, or when the stored end tick is at or
		/// before now. A stored EndDay of 0, which stays unset until SetDayCount, counts as
		/// reached.
		/// </summary>
		protected bool CheckEndDay(int index) {
			if (Offers[index].EndDay >= 0) {
				return offersData[index].EndDay <= DateTime.UtcNow.Ticks;
            }

			return true;
		}

		#region State Methods
		protected virtual void Begin_FindNextSuitableDaily() {
			DateTime currentTime = DateTime.UtcNow;
			bool lessDelay = false;

			long lessDelayTime = long.MaxValue;
			int index = 0;

			// Non-custom offers end at 23:59:59, so no offer is started in the final UTC minute,
			// where it would last under a minute.
			if (currentTime.Hour == 23 && currentTime.Minute == 59) {
				state.SetState(State.WaitADay, false);
				return;
            }

			// Loop in all the ProductOffer 
			for (var i = 0; i < Offers.Count; i++) {
				if (i >= offersData.Count) {
					return;
				}
				var offer = Offers[i];
				var offerData = offersData[i];

				// Compare the the current day with the Offer day
				// No Products are already have been bought
				// Check if Offer already completed
				// Check StartDay

				if (currentTime.DayOfWeek == offer.Week &&
					!IsProductPurchased(offer.ProductIds) &&
					!offerData.Complete &&
					offerData.StartDay <= currentTime.Ticks &&
					CheckEndDay(i)) {

					// Elapsed delays clamp to 0, and the strict comparison keeps the earliest slot
					// on ties; e.g. delays of 0, 0 and 5 min pick the first.
					var delay = Math.Max(0, offerData.NextOfferDelay - currentTime.Ticks);
					if (delay < lessDelayTime) {
						lessDelay = true;
						lessDelayTime = delay;
						index = i;
					}
				}
			}

			// Check if we found a suitable Offer
			if (lessDelay) {
				var offer = Offers[index];
				var offerData = offersData[index];

				long delay = offerData.NextOfferDelay - currentTime.Ticks;
				// Check if we have a delay to make the Offer appear
				if (delay <= 0) {
					currentProductIndex = index;
					SetDayCount(currentProductIndex);
					state.SetState(State.ResetDailyTime, false);
				}
				else {
					currentProductIndex = -1;
					nextProductIndex = index;

					state.SetState(State.WaitForDelay, false);
				}
			}
			else {
				currentProductIndex = -1;
				state.SetState(State.WaitADay, false);
			}
		}

		protected virtual void Begin_WaitForDelay() {
			CallNewOfferEvent(this, false);
		}

		protected virtual void Update_WaitForDelay() {
			var offerData = offersData[nextProductIndex];

			// Check if we have reached the Delay
			if (offerData.NextOfferDelay - DateTime.UtcNow.Ticks <= 0) {
				currentProductIndex = nextProductIndex;
				state.SetState(State.ResetDailyTime, false);
			}
		}
		
		/// <summary>
		/// Stamps the times and picks the product, then saves before CountDown so a restart resumes
		/// this slot.
		/// </summary>
		protected virtual void Begin_ResetDailyTime() {
			SetOfferTime(currentProductIndex);
			SetNewIAPProduct(currentProductIndex);

			Save();

			state.SetState(State.CountDown, false);
		}
		
		protected virtual void Begin_CountDown() {
			CallNewOfferEvent(this, true);
		}

		protected virtual void Update_CountDown() {
			var offerData = offersData[currentProductIndex];
			// End of Count Down
			if (offerData.CountDownTime - DateTime.UtcNow.Ticks <= 0) {
				Analytics.AnalyticsManager.CreateEvent("Purchases", "Special Offer " + GetProduct().ID + " has expired");
				state.SetState(State.FindNextSuitableDaily, false);
            }

			// Check if player has purchase the product
			var product = GetProduct();
			// A purchase ends the countdown early. Custom slots then wait their NextOfferDelay
			// from now, and others are eligible at once, subject to FindNextSuitableDaily's
			// checks, including at least one unpurchased product.
			if (product != null && product.IsPurchased) {
				if (currentProductIndex != -1) {
					var offer = Offers[currentProductIndex];
					if (offer.CustomTime) {
						offerData.NextOfferDelay = DateTime.UtcNow.Add(offer.NextOfferDelay.GetTimeSpan()).Ticks;
					}
					else {
						offerData.NextOfferDelay = DateTime.UtcNow.Ticks;
                    }
				}
				else {
					offerData.NextOfferDelay = DateTime.UtcNow.Ticks;
				}
				state.SetState(State.FindNextSuitableDaily, false);
			}
		}

		protected virtual void Begin_WaitADay() {
			dailyAvailableWeek = DateTime.UtcNow.DayOfWeek;
			CallNewOfferEvent(this, false);
		}

		protected virtual void Update_WaitADay() {
			// Polled on each Update; comparing weekdays ends the wait at the next UTC midnight.
			if (DateTime.UtcNow.DayOfWeek != dailyAvailableWeek) {
				state.SetState(State.FindNextSuitableDaily, false);
			}
		}


		#endregion

		public override DateTime GetEndTime() {
			if (currentProductIndex >= 0) {
				return new DateTime(offersData[currentProductIndex].CountDownTime);
			}
			return new DateTime();
		}

		public virtual TimeSpan GetCountDownTime() {
			if (currentProductIndex >= 0) {
				var time = new DateTime(offersData[currentProductIndex].CountDownTime);
				var elapsedTime = time.Subtract(DateTime.UtcNow);
				if (elapsedTime.Ticks < 0) {
					return new TimeSpan();
                }
				return elapsedTime;
			}
			return new TimeSpan();
		}

		public override Products.IAPProduct GetProduct() {
			if (IAPInfo == null) {
				return null;
            }

			if (!dataLoaded) {
				Load();
			}

			if (currentProductIndex >= 0 && currentProductIndex < Offers.Count) {
				var offer = Offers[currentProductIndex];
				var offerData = offersData[currentProductIndex];
				// CurrentProduct is a ProductIds index set by SetNewIAPProduct; -1 means no
				// product was picked, so DefaultProduct is used.
				if (offerData.CurrentProduct != -1) {
					return IAPInfo.GetIAPProduct(offer.ProductIds[offerData.CurrentProduct]);
				}
			}

			return IAPInfo.GetIAPProduct(DefaultProduct);
		}

		public virtual void Save() {
			// Keys combine the runtime type name and the offer id, e.g. "DailyOffer_Index_" plus
			// id, so subclasses and separate offers keep separate records.
			var typeName = GetType().Name;
			SecurePlayerPrefs.SetInt(typeName + "_Index_" + id, currentProductIndex);
			SecurePlayerPrefs.SetString(typeName + "_OffersDataList_" + id, Serialize.SerializeToString.XmlSerializeToString(offersData));
			SecurePlayerPrefs.Save();
		}

		public virtual void DeleteSaveData() {
			var typeName = GetType().Name;
			SecurePlayerPrefs.DeleteKey(typeName + "_Index_" + id);
			SecurePlayerPrefs.DeleteKey(typeName + "_OffersDataList_" + id);
		}

		public virtual void Load() {
			var typeName = GetType().Name;
			currentProductIndex = SecurePlayerPrefs.GetInt(typeName + "_Index_" + id, -1);
			offersData = Serialize.SerializeToString.XmlDeserializeFromString<List<DailyOfferData>>(SecurePlayerPrefs.GetString(typeName + "_OffersDataList_" + id, string.Empty))
						 ?? CreateDailyOffersData();
			
			// A count mismatch, e.g. after slots are added to the asset, discards all saved slot
			// progress and rebuilds it.
			if (offersData.Count != Offers.Count) {
				offersData = CreateDailyOffersData();
				Save();
			}
			
			dataLoaded = true;
			InitializeSpecialOffer();
		}

		/// <summary>
		/// Also assigns offersData and saves it. StartDay and EndDay are day offsets from now; e.g.
		/// StartDay -1 makes a slot eligible from yesterday. With CountDaysAfterActivate set,
		/// EndDay stays 0 until SetDayCount.
		/// </summary>
		protected virtual List<DailyOfferData> CreateDailyOffersData() {
			var data = new List<DailyOfferData>();
			for (var i = 0; i < Offers.Count; i++) {
				var offerData = new DailyOfferData();
				// Set End of Day
				var offer = Offers[i];
                if (!offer.CountDaysAfterActivate)
                {
                    offerData.EndDay = DateTime.UtcNow.AddDays(offer.EndDay).Ticks;
                }
				offerData.StartDay = DateTime.UtcNow.AddDays(offer.StartDay).Ticks;
				
				data.Add(offerData);
			}
			offersData = data;
			Save();

			return data;
		}

		/// <summary>
		/// Sets the end day only on the first activation, since a non-zero EndDay is left alone.
		/// </summary>
		protected void SetDayCount(int index) {
			var offer = Offers[index];
			if (offersData[index].EndDay == 0 && offer.CountDaysAfterActivate) {
				offersData[index].EndDay = DateTime.UtcNow.AddDays(offer.EndDay).Ticks;
			}
		}
	}

	/// <summary>
	/// Settings for one weekday slot. StartDay and EndDay are day offsets, and a negative EndDay
	/// turns off the end check in CheckEndDay.
	/// </summary>
	[Serializable]
	public class DailyOfferInfo {
		public int StartDay = -1;
		public int EndDay = -1;
		public DayOfWeek Week;
		public bool CustomTime = false;
		[DisplayTime(true, true, true, false)]
		public TimeInfo CountDownTime;
		[DisplayTime(true, true, true, false)]
		public TimeInfo NextOfferDelay;
		public bool CountDaysAfterActivate = false;
		[Space]
		public ProductOrder ProductOrder;
		[IAPProductsName]
		public List<string> ProductIds;
	}

	/// <summary>
	/// Persisted per-slot state held as UTC ticks; XmlSerializer needs its public fields and
	/// parameterless constructor.
	/// </summary>
	[Serializable]
	public class DailyOfferData {
		public int CurrentIndex;
		public int CurrentProduct = -1;
		public long CountDownTime = 0;
		public long NextOfferDelay = 0;
		public bool Complete = false;

		public long StartDay = 0;
		public long EndDay = 0;

		public DailyOfferData() {

		}
	}

	public class ProductOrderInfo {
		public int Index;
		public string ProductId;
		public Products.IAPProduct IAPProduct;
	}
}
