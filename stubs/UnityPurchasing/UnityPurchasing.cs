// Stand-in for the Unity IAP package (UnityEngine.Purchasing): no store here, so every purchase fails unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// No store is contacted. Initialize answers at once, listing each added product as available
    /// with its id as title. Each purchase then fails as unavailable unless TestPurchaseResult is
    /// set, in which case the listener is told of success or cancellation before InitiatePurchase
    /// returns.
    /// </summary>
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum FakeStoreUIMode { StandardUser }
    public enum AndroidStore { GooglePlay, SamsungApps }
    public enum SamsungAppsMode { AlwaysSucceed }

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
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RegisterPurchaseDeferredListener(Action<Product> callback); }
    public interface ISamsungAppsExtensions : IStoreExtension { }

    public interface IMicrosoftConfiguration : IStoreConfiguration { bool useMockBillingSystem { get; set; } }
    public interface IAmazonConfiguration : IStoreConfiguration { void WriteSandboxJSON(HashSet<ProductDefinition> products); }
    public interface ISamsungAppsConfiguration : IStoreConfiguration { void SetMode(SamsungAppsMode mode); }

    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule s_instance;

        public static StandardPurchasingModule Instance()
        {
            if (s_instance == null)
            {
                s_instance = new StandardPurchasingModule();
            }
            return s_instance;
        }

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
        public AndroidStore androidStore { get { return AndroidStore.GooglePlay; } }
    }

    public class ConfigurationBuilder
    {
        // The platform settings are accepted and have no effect here.
        class StoreConfiguration : IMicrosoftConfiguration, IAmazonConfiguration, ISamsungAppsConfiguration
        {
            public bool useMockBillingSystem { get; set; }
            public void WriteSandboxJSON(HashSet<ProductDefinition> products) { }
            public void SetMode(SamsungAppsMode mode) { }
        }

        StoreConfiguration m_configuration = new StoreConfiguration();

        ConfigurationBuilder() { products = new HashSet<ProductDefinition>(); }

        /// <summary>
        /// The modules passed in are ignored, unlike Unity IAP, which takes its store
        /// implementations from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public HashSet<ProductDefinition> products { get; private set; }

        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(IStoreConfiguration)m_configuration;
        }

        /// <summary>
        /// The product type is not kept, only the id.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // TEST HOOK, only a test's own code may set it (nothing in the game or the example does); reset it to null after.
        // When set, InitiatePurchase asks it: true = the purchase goes through (ProcessPurchase), false = the user cancelled.
        // When null (always, outside tests) every purchase fails with PurchasingUnavailable: nothing is ever bought.
        public static Func<Product, bool> TestPurchaseResult;

        class StoreController : IStoreController, IExtensionProvider, IAppleExtensions, ISamsungAppsExtensions
        {
            public IStoreListener m_listener;
            public ProductCollection products { get; set; }

            /// <summary>
            /// The ProcessPurchase result is not used, and availableToPurchase is not checked
            /// before the listener is called.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                if (TestPurchaseResult == null)
                {
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                }
                else if (TestPurchaseResult(product))
                {
                    product.transactionID = "test-transaction";
                    product.receipt = "test-receipt";
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(IStoreExtension)this; }
            /// <summary>
            /// The callback is dropped and never called, unlike Unity IAP, which calls it for
            /// deferred Apple purchases.
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
        }

        // Reports back at once: every configured product is listed as available, with placeholder metadata.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StoreController controller = new StoreController();
            controller.m_listener = listener;
            controller.products = new ProductCollection();
            controller.products.all = builder.products.Select(d => new Product
            {
                definition = d,
                availableToPurchase = true,
                metadata = new ProductMetadata { localizedTitle = d.id, localizedDescription = "", isoCurrencyCode = "", localizedPriceString = "-" },
            }).ToArray();
            listener.OnInitialized(controller, controller);
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
}

namespace UnityEngine.Purchasing.Security
{
    public enum GooglePurchaseState { }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public string transactionID { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    // No keys here, so no receipt can be checked: every one is refused.
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("no store keys in this build: receipt refused");
        }
    }

    // Stand-ins for the classes the IAP obfuscator generates into a project: they hold no key.
    public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }
}
