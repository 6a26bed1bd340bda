// Stand-in for Unity IAP (UnityEngine.Purchasing): prices come from a host-given catalogue; every purchase is declined.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete }

    public interface IStoreExtension { }
    public interface IStoreConfiguration { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>
    /// Not a Unity IAP type; a product whose id has no entry here is made unavailable to purchase,
    /// while Unity IAP gets products from the store.
    /// </summary>
    public static class StoreCatalogue
    {
        public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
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
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithStoreSpecificID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        internal static bool approveNext;

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

        /// <summary>
        /// Not part of Unity IAP; it makes only the next purchase succeed, with a generated test
        /// receipt.
        /// </summary>
        public static void ApproveNextPurchaseForTest() { approveNext = true; }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)this; }

        void IGooglePlayConfiguration.SetPublicKey(string key) { }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            store.products = new ProductCollection { all = builder.products.Select(Store.Make).ToArray() };
            // Initialization always succeeds and calls back at once, while Unity IAP reports it
            // later and may call OnInitializeFailed.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }

            internal static Product Make(ProductDefinition d)
            {
                string price;
                bool priced = StoreCatalogue.Prices.TryGetValue(d.id, out price);
                decimal amount;
                decimal.TryParse(new string((price ?? "").Where(c => char.IsDigit(c) || c == '.').ToArray()), NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
                return new Product
                {
                    definition = d,
                    availableToPurchase = priced,
                    metadata = new ProductMetadata { localizedPriceString = price ?? "", localizedTitle = d.id, localizedDescription = "", isoCurrencyCode = "", localizedPrice = amount }
                };
            }

            // The store answers on a later frame, as the billing dialog does.
            public void InitiatePurchase(Product product)
            {
                // The listener must be a MonoBehaviour here, as the answer runs as its coroutine;
                // Unity IAP accepts any IStoreListener.
                Debug.Log("UnityPurchasing.InitiatePurchase " + product.definition.id);
                ((MonoBehaviour)listener).StartCoroutine(Answer(product));
            }

            System.Collections.IEnumerator Answer(Product product)
            {
                yield return null;
                if (!StandardPurchasingModule.approveNext)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    yield break;
                }
                StandardPurchasingModule.approveNext = false;
                product.receipt = "{\"Store\":\"Test\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\"}";
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

            /// <summary>
            /// Reports success at once without restoring anything, unlike Unity IAP.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) { Debug.Log("UnityPurchasing.RestoreTransactions"); callback(true); }
        }
    }
}
