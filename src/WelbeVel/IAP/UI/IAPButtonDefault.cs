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
			if (IAPProduct != null) {
				SetButtonInfo();
			}
		}

		public override void SetProduct(Products.IAPProduct product) {
			base.SetProduct(product);
			if (IAPProduct != null) {
				SetButtonInfo();
			}
		}

		/// <summary>
		/// Fills the texts and image from the product. The metadata callback stays registered, so
		/// the texts follow when the store answers later.
		/// </summary>
		protected virtual void SetButtonInfo() {
			var defaultProduct = IAPProduct as Products.DefaultProduct;
			if (defaultProduct != null) {
				if (Image != null) {
					Image.sprite = defaultProduct.Sprite;
				}
				// Removed first so a button set up twice registers once.
				defaultProduct.RemoveProductMetadata(SetProductInfo);
			}

			if (IAPProduct != null) {
				IAPProduct.GetProductMetadata(SetProductInfo);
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
				defaultProduct.RemoveProductMetadata(SetProductInfo);
			}
			base.OnDestroy();
		}
	}
}
