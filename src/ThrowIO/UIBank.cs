/*
 * Bank panel that hides its starter pack offer once the store reports that product as purchased;
 * Init must run for the subscription to exist.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIBank : UIBase {

        [SerializeField]
		public FreeHardButton freeHardBtn;
		[SerializeField]
		public FreeSoftButton freeSoftBtn;

        [SerializeField]
        private Timer starterPackTimer;
        [SerializeField]
        private GameObject starterPackContainer;

		public void Init () {
            Core.Store.onPurchased += onPurchasedProduct;
		}

        private void onPurchasedProduct ( AppStoreProduct product ) {
			// Any other product id leaves the panel unchanged.
			if ( product.id == "starterpack1" ) {
                this.starterPackContainer.SetActive(false);
			}
		}

		public override void Show () {
			base.Show ();
		}
	}
}
