// Stand-in for Unity Purchasing's store flow (UnityEngine.Purchasing): a store that answers unpaid unless a test makes it answer paid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Runs purchases through static StandInStore state, and Initialize and Purchase answer through
    /// EngineHooks.NextFrame. A paid purchase gets a generated receipt and is kept as unconfirmed
    /// until ProcessPurchase returns Complete or ConfirmPendingPurchase is called. A paid product
    /// that is not consumable is also kept as owned. At the next Initialize, products that are
    /// owned or unconfirmed get receipts again, and the unconfirmed ones are delivered again.
    /// </summary>
    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
                instance = new StandardPurchasingModule();
            return instance;
        }
    }

    /// <summary>Store-specific ids of one product, by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                ids[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ids.GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        private ConfigurationBuilder()
        {
            products = new HashSet<ProductDefinition>();
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Both module arguments are ignored and each call gives an empty builder, whereas
            // Unity Purchasing sets up its store from the modules given.
            return new ConfigurationBuilder();
        }

        public HashSet<ProductDefinition> products { get; private set; }

        /// <summary>The stand-in store takes the first store-specific id given.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = id;
            if (storeIDs != null)
            {
                foreach (var pair in storeIDs)
                {
                    storeId = pair.Value;
                    break;
                }
            }
            products.RemoveWhere(p => p.id == id);
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Lists the products with the store; the listener hears OnInitialized on the next frame
        /// (OnInitializeFailed(NoProductsAvailable) when none were added).
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Initialize(listener, builder);
        }
    }

    /// <summary>
    /// The store. Purchases answer on the next frame: unpaid (OnPurchaseFailed with
    /// UserCancelled) unless AnswerPaid is set or SetPaid named the product, in which case the
    /// product gets a receipt and the listener's ProcessPurchase is called. Test switches are
    /// cleared by EngineHost.OnReset; what the store has sold (owned non-consumables and
    /// subscriptions, unconfirmed purchases) and the listings set with SetMetadata stay, as a
    /// store's records do, until ClearServer.
    /// </summary>
    public static class StandInStore
    {
        private class Controller : IStoreController, IExtensionProvider
        {
            public IStoreListener Listener;
            public ProductCollection Products;
            public bool Purchasing;

            public ProductCollection products
            {
                get { return Products; }
            }

            public void InitiatePurchase(Product product)
            {
                Purchase(this, product);
            }

            public void InitiatePurchase(string productId)
            {
                Purchase(this, Products.WithID(productId));
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null)
                    unconfirmed.Remove(product.definition.id);
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                // This always gives default(T), which is null for an interface type, whereas Unity
                // Purchasing returns the current store's extension of that type.
                return default(T);
            }
        }

        /// <summary>Every purchase answers paid.</summary>
        public static bool AnswerPaid;

        private static readonly HashSet<string> paid = new HashSet<string>();
        private static readonly HashSet<string> owned = new HashSet<string>();
        private static readonly Dictionary<string, string> unconfirmed = new Dictionary<string, string>();
        private static readonly Dictionary<string, ProductMetadata> listings = new Dictionary<string, ProductMetadata>();

        static StandInStore()
        {
            EngineHost.OnReset += () =>
            {
                paid.Clear();
                AnswerPaid = false;
            };
        }

        /// <summary>Purchases of this product answer paid.</summary>
        public static void SetPaid(string productId)
        {
            paid.Add(productId);
        }

        /// <summary>The store's listing of a product (localised price, title, description).</summary>
        public static void SetMetadata(string productId, ProductMetadata metadata)
        {
            listings[productId] = metadata;
        }

        /// <summary>Forgets everything the store has sold and its listings.</summary>
        public static void ClearServer()
        {
            owned.Clear();
            unconfirmed.Clear();
            listings.Clear();
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = new List<ProductDefinition>(builder.products);
            EngineHooks.NextFrame(() =>
            {
                if (definitions.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }

                var list = new List<Product>();
                foreach (ProductDefinition definition in definitions)
                {
                    ProductMetadata metadata;
                    if (!listings.TryGetValue(definition.id, out metadata))
                        metadata = new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m);
                    var product = new Product(definition, metadata);
                    if (owned.Contains(definition.id) || unconfirmed.ContainsKey(definition.id))
                        GiveReceipt(product, unconfirmed.ContainsKey(definition.id) ? unconfirmed[definition.id] : null);
                    list.Add(product);
                }

                var controller = new Controller { Listener = listener, Products = new ProductCollection(list) };
                listener.OnInitialized(controller, controller);

                foreach (Product product in list)
                    if (unconfirmed.ContainsKey(product.definition.id))
                        Deliver(controller, product);
            });
        }

        private static void Purchase(Controller controller, Product product)
        {
            if (product == null || !product.availableToPurchase)
            {
                EngineHooks.NextFrame(() => controller.Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (controller.Purchasing)
            {
                EngineHooks.NextFrame(() => controller.Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }

            controller.Purchasing = true;
            EngineHooks.NextFrame(() =>
            {
                controller.Purchasing = false;
                if (!AnswerPaid && !paid.Contains(product.definition.id))
                {
                    controller.Listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    return;
                }

                GiveReceipt(product, null);
                if (product.definition.type != ProductType.Consumable)
                    owned.Add(product.definition.id);
                unconfirmed[product.definition.id] = product.transactionID;
                Deliver(controller, product);
            });
        }

        private static void Deliver(Controller controller, Product product)
        {
            if (controller.Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                unconfirmed.Remove(product.definition.id);
        }

        private static void GiveReceipt(Product product, string transactionId)
        {
            product.transactionID = transactionId ?? Guid.NewGuid().ToString("N");
            // Payload holds only the store-specific product id here, whereas Unity Purchasing puts
            // the platform store's own receipt data there.
            product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID
                + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
        }
    }
}
