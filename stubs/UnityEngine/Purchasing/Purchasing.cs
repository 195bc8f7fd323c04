// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers UNPAID. Initialize reports the configured
// products, each at one test price ("$0.01", USD: this store sells nothing); InitiatePurchase is
// declined (PaymentDeclined). Only a test's own call to UnityPurchasing.TestApprovePurchase hands a paid purchase to the listener.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }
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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => s_Instance;
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
        public string localizedTitle { get; internal set; } = "";
        public string localizedDescription { get; internal set; } = "";
        public string isoCurrencyCode { get; internal set; } = "";
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition d) { definition = d; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        readonly List<Product> m_Products;
        internal ProductCollection(List<Product> products) { m_Products = products; }
        public Product[] all => m_Products.ToArray();
        public Product WithID(string id) => m_Products.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.RemoveAll(p => p.id == id);
            m_Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static Store s_Store;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = builder.m_Products.ConvertAll(d => new Product(d));
            foreach (Product p in products)
            {
                p.metadata.localizedPriceString = "$0.01";
                p.metadata.isoCurrencyCode = "USD";
                p.metadata.localizedPrice = 0.01m;
            }
            Store store = new Store(listener, new ProductCollection(products));
            s_Store = store;
            EngineLoop.Post(() =>
            {
                if (products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }

        // For tests only (nothing in the game or the Player calls it): the store reports this product as paid.
        public static PurchaseProcessingResult TestApprovePurchase(string productId, string transactionId, string receipt)
        {
            if (s_Store == null) throw new InvalidOperationException("UnityPurchasing is not initialized");
            Product p = s_Store.products.WithID(productId) ?? throw new ArgumentException("unknown product " + productId);
            p.transactionID = transactionId;
            p.receipt = receipt;
            return s_Store.m_Listener.ProcessPurchase(new PurchaseEventArgs(p));
        }

        sealed class Store : IStoreController, IExtensionProvider
        {
            internal readonly IStoreListener m_Listener;
            internal Store(IStoreListener listener, ProductCollection products) { m_Listener = listener; this.products = products; }
            public ProductCollection products { get; }
            public void InitiatePurchase(Product product)
            {
                Debug.Log("UnityPurchasing: purchase of " + product?.definition.id + " declined (no store here)");
                EngineLoop.Post(() => m_Listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined));
            }
            public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));
            public void ConfirmPendingPurchase(Product product) { }
        }
    }
}
