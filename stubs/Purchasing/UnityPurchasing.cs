// Stand-in for Unity IAP's UnityEngine.Purchasing entry (UnityPurchasing, ConfigurationBuilder, store interfaces): a local store
// that lists the game's products and answers every purchase unpaid on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public abstract class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            new StandInStore().Open(listener, builder.products);
        }
    }

    // The stand-in's store: lists the registered products and answers every purchase unpaid.
    internal class StandInStore : IStoreController, IExtensionProvider
    {
        // The tests' seam (InternalsVisibleTo in Stubs.csproj): when set, it answers purchases instead.
        // Engine.Reset clears it.
        internal static Action<IStoreListener, Product> Answer;

        // Every product is listed at this price: the stand-in has no store catalogue of its own.
        const decimal Price = 0.99m;
        const string Currency = "USD";

        readonly AppleExtensions appleExtensions = new AppleExtensions();

        IStoreListener listener;

        static StandInStore()
        {
            Engine.OnReset += () => Answer = null;
        }

        public ProductCollection products { get; private set; }

        internal void Open(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            // Each product's title is its id and its description is empty in this stub, unlike
            // Unity IAP, which fills them from the store's localized metadata.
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
            Engine.Post(() =>
            {
                if (Answer != null)
                    Answer(listener, product);
                else
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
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

        /// <summary>
        /// The modules are ignored in this stub, while Unity IAP uses them to choose and configure
        /// the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is dropped and the store-specific ID is set to the id in this stub,
        /// while Unity IAP's ProductDefinition keeps the type and can take a separate ID for each
        /// store.
        /// </summary>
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
        Show
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    /// <summary>
    /// Each of these enums has only one member in this stub, while Unity IAP defines several
    /// reasons and results.
    /// </summary>
    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }
}
