using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace WelbeVel.IAP.UI
{
	/// <summary>
	/// A store button that shows its product: localized price, title and description from the
	/// store's metadata (or the product's own texts until the store answers), and its image.
	/// </summary>
	public class IAPButtonDefault : IAPButton {
		[Header("Product Info")]
		public Text PriceText;
		public Text TitleText;
		public Text DescriptionText;
		public Image Image;

		public override void SetProduct(string id) {
			base.SetProduct(id);
			ShowProduct();
		}

		public override void SetProduct(Products.IAPProduct product) {
			base.SetProduct(product);
			ShowProduct();
		}

		/// <summary>
		/// Shows the product and asks it for its metadata. The callback stays registered, so the
		/// texts follow when the store answers later.
		/// </summary>
		private void ShowProduct() {
			if (IAPProduct == null) {
				return;
			}

			SetButtonInfo();

			var defaultProduct = IAPProduct as Products.DefaultProduct;
			if (defaultProduct != null) {
				// Removed first so a button set up twice registers once.
				defaultProduct.RemoveProductMetadata(OnProductMetadata);
			}
			IAPProduct.GetProductMetadata(OnProductMetadata);
		}

		/// <summary>
		/// Metadata arrived: the store's texts first, then the button's own info on top (a button
		/// sold for gems shows its gem price).
		/// </summary>
		private void OnProductMetadata(ProductMetadata metadata) {
			if (this == null) {
				return;
			}
			SetProductInfo(metadata);
			SetButtonInfo();
		}

		/// <summary>
		/// Fills what does not come from the store: the product's image.
		/// </summary>
		protected virtual void SetButtonInfo() {
			var defaultProduct = IAPProduct as Products.DefaultProduct;
			if (defaultProduct != null && Image != null) {
				Image.sprite = defaultProduct.Sprite;
			}
		}

		public virtual void SetProductInfo(ProductMetadata metadata) {
			if (metadata == null) {
				return;
			}
			if (PriceText != null) {
				PriceText.text = metadata.localizedPriceString;
			}
			if (TitleText != null) {
				TitleText.text = metadata.localizedTitle;
			}
			if (DescriptionText != null) {
				DescriptionText.text = metadata.localizedDescription;
			}
		}

		public override void OnDestroy() {
			var defaultProduct = IAPProduct as Products.DefaultProduct;
			if (defaultProduct != null) {
				defaultProduct.RemoveProductMetadata(OnProductMetadata);
			}
			base.OnDestroy();
		}
	}
}
