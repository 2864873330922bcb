/*
 * Holds the configured catalogue of IAP products and special offers as a ScriptableObject asset
 * loaded from Resources. It answers lookups by id, by product group or by exact runtime type. Each
 * query returns null when its backing array is null, instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers;

namespace WelbeVel.IAP
{
	[Serializable]
	public class IAPInfo : ScriptableObject {
		public const string FileName = "IAP";
		public const string SavePath = "Assets/Resources/WelbeVel/";

		public bool ShowDebugLogs;
		public bool TestMode = false;

        public IAPProduct[] IAPProducts = new IAPProduct[0];
        public SpecialOfferBase[] SpecialOffers = new SpecialOfferBase[0];

		/// <summary>
		/// Loads the asset from a Resources folder, so SavePath must sit under Resources/WelbeVel.
		/// </summary>
		public static IAPInfo LoadIAPInfo() {
			// Resources.Load returns null when no asset of this type exists at that path.
			return (IAPInfo)Resources.Load("WelbeVel/" + FileName, typeof(IAPInfo));
		}

		public IAPProduct GetIAPProduct(string id) {
			if (IAPProducts == null) {
				return null;
			}
			// Returns the first match, or null when no product has this id.
			return Array.Find(IAPProducts, a => a.ID == id);
		}

		public IAPProduct[] GetProductGroup(string groupName) {
			if (IAPProducts == null) {
				return null;
			}
			// An unmatched group name yields an empty array, not null.
			return Array.FindAll(IAPProducts, a => a.ProductGroup == groupName);
		}

        public T[] GetIAPProducts<T>() where T: IAPProduct
        {
            if (IAPProducts == null)
            {
                return null;
            }

            List<T> IAPTypes = new List<T>();
            foreach(var IAP in IAPProducts)
            {
                // The type comparison is exact, so products of a subclass of T are left out.
                if(IAP.GetType() == typeof(T))
                {
                    IAPTypes.Add((T)IAP);
                }
            }
            return IAPTypes.ToArray();
        }

        public SpecialOfferBase GetSpecialOffer(string id) {
			if (SpecialOffers == null) {
				return null;
			}
			return Array.Find(SpecialOffers, a => a.ID == id);
		}

        public T[] GetSpecialOffers<T>() where T : SpecialOfferBase
        {
            if (SpecialOffers == null)
            {
                return null;
            }
            List<T> specialOfferTypes = new List<T>();
            foreach (var specialOffer in SpecialOffers)
            {
                // Same exact-type rule as GetIAPProducts, so subclasses of T are skipped.
                if (specialOffer.GetType() == typeof(T))
                {
                    specialOfferTypes.Add((T)specialOffer);
                }
            }
            return specialOfferTypes.ToArray();
        }
    }
}
