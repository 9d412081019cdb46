// Stand-in for the engine's in-app purchasing package (UnityEngine.Purchasing). There is no store on
// this device: initialization reports the configured products (with no store metadata such as a
// price), and every purchase fails; nothing is ever bought or credited. Callbacks arrive later, inside
// the frame loop, as from a real store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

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

    public interface IPurchasingModule
    {
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; set; }
        public decimal localizedPrice { get; set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; private set; }

        /// <summary>Null: no store has described the product.</summary>
        public ProductMetadata metadata { get; internal set; }

        public string receipt { get; internal set; }

        public override string ToString()
        {
            return definition.id;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            _products = products.ToList();
        }

        public Product[] all
        {
            get { return _products.ToArray(); }
        }

        public Product WithID(string id)
        {
            return _products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder(IPurchasingModule module)
        {
        }

        /// <summary>
        /// Both module arguments are dropped: in the package they choose and configure the store,
        /// while here the no-store controller is used whatever is passed.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(first);
        }

        public IEnumerable<ProductDefinition> products
        {
            get { return _products; }
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.RemoveAll(p => p.id == id);
            _products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Reports the builder's products to listener.OnInitialized on the next frame; the products
        /// carry no store metadata and are not available to purchase.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new NoStoreController(listener, builder.products.Select(d => new Product(d)));
            // Reports success even when the builder holds no products, whereas the package calls
            // OnInitializeFailed with NoProductsAvailable when no product is available.
            EngineState.SyncContext.Post(_ => listener.OnInitialized(controller, controller), null);
        }

        private class NoStoreController : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;

            public NoStoreController(IStoreListener listener, IEnumerable<Product> products)
            {
                _listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; private set; }

            /// <summary>
            /// Fails on the next frame: ProductUnavailable for an id that was not configured,
            /// otherwise PurchasingUnavailable, as there is no store to pay.
            /// </summary>
            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                var reason = product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PurchasingUnavailable;
                EngineState.SyncContext.Post(_ => _listener.OnPurchaseFailed(product, reason), null);
            }

            /// <summary>
            /// Does nothing, whereas the package tells the store that the transaction is finished;
            /// here no purchase ever succeeds, so none is left pending.
            /// </summary>
            public void ConfirmPendingPurchase(Product product)
            {
            }
        }
    }
}
