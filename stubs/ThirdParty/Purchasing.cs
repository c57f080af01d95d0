// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initializes with the configured products and answers every purchase unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ThirdParty.Headless;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        string GetTransactionReceiptForProduct(Product product);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => _instance;
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    /// <summary>The store's price data; the stand-in store knows no prices, so they read 0.</summary>
    public class ProductMetadata
    {
        /// <summary>
        /// The currency code is fixed at "USD" here, whereas Unity IAP takes it from the store's
        /// product data.
        /// </summary>
        public string isoCurrencyCode { get; internal set; } = "USD";
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Every product reads as purchasable here, whereas Unity IAP sets this from what the store
        /// reports for each product.
        /// </summary>
        public bool availableToPurchase { get; internal set; } = true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            _products = products.ToList();
        }

        public Product[] all => _products.ToArray();

        public Product WithID(string id) => _products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        /// <summary>
        /// Both module arguments are ignored here, whereas Unity IAP's builder uses the modules to
        /// choose and configure the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!_products.Any(p => p.id == id)) _products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>On the next frame: OnInitialized with a controller holding the configured products, or OnInitializeFailed when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder._products.Select(d => new Product(d)).ToList();
            NextFrame.Call(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new Headless.TestStore(listener, products);
                listener.OnInitialized(store, store);
            });
        }
    }
}

namespace UnityEngine.Purchasing.Headless
{
    /// <summary>
    /// The stand-in store: every purchase fails as unpaid (PaymentDeclined) on the next frame, unless a test has
    /// called ApproveNextPurchase, in which case that one purchase succeeds with a receipt.
    /// </summary>
    public sealed class TestStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static bool _approveNext;
        private static int _transactions;

        private readonly IStoreListener _listener;

        internal TestStore(IStoreListener listener, List<Product> products)
        {
            _listener = listener;
            this.products = new ProductCollection(products);
        }

        /// <summary>TEST ONLY: the next purchase (of any product) succeeds and carries a receipt.</summary>
        public static void ApproveNextPurchase()
        {
            _approveNext = true;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            bool approved = _approveNext;
            _approveNext = false;
            NextFrame.Call(() =>
            {
                if (product == null || !product.availableToPurchase)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!approved)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    product.transactionID = "test-" + (++_transactions);
                    product.receipt = MakeReceipt(product);
                    // The listener's PurchaseProcessingResult is discarded here, so a Pending
                    // answer is never held or sent again. Unity IAP instead keeps a pending
                    // purchase open and delivers it again on a later initialization until it is
                    // confirmed.
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            });
        }

        /// <summary>A receipt in Unity IAP's unified form; its payload holds the purchase json and an empty signature.</summary>
        private static string MakeReceipt(Product product)
        {
            var purchase = new JObject
            {
                ["orderId"] = product.transactionID,
                ["packageName"] = "test.store",
                ["productId"] = product.definition.storeSpecificId,
                ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["purchaseState"] = 0,
                ["purchaseToken"] = product.transactionID,
            };
            var payload = new JObject
            {
                ["json"] = purchase.ToString(Newtonsoft.Json.Formatting.None),
                ["signature"] = "",
            };
            var receipt = new JObject
            {
                ["Store"] = "TestStore",
                ["TransactionID"] = product.transactionID,
                ["Payload"] = payload.ToString(Newtonsoft.Json.Formatting.None),
            };
            return receipt.ToString(Newtonsoft.Json.Formatting.None);
        }

        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default(T);

        /// <summary>The stand-in store never defers a purchase, so the callback is never called.</summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }

        public string GetTransactionReceiptForProduct(Product product) => product.receipt;
    }
}
