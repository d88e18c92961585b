/*
 * Ties a UI button to one store product looked up by productId. A click starts a purchase of that
 * product's platform id. Each enable refreshes the shown amount and the price text from the store.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class AppStoreButton : MonoBehaviour
	{
		[SerializeField]
		private string productId;

		[SerializeField]
		private Text valueField;

		[SerializeField]
		private Text priceField;

		private AppStoreProduct product;

		private void Start()
		{
			product = Core.GameData.GetAppStoreProductById(productId);
			GetComponent<Button>().onClick.AddListener(delegate
			{
				Core.Store.BuyProductID(product.PlatformStoreId);
			});
		}

		private void OnEnable()
		{
			if (Core.GameData != null)
			{
				product = Core.GameData.GetAppStoreProductById(productId);
				// Only the first reward sets the value text, and only when it is hard or soft
				// money. Other reward types leave valueField as it was.
				switch (product.rewards[0].type)
				{
				case RewardType.MoneyHard:
				case RewardType.MoneySoft:
					valueField.text = Utils.NumberWithSpacec(product.rewards[0].number);
					break;
				}
				priceField.text = Core.Store.GetPrice(product.PlatformStoreId);
			}
		}
	}
}
