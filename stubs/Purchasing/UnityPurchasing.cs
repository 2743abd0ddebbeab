// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service, not rebuilt: initialisation answers
// on a later frame with the products the builder asked for, none owned; EVERY purchase is answered on a
// later frame as failed (unpaid: PaymentDeclined). THE ONLY WAY to make a purchase succeed is the
// stand-in-only test call UnityPurchasing.ApproveNextPurchase() (one-shot, cleared by EngineLoop.Reset);
// no setting, environment variable or file can approve a purchase. Apple restore answers success with
// nothing restored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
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
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return instance; }
    }

    // Store-specific product ids: store name -> id.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores) { foreach (string store in stores) ids[store] = id; }

        internal string ForStore(string store, string fallback) { return ids.TryGetValue(store, out string id) ? id : fallback; }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        /// <summary>
        /// Both module arguments are ignored here; in Unity IAP the modules decide which store the
        /// builder configures, while this stub picks the store name from Application.platform.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            definitions.RemoveAll(d => d.id == id);
            string store = UnityPurchasing.StoreName();
            definitions.Add(new ProductDefinition(id, storeIDs != null ? storeIDs.ForStore(store, id) : id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; isoCurrencyCode = currencyCode; localizedPrice = price;
        }
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        string receiptValue, transactionValue;
        int receiptGeneration;

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(UnityPurchasing.StandInPriceString, definition.id, "", "USD", UnityPurchasing.StandInPrice);
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true here, where Unity IAP reports whether the store actually offers the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }

        internal void SetReceipt(string transactionId)
        {
            receiptGeneration = UnityPurchasing.generation;
            transactionValue = transactionId;
            receiptValue = "{\"Store\":\"" + UnityPurchasing.StoreName() + "\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"stand-in approved purchase of " + definition.storeSpecificId + "\"}";
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products) { this.products = products; }

        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id) ?? products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
        internal bool Contains(Product p) { return products.Contains(p); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        // Stand-in only: the price every product shows (not a purchase answer).
        public const string StandInPriceString = "$1.99";
        internal const decimal StandInPrice = 1.99m;

        sealed class Item { internal int frame; internal Action run; }
        static readonly List<Item> queue = new List<Item>();
        static bool approveNext;
        static int transactions;
        internal static int generation = 1;

        // Stand-in only: the ids of the products whose purchase was started, in order.
        public static readonly List<string> InitiatedPurchases = new List<string>();

        static UnityPurchasing() { EngineLoop.RegisterSystem("UnityPurchasing", Update, null, Reset); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.definitions.Select(d => new Product(d)).ToArray();
            Later(() =>
            {
                if (products.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else
                {
                    var store = new Store(listener, new ProductCollection(products));
                    listener.OnInitialized(store, store);
                }
            });
        }

        // Stand-in only, for tests: the next purchase started is answered as paid (ProcessPurchase) instead
        // of failed. One-shot; cleared by EngineLoop.Reset. Nothing else can approve a purchase.
        public static void ApproveNextPurchase() { approveNext = true; }

        internal static bool TakeApproval()
        {
            bool approved = approveNext;
            approveNext = false;
            return approved;
        }

        internal static string NextTransactionId() { return "standin-transaction-" + (++transactions); }

        internal static string StoreName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer: case RuntimePlatform.OSXPlayer: return "AppleAppStore";
                case RuntimePlatform.Android: return "GooglePlay";
                default: return "fake";
            }
        }

        internal static void Later(Action run) { queue.Add(new Item { frame = Time.frameCount, run = run }); }

        static void Update()
        {
            foreach (Item item in queue.ToList())
            {
                if (item.frame >= Time.frameCount || !queue.Contains(item)) continue;
                queue.Remove(item);
                try { item.run(); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }

        static void Reset()
        {
            queue.Clear();
            approveNext = false;
            transactions = 0;
            InitiatedPurchases.Clear();
            generation++; // receipts and pending purchases of earlier runs no longer count
        }

        // The store controller and its extensions (the Apple ones answer on every platform).
        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            readonly ProductCollection collection;
            Product pending;
            int pendingGeneration;

            internal Store(IStoreListener listener, ProductCollection collection) { this.listener = listener; this.collection = collection; }

            public ProductCollection products { get { return collection; } }

            public void InitiatePurchase(string productId)
            {
                Product product = collection.WithID(productId);
                if (product == null) { Debug.LogError("Unable to purchase unknown product with id: " + productId); return; }
                InitiatePurchase(product);
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null) { Debug.LogError("Trying to purchase null Product"); return; }
                if (pending != null && pendingGeneration == generation)
                {
                    Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                if (!collection.Contains(product) || !product.availableToPurchase)
                {
                    Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                InitiatedPurchases.Add(product.definition.id);
                bool approved = TakeApproval();
                pending = product;
                pendingGeneration = generation;
                Later(() =>
                {
                    pending = null;
                    if (approved)
                    {
                        product.SetReceipt(NextTransactionId());
                        // The PurchaseProcessingResult the listener returns is ignored, so Pending
                        // changes nothing here, whereas Unity IAP keeps such a purchase open and
                        // delivers it again until ConfirmPendingPurchase is called.
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T extension) return extension;
                throw new ArgumentException("No binding for type " + typeof(T));
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                if (callback != null) Later(() => callback(true));
            }

            /// <summary>
            /// The callback is dropped and never called, where Unity IAP calls it when an Apple
            /// purchase is deferred (Ask to Buy).
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
        }
    }
}
