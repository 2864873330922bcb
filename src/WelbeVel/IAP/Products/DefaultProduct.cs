/*
 * Supplies display metadata for a store product, choosing field by field between store-localized
 * values and values set in the inspector, as LocalizationSettings directs. Before the store
 * Product is bound, a caller gets the inspector values at once and is also queued. Initialize
 * later calls every queued caller again with the store's metadata. A queued caller stays queued
 * until RemoveProductMetadata takes it out.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;
using WelbeVel.Notification;

namespace WelbeVel.IAP.Products
{
	[Serializable]
	public class LocalizationSettings
	{
		public bool UseLocalizedTitel 			= true;
		public bool UseLocalizedPrice 			= true;
		public bool UseLocalizedDescription 	= true;
	}
	
    public class DefaultProduct : IAPProduct
    {
        [Header("Product Info")] public bool ShowUI;
        public string Titel;
		
		[TermsPopup]
		public string LocalizedTitle;
		
        public float Price;
        public int IAPCurrencyPrice;
        public Sprite Sprite;
        public IconType pushNotificationIcon;
        [TextArea(5,5)]	public string Description;
		
		[SerializeField]
		protected LocalizationSettings localisationSettings = new LocalizationSettings();

		public LocalizationSettings LocalisationSettings { get { return localisationSettings; } }

		protected Action<ProductMetadata> metadataCallBack;

		public override void GetProductMetadata(Action<ProductMetadata> callback)
		{
			if (product != null)
			{
				// The ISO currency code always comes from the store, because no setting covers it.
				string localizedIsoCode 	= product.metadata.isoCurrencyCode;
				string localizedDescription = localisationSettings.UseLocalizedDescription ? product.metadata.localizedDescription : this.Description;
				decimal localizedPrice 		= localisationSettings.UseLocalizedPrice ? product.metadata.localizedPrice : (decimal)this.Price;
				// When the localized price is turned off, the string is built from Price with a
				// fixed euro prefix, so a Price of 3 gives "€ 3".
				string localizedPriceString = localisationSettings.UseLocalizedPrice ? product.metadata.localizedPriceString : "€ " + this.Price.ToString();
				string localizedTitle 		= localisationSettings.UseLocalizedTitel ? product.metadata.localizedTitle : this.Titel;

				callback.Invoke(new ProductMetadata(localizedPriceString, localizedTitle, localizedDescription, localizedIsoCode, localizedPrice));
			}
			else
			{
				// The callback is kept so that Initialize can send it the store metadata later.
				// This fallback price string has no currency symbol, and the ISO code is empty.
				metadataCallBack += callback;
				callback.Invoke(new ProductMetadata(Price.ToString(), Titel, Description, string.Empty, (decimal)Price));
			}
		}
		
		public void RemoveProductMetadata(Action<ProductMetadata> callback)
		{
			metadataCallBack -= callback;
		}
	

		public override void Initialize()
		{
			base.Initialize();
			
			// This is null when no callbacks are queued.
			if (metadataCallBack != null)
			{
				// The product must be assigned before Initialize runs. The store metadata is
				// passed on unchanged, without the per-field choices that GetProductMetadata
				// makes.
				metadataCallBack.Invoke(product.metadata);
			}
		}
		
		protected override void ProductPurchase()
		{
		}
    }
}
