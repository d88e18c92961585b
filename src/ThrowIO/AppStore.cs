/*
 * Wraps Unity IAP for the game. Init registers every product from the game's store data and starts
 * initialization, and the store then calls back into this class through IStoreListener.
 * OnInitialized stores the controller and the Apple extensions; until it has run, BuyProductID and
 * RestorePurchases do nothing and GetPrice falls back to a default string. ProcessPurchase checks
 * the receipt locally, then looks up the game product, grants its rewards, records stats and
 * analytics, and raises onPurchased for listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

namespace ThrowIO
{
    using UnityEngine.Purchasing;
    using UnityEngine.Purchasing.Security;

    public class AppStore : MonoBehaviour, IStoreListener
    {
        public bool VipActive;

        /// <summary>
        /// Static, so IsInitialized reports true for every instance once any instance has received
        /// OnInitialized; it stays null if initialization fails.
        /// </summary>
        private static IStoreController m_StoreController;

        /// <summary>
        /// Raised from ProcessPurchase after the rewards are granted, with the game product matched
        /// to the store id.
        /// </summary>
        public Action<AppStoreProduct> onPurchased;
        private IAppleExtensions m_AppleExtensions;

        /// <summary>
        /// Metadata keyed by store product id, filled in OnInitialized only from products that have
        /// a definition.
        /// </summary>
        private Dictionary<string, ProductMetadata> productsMetadata;

        public void Init()
        {
            // Prevents the catalog from being registered and initialized a second time once a
            // controller is known.
            if (IsInitialized())
                return;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Registers each product under its platform store id, which is the id ProcessPurchase
            // later uses to find the game product.
            foreach (var product in Core.GameData.AppStoreData.products)
                builder.AddProduct(product.PlatformStoreId, product.productType);

            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized()
        {
            return m_StoreController != null;
        }

        public void BuyProductID(string productId)
        {
            if (!IsInitialized()) return;
            // The analytics event is sent here when the purchase starts, and again in
            // ProcessPurchase when the purchase succeeds.
            Product p = m_StoreController.products.WithID(productId);
            Core.Analytics.PurchaseEvent(p);
            m_StoreController.InitiatePurchase(p);
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Restoring goes through the Apple extension only on iOS and macOS players; on other
            // platforms this method only logs.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");
                var apple = m_AppleExtensions;
                // The callback reports only whether the restore request finished; restored
                // products arrive through ProcessPurchase.
                apple.RestoreTransactions((result) =>
                {
                    Debug.Log("RestorePurchases continuing: " + result +
                                                            ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " +
                                                        Application.platform);
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");

            m_StoreController = controller;
            m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
            // Deferred purchases are routed to OnDeferred, which takes no action on them.
            m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
            m_AppleExtensions.GetIntroductoryPriceDictionary();

            productsMetadata = new Dictionary<string, ProductMetadata>();
            
            Debug.Log("Available items:");
            foreach (var item in controller.products.all)
            {
                // Products without a definition are skipped, and Add throws if two products share
                // an id.
                if (item.definition != null) productsMetadata.Add(item.definition.id, item.metadata);
                if (item.availableToPurchase)
                {
                    Debug.Log(string.Join(" - ",
                        new[]
                        {
                            item.metadata.localizedTitle,
                            item.metadata.localizedDescription,
                            item.metadata.isoCurrencyCode,
                            item.metadata.localizedPrice.ToString(),
                            item.metadata.localizedPriceString,
                            item.transactionID,
                            item.receipt
                        }));

                    // Store promotion visibility is an App Store setting, so it is applied only on
                    // iPhone players.
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        m_AppleExtensions.SetStorePromotionVisibility(item,
                            AppleStorePromotionVisibility.Show);
                    }
                }
            }
        }

        private void OnDeferred(Product product)
        {
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            var validPurchase = true;
            // The validator checks the receipt against the bundled Google Play and Apple key data
            // and the application identifier; Validate throws IAPSecurityException when the
            // receipt does not pass.
            CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), Application.identifier);
            try
            {
                var result = validator.Validate(args.purchasedProduct.receipt);
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;
            }

            // An invalid receipt or an unrecognized product grants nothing, yet the method still
            // returns Complete, so the transaction is finished either way.
            if (validPurchase)
            {
                var appProduct = Core.GameData.GetAppStoreProductByPlatformId(args.purchasedProduct.definition.id);

                if (appProduct != null)
                {
                    UnityEngine.Analytics.Analytics.Transaction(
                        args.purchasedProduct.definition.id,
                        args.purchasedProduct.metadata.localizedPrice,
                        args.purchasedProduct.metadata.isoCurrencyCode,
                        null, null);

                    Core.Analytics.PurchaseEvent(args.purchasedProduct);
                        
                    // Each reward gets true only when the product grants exactly one reward; for a
                    // two-reward bundle, both calls get false.
                    foreach (var appProductReward in appProduct.rewards)
                        appProductReward.Take(appProduct.rewards.Length == 1);

                    // Stats are recorded only when a player exists; the rewards above are granted
                    // either way.
                    if (Core.Player != null)
                        Core.Player.Stats.AddPurchasedProduct(args.purchasedProduct.definition.id);

                    if (onPurchased != null)
                        onPurchased(appProduct);
                }
                else
                    Debug.LogError("Unrecognized product " + args.purchasedProduct.definition.id);
            }

            // Complete rather than Pending, so the store will not hand this purchase to
            // ProcessPurchase again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
        }

        /// <summary>
        /// Returns the store's localized price string, or "Buy" when the store isn't initialized,
        /// the id is unknown, or the lookup throws.
        /// </summary>
        public string GetPrice(string productId)
        {
            if (IsInitialized())
                try
                {
                    Product p = m_StoreController.products.WithID(productId);
                    if (p != null) return p.metadata.localizedPriceString;
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }

            return "Buy";
        }
    }
}
