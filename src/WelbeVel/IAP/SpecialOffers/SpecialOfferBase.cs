/*
 * Abstract base for special offers stored as ScriptableObject assets. Subclasses supply
 * Initialize, the product and the active flag. The base provides purchase checks against the
 * assigned IAPInfo, a deduplicated new-offer event and a static block counter.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.SpecialOffers
{
    public abstract class SpecialOfferBase : ScriptableObject, IProduct {
        [UnityEngine.SerializeField]
        protected string id;
        /// <summary>
        /// Not serialised, so it must be assigned before IsProductPurchased or product lookups run.
        /// </summary>
        [NonSerialized]
        public IAPInfo IAPInfo;

        public delegate void OfferEventHandler(SpecialOfferBase specialOffer, bool isSpecialOffer);
		protected event OfferEventHandler onNewOffer;

		public event OfferEventHandler OnNewOffer {
			add {
				// Adding the same handler twice leaves a single subscription.
				if (onNewOffer == null || !onNewOffer.GetInvocationList().Contains(value)) {
					onNewOffer += value;
				}
			}
			remove { onNewOffer -= value; }
		}
		
		public abstract bool IsSpecialOffer { get; protected set; }

        public string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Static, so it is shared by every offer. Each AddOfferBlocker needs a matching
        /// RemoveOfferBlocker; e.g. two adds and one remove still block.
        /// </summary>
        private static int offerBlockerCount = 0;
        public static void AddOfferBlocker() {
			offerBlockerCount++;
		}

		public static void RemoveOfferBlocker() {
			offerBlockerCount--;
		}

		public static bool SpecialOffersBlocked {
			get {
				return offerBlockerCount > 0;
			}
        }


        /// <summary>
        /// True only when every id counts as purchased. A null list, or an id unknown to IAPInfo,
        /// counts as purchased; e.g. [bought, unknown] gives true.
        /// </summary>
        protected bool IsProductPurchased(List<string> ProductIds) {
			if (ProductIds == null) {
				return true;
			}

			// Check if we have at least one product not purchased = return false
			bool isValid = true;
			foreach (var id in ProductIds) {
				if (!IsProductPurchased(id) && isValid) {
					isValid = false;
				}
			}
			return isValid;
		}

        protected bool IsProductPurchased(string ProductId) {
			var IAPProduct = IAPInfo.GetIAPProduct(ProductId);
			if (IAPProduct == null) {
				return true;
			}

			return IAPProduct.IsPurchased;
		}

		protected void CallNewOfferEvent(SpecialOfferBase specialOffer, bool isSpecialOffer) {
			if (onNewOffer != null) {
				onNewOffer(specialOffer, isSpecialOffer);
			}
		}

		public abstract void Initialize();
		public virtual void Update() { }

		public virtual DateTime GetEndTime() {
			return new DateTime();
		}

		public IAPProduct GetProduct<T>() where T: IAPProduct {
			// The cast throws InvalidCastException when the product is not a T.
			return (T)GetProduct();
		}

        public abstract IAPProduct GetProduct();
    }
}
