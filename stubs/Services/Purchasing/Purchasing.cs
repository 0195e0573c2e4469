// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initializes with the configured products but answers unpaid; every purchase fails with the reason in purchasing.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ServiceStandIns;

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

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule Module = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return Module;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; private set; }
        public string transactionID { get; private set; }

        public Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase, string receipt = null, string transactionID = null)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
            this.receipt = receipt;
            this.transactionID = transactionID;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        public ProductCollection(IEnumerable<Product> products)
        {
            all = products.ToArray();
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.RemoveAll(p => p.id == id);
            Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<ProductDefinition> definitions = new List<ProductDefinition>(builder.Products);
            ServiceCallbackRunner.Post(() =>
            {
                PurchasingState state = ServiceState.Load<PurchasingState>(PurchasingState.FileName);
                if (!state.storeAvailable)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                    return;
                }
                if (definitions.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                UnpaidStore store = new UnpaidStore(listener, definitions.Select(d => new Product(d, state.Metadata(d.id), true)));
                listener.OnInitialized(store, store);
            });
        }
    }

    internal class PurchasingState
    {
        public const string FileName = "purchasing.json";

        public bool storeAvailable = true;
        public string failureReason = "PaymentDeclined";
        public Dictionary<string, string> prices = new Dictionary<string, string>();
        public List<PurchaseAttempt> attempts = new List<PurchaseAttempt>();

        public ProductMetadata Metadata(string id)
        {
            string price;
            if (!prices.TryGetValue(id, out price)) price = "";
            decimal amount;
            decimal.TryParse(new string(price.Where(c => char.IsDigit(c) || c == '.').ToArray()), NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
            return new ProductMetadata(price, id, id, "", amount);
        }
    }

    internal class PurchaseAttempt
    {
        public string productId;
        public string reason;
        public string time;
    }

    // The only store the stand-in has: it never takes a payment, so ProcessPurchase is never called from here.
    internal class UnpaidStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;

        public ProductCollection products { get; private set; }

        public UnpaidStore(IStoreListener listener, IEnumerable<Product> catalog)
        {
            _listener = listener;
            products = new ProductCollection(catalog);
        }

        public void InitiatePurchase(Product product)
        {
            InitiatePurchase(product == null ? null : product.definition.id);
        }

        public void InitiatePurchase(string productId)
        {
            Product product = productId == null ? null : products.WithID(productId);
            PurchaseFailureReason reason = ServiceState.Update<PurchasingState, PurchaseFailureReason>(PurchasingState.FileName, s =>
            {
                PurchaseFailureReason r;
                if (product == null) r = PurchaseFailureReason.ProductUnavailable;
                else if (!Enum.TryParse(s.failureReason, out r)) r = PurchaseFailureReason.Unknown;
                s.attempts.Add(new PurchaseAttempt { productId = productId, reason = r.ToString(), time = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) });
                return r;
            });
            ServiceCallbackRunner.Post(() => _listener.OnPurchaseFailed(product, reason));
        }

        public void ConfirmPendingPurchase(Product product)
        {
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            ServiceCallbackRunner.Post(() => callback(true));
        }
    }
}
