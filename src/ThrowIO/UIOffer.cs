/*
 * Popup for a store offer. Show(offerId) opens it only when the offer exists and the player has
 * not already bought that product. Init must be called for the popup to hear purchases; buying
 * "winterpack" hides it and shows that product's rewards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class UIOffer : UIBase
    {
        [SerializeField] private Text titleField = null;
        [SerializeField] private Text priceField = null;
        [SerializeField] private Button purchaseBtn = null;

        public void Init()
        {
            Core.Store.onPurchased += onProductPurchased;
        }

        private void onProductPurchased(AppStoreProduct product)
        {
            if (product.id == "winterpack")
            {
                Hide();

                Core.UI.rewardPopup.Show(product.rewards);
            }
        }

        public void Show(int offerId)
        {
            AppStoreProduct offer = Core.GameData.AppStoreData.GetOffer(offerId);

            if (offer == null || Core.Player.Stats.IsProductPurchased(offer.id)) return;

            Show();
        }
    }
}
