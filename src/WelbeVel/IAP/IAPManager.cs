using System;
using UnityEngine;
using UnityEngine.Purchasing;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers;

namespace WelbeVel.IAP
{
	/// <summary>
	/// The store. Loads the products and special offers (IAPInfo), registers the products with
	/// Unity Purchasing under this platform's ids, buys through the store, and grants a product
	/// only when the store reports the purchase as made (ProcessPurchase), then raises OnPurchase.
	/// It also ticks the special offers.
	/// </summary>
	public class IAPManager : Singleton<IAPManager>, IStoreListener {
		public OnProductPurchaseEvent OnPurchase = new OnProductPurchaseEvent();

		protected IAPInfo info;
		protected IStoreController controller;
		protected IExtensionProvider extensions;

		/// <summary>
		/// From IAPInfo. In test mode purchases are not reported to analytics and subscriptions do
		/// not need a receipt.
		/// </summary>
		public bool TestMode {
			get { return info != null && info.TestMode; }
		}

		protected override void Ini() {
			info = IAPInfo.LoadIAPInfo();
			if (info == null) {
				Debug.LogError("IAPManager: no IAPInfo found in Resources/WelbeVel/" + IAPInfo.FileName);
				info = ScriptableObject.CreateInstance<IAPInfo>();
			}

			foreach (var offer in GetSpecialOffers()) {
				offer.IAPInfo = info;
				offer.Initialize();
			}

			InitializePurchasing();
		}

		protected virtual void InitializePurchasing() {
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			Platform platform = IAPIds.GetPlatform();

			foreach (var product in GetAllProducts()) {
				if (product == null || string.IsNullOrEmpty(product.ID)) {
					continue;
				}

				// The store id for this platform, else the global one, else the product id.
				string storeId = product.GlobalPlatformId;
				if (product.platformIds != null) {
					var platformId = Array.Find(product.platformIds, a => a != null && a.Platform == platform);
					if (platformId != null && !string.IsNullOrEmpty(platformId.Id)) {
						storeId = platformId.Id;
					}
				}
				if (string.IsNullOrEmpty(storeId)) {
					storeId = product.ID;
				}

				var ids = new IDs();
				ids.Add(storeId, GetStoreName(platform));
				builder.AddProduct(product.ID, product.productType, ids);
			}

			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// Unity Purchasing's store names.
		/// </summary>
		protected static string GetStoreName(Platform platform) {
			switch (platform) {
				case Platform.Iphone:
					return "AppleAppStore";
				case Platform.WindowsPhone:
					return "WinRT";
				default:
					return "GooglePlay";
			}
		}

		protected virtual void Update() {
			foreach (var offer in GetSpecialOffers()) {
				offer.Update();
			}
		}

		/// <summary>
		/// The product with that id, or null when there is none.
		/// </summary>
		public IAPProduct GetProduct(string id) {
			if (info == null || string.IsNullOrEmpty(id)) {
				return null;
			}
			return info.GetIAPProduct(id);
		}

		public IAPProduct[] GetAllProducts() {
			if (info == null || info.IAPProducts == null) {
				return new IAPProduct[0];
			}
			return info.IAPProducts;
		}

		protected SpecialOfferBase[] GetSpecialOffers() {
			if (info == null || info.SpecialOffers == null) {
				return new SpecialOfferBase[0];
			}
			return info.SpecialOffers;
		}

		/// <summary>
		/// The special offer currently running on that product, or null.
		/// </summary>
		internal SpecialOfferBase GetRunningOffer(IAPProduct product) {
			if (product == null) {
				return null;
			}
			foreach (var offer in GetSpecialOffers()) {
				if (offer != null && offer.IsSpecialOffer && offer.GetProduct() == product) {
					return offer;
				}
			}
			return null;
		}

		/// <summary>
		/// Asks the store to buy the product. Nothing is granted here: the store answers through
		/// ProcessPurchase (made) or OnPurchaseFailed.
		/// </summary>
		public void BuyProduct(string id) {
			IAPProduct product = GetProduct(id);
			if (product == null) {
				Debug.LogWarning("IAPManager: unknown product " + id);
				return;
			}

			if (controller == null) {
				product.OnFailPurchaseProductEvent("Store not initialized");
				return;
			}

			Product storeProduct = controller.products.WithID(id);
			if (storeProduct == null || !storeProduct.availableToPurchase) {
				product.OnFailPurchaseProductEvent("Product not available for purchase");
				return;
			}

			controller.InitiatePurchase(storeProduct);
		}

		/// <summary>
		/// Writes every product's receipt (or that it has none) to the log.
		/// </summary>
		public void LogProductReceipts() {
			foreach (var product in GetAllProducts()) {
				if (product == null) {
					continue;
				}
				if (product.HasReceipt) {
					Debug.Log("IAP receipt " + product.ID + ": " + product.product.receipt);
				}
				else {
					Debug.Log("IAP receipt " + product.ID + ": none");
				}
			}
		}

		#region IStoreListener
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
			this.controller = controller;
			this.extensions = extensions;

			foreach (var product in GetAllProducts()) {
				if (product == null) {
					continue;
				}
				product.product = controller.products.WithID(product.ID);
				if (product.product != null) {
					product.Initialize();
				}
			}
		}

		public void OnInitializeFailed(InitializationFailureReason error) {
			Debug.LogWarning("IAPManager: store initialization failed: " + error);
		}

		/// <summary>
		/// The store reports a purchase as made: the product is granted and OnPurchase raised.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
			Product storeProduct = args.purchasedProduct;
			IAPProduct product = storeProduct != null ? GetProduct(storeProduct.definition.id) : null;
			if (product == null) {
				Debug.LogWarning("IAPManager: purchase of an unknown product");
				return PurchaseProcessingResult.Complete;
			}

			product.product = storeProduct;
			product.OnProductPurchase();
			OnPurchase.Invoke(product);

			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product storeProduct, PurchaseFailureReason reason) {
			IAPProduct product = storeProduct != null ? GetProduct(storeProduct.definition.id) : null;
			if (product != null) {
				product.OnFailPurchaseProductEvent(reason.ToString());
			}
		}
		#endregion
	}
}
