// Stand-in for Unity IAP's UnityEngine.Purchasing entry (UnityPurchasing, ConfigurationBuilder, store interfaces): a local store that never takes payment.
//
// Paid purchases (test hook). The store is the public class StandInStore below. Every purchase is
// answered by its `protected virtual void Answer(Product product)`, which here ALWAYS reports
// OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined) on a later frame. Nothing in
// stubs/ or src/ calls IStoreListener.ProcessPurchase, so nothing here ever pays.
// A test that needs a paid purchase writes, in the test project:
//     class PaidStore : StandInStore
//     {
//         protected override void Answer(Product product)
//         {
//             IssueReceipt(product);                                  // the receipt a store hands out on payment
//             listener.ProcessPurchase(new PurchaseEventArgs(product));
//         }
//     }
//     UnityPurchasing.StoreFactory = () => new PaidStore();   // after Engine.Reset, before the game calls Initialize
// UnityPurchasing.StoreFactory defaults to `() => new StandInStore()`; Engine.Reset puts that default back, and nothing
// else in stubs/ or src/ sets it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public abstract class UnityPurchasing
    {
        // Makes the store each Initialize talks to. Tests alone may replace it (see the top of this file);
        // Engine.Reset puts the default back.
        public static Func<StandInStore> StoreFactory { get; set; } = () => new StandInStore();

        static UnityPurchasing()
        {
            Engine.OnReset += () => StoreFactory = () => new StandInStore();
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = StoreFactory();
            store.Open(listener, builder.products);
        }
    }

    // The stand-in's store: lists the registered products and answers purchases (unpaid, see the top of this file).
    public class StandInStore : IStoreController, IExtensionProvider
    {
        // Every product is listed at this price: the stand-in has no store catalogue of its own.
        const decimal Price = 0.99m;
        const string Currency = "USD";

        readonly AppleExtensions appleExtensions = new AppleExtensions();

        protected IStoreListener listener { get; private set; }

        public ProductCollection products { get; private set; }

        internal void Open(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            var list = definitions.Select(d => new Product(d, new ProductMetadata(
                "$" + Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
                d.id, "", Currency, Price))).ToArray();
            products = new ProductCollection(list);
            Engine.Post(() =>
            {
                if (list.Length == 0)
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else
                    listener.OnInitialized(this, this);
            });
        }

        public void InitiatePurchase(Product product)
        {
            Engine.Post(() => Answer(product));
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.WithID(productId));
        }

        // The store's answer to a purchase, on a later frame: always unpaid here.
        protected virtual void Answer(Product product)
        {
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        // Gives the product a new transaction id and the receipt that CrossPlatformValidator accepts.
        // Nothing in stubs/ calls it; only a test's paid Answer does.
        protected static void IssueReceipt(Product product)
        {
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = CrossPlatformValidator.MakeReceipt(product.definition.id, product.transactionID,
                DateTime.UtcNow);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return appleExtensions is T extension ? extension : default(T);
        }
    }

    // Apple's store extensions: there is nothing to restore and no purchase is ever deferred.
    internal class AppleExtensions : IAppleExtensions
    {
        public Dictionary<string, string> GetIntroductoryPriceDictionary()
        {
            return new Dictionary<string, string>();
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Engine.Post(() => callback(true));
        }

        public void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible)
        {
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id));
            return this;
        }
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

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
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        Dictionary<string, string> GetIntroductoryPriceDictionary();
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        void RestoreTransactions(Action<bool> callback);
        void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible);
    }

    public enum AppleStorePromotionVisibility
    {
        Default,
        Hide,
        Show
    }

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
}
