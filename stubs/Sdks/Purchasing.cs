// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security): a plain store with no
// payment behind it. It initialises with the products the builder was given and answers every purchase as
// failed (unpaid) through IStoreListener.OnPurchaseFailed, unless a test has called UnityPurchasing.SetTestPayment.
// Receipt validation always refuses by throwing IAPSecurityException.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum FakeStoreUIMode { Default, DeveloperUser }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId ?? id;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }

        public Product[] all { get; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IStoreConfiguration { }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules passed in are ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public IEnumerable<ProductDefinition> products => definitions;

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(p => p.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }

        /// <summary>No store-specific configuration exists here, so every configuration asked for is null.</summary>
        public T Configure<T>() where T : IStoreConfiguration => default;
    }

    public static class UnityPurchasing
    {
        private static bool testPays;
        private static PurchaseFailureReason unpaidReason = PurchaseFailureReason.PaymentDeclined;

        /// <summary>Test hook: makes purchases pay (true) or fail with the given reason (false, the default).</summary>
        public static void SetTestPayment(bool pays, PurchaseFailureReason reasonWhenUnpaid = PurchaseFailureReason.PaymentDeclined)
        {
            testPays = pays;
            unpaidReason = reasonWhenUnpaid;
        }

        /// <summary>Test hook: back to the unpaid store.</summary>
        public static void ResetTest() => SetTestPayment(false);

        /// <summary>
        /// Answers at once: OnInitialized with a controller holding the builder's products, or
        /// OnInitializeFailed(NoProductsAvailable) when the builder has none.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Each product gets an empty price string and currency code, its id as title, and a
            // localized price of 0. A real store fills these from its own catalogue, so price
            // labels built from them come out blank here.
            var products = builder.products.Select(d => new Product(d,
                new ProductMetadata(string.Empty, d.id, string.Empty, string.Empty, 0m), true)).ToArray();
            if (products.Length == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            listener.OnInitialized(new Controller(listener, new ProductCollection(products)), new Extensions());
        }

        private sealed class Extensions : IExtensionProvider { }

        private sealed class Controller : IStoreController
        {
            private readonly IStoreListener listener;
            private readonly HashSet<Product> pending = new HashSet<Product>();

            public Controller(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId) =>
                InitiatePurchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable),
                    new ProductMetadata(string.Empty, productId, string.Empty, string.Empty, 0m), false));

            public void InitiatePurchase(Product product)
            {
                if (!product.availableToPurchase || products.WithID(product.definition.id) != product)
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                else if (pending.Contains(product))
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                else if (!testPays)
                    listener.OnPurchaseFailed(product, unpaidReason);
                else
                {
                    product.transactionID = Guid.NewGuid().ToString("N");
                    product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                    if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                        pending.Add(product);
                }
            }

            /// <summary>
            /// Only forgets the product here. No store is told, and the listener gets no further
            /// call.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) => pending.Remove(product);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    /// <summary>Refuses every receipt: nothing here can verify a store signature.</summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt) =>
            throw new IAPSecurityException("Receipt refused: no store key is available to validate it.");
    }

    /// <summary>Stands in for the generated obfuscated Google Play key class: it holds no key.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() => Array.Empty<byte>();
    }
}
