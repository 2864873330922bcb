/*
 * Base for clickable purchase buttons. It resolves its product through IAPManager and, under
 * DisableObject, hides itself when the product is already bought. It listens for purchases only
 * while the product is unbought, and calls ProductPurchase when that product's purchase is
 * reported.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelbeVel.IAP.UI
{
	[DisallowMultipleComponent]
	[IAPProductMenu(typeof(Products.IAPProduct))]
	public abstract class IAPButton : MonoBehaviour, IPointerClickHandler {
		public enum ButtonState {
			None,
			DisableObject,
			DisableInteractable,
		}

		public Products.IAPProduct IAPProduct { get; protected set; }

		public ButtonState ProductPurchaseState = ButtonState.None;
		public string ProductId = string.Empty;

		protected virtual void Awake() {
			if (IAPProduct == null) {
				SetProduct(ProductId);
			}
		}
		protected virtual void Start() {

		}
		protected virtual void OnEnable() {

		}
		protected virtual void OnDisable() {

		}


		/// <summary>
		/// Only DisableObject changes the object here. The value also adds or removes the purchase
		/// listener, so an already-bought product gets no callbacks.
		/// </summary>
		public virtual void SetButtonState(bool value) {
			switch (ProductPurchaseState) {
			case ButtonState.DisableObject:
				gameObject.SetActive(value);
				break;
			}

			if (value) {
				Singleton<IAPManager>.Instance.OnPurchase.AddListener(OnProductPurchase);
			}
			else {
				Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);
			}
		}

		protected virtual void OnProductPurchase(Products.IAPProduct product) {
			if (product == null || IAPProduct == null) {
				return;
            }

			if (IAPProduct == product) {
				ProductPurchase();
			}
		}

		public virtual void SetProduct(string id) {
			// Drops the previous product's listener before switching.
			if (IAPProduct != null) {
				SetButtonState(false);
			}

			ProductId = id;
			// An empty id keeps the old IAPProduct, now without a listener.
			if (id == string.Empty) {
				return;
            }

			IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
			if (IAPProduct != null) {
				// The button is active and listening only while the product is unpurchased.
				SetButtonState(!IAPProduct.IsPurchased && IAPProduct != null);
			}
		}
		public virtual void SetProduct(Products.IAPProduct product) {
			if (IAPProduct != null) {
				SetButtonState(false);
			}

			if (product == null) {
				return;
			}

			ProductId = product.ID;

			IAPProduct = product;
			if (IAPProduct != null) {
				SetButtonState(!IAPProduct.IsPurchased && IAPProduct != null);
			}
		}

		public virtual void ProductPurchase() {
			
		}

		public virtual void OnPointerClick(PointerEventData eventData) {
			if (IAPProduct == null) {
				return;
			}

			// With ButtonState.None, a click buys even an already-purchased product.
			if (!IAPProduct.IsPurchased || ProductPurchaseState == ButtonState.None) {
				Singleton<IAPManager>.Instance.BuyProduct(IAPProduct.ID);
			}
		}

		public virtual void OnDestroy() {
			// Removes the listener in case the button is destroyed while still subscribed.
			Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);
		}
	}
}
