/*
 * A ScriptableObject base for an in-app product that tracks ownership through PlayerPrefs flags
 * and the receipt on the bound store Product. The store Product exists only at runtime, and
 * HasReceipt and IsPurchased read it when it is set. OnProductPurchase marks the product as owned,
 * records it in SecurePlayerPrefs, runs the subclass's ProductPurchase hook and then fires
 * OnPurchase. OnFailPurchaseProductEvent runs the failure hook first and then fires
 * OnPurchaseFailed.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace WelbeVel.IAP.Products
{
    [Serializable]
    public abstract class IAPProduct : ScriptableObject, IProduct
    {
        [Header("Product")] [SerializeField] protected string ProductId;
        [SerializeField] protected string productGroup;

        [Header("PlatformID")] public string GlobalPlatformId;
        public PlatformId[] platformIds;

        [Header("Product Type")] public ProductType productType;
        
        /// <summary>
        /// This field is not serialized, so it stays null until something assigns it at runtime.
        /// </summary>
        [NonSerialized] public Product product;
        
        public Action OnPurchase;
        public Action OnPurchaseFailed;
        protected abstract void ProductPurchase();

        public string ID      	   { get { return ProductId; } set { ProductId = value; } }
        public string ProductGroup { get { return productGroup; } set { productGroup = value; } }

		public virtual bool IsPurchased
        {
            get
            {
                // A consumable is never reported as purchased.
                if (productType == ProductType.Consumable) 
                    return false;
                // Outside the editor and test mode, a subscription depends only on its receipt, so
                // saved flags are ignored.
                if (productType == ProductType.Subscription && !Application.isEditor && !Singleton<IAPManager>.Instance.TestMode)
                    return HasReceipt;
                if ((productType != ProductType.Consumable) && HasReceipt)
                    return true;
                // When a group is set, the key uses the group, so every product in the group
                // shares one flag. For example, group "Pack" reads "IAPProduct_Pack". A null group
                // does not equal string.Empty, so it takes the group branch and gives the key
                // "IAPProduct_".
                if (ProductGroup == string.Empty)
                    return PlayerPrefs.GetInt("IAPProduct_" + ProductId, 0) == 1;
                return PlayerPrefs.GetInt("IAPProduct_" + ProductGroup, 0) == 1;
            }
            set
            {
                // The setter picks its key the same way the getter does, and it never touches
                // receipts.
                if (ProductGroup == string.Empty)
                    PlayerPrefs.SetInt("IAPProduct_" + ProductId, value ? 1 : 0);
                else
                    PlayerPrefs.SetInt("IAPProduct_" + ProductGroup, value ? 1 : 0);
            }
        }

        public bool HasReceipt
        {
            get { return product != null && product.hasReceipt; }
        }
        
        public void OnProductPurchase()
        {
            // This is set before the hook and the listeners run, so they already see the product
            // as owned.
            IsPurchased = true;
            SecurePlayerPrefs.SetPurchase(ProductId);
            
            ProductPurchase();
            if (OnPurchase != null)
            {
                OnPurchase.Invoke();
            }
        }

		public virtual void GetProductMetadata(Action<ProductMetadata> callback)
		{
		}

		public void OnFailPurchaseProductEvent(string errorMessage)
		{
			FailPurchaseProductEvent(errorMessage);
			
			if (OnPurchaseFailed != null)
			{
				OnPurchaseFailed.Invoke();	
			}
		}

		public virtual void Initialize()
		{
		}
		
		protected virtual void FailPurchaseProductEvent(string errorMessage){}
    }
}
