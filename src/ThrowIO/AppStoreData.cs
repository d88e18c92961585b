/*
 * Wraps the store product list read from JSON and maps an offer number to a product. Only offer 1
 * resolves, to the product with id "winterpack"; any other number yields null.
 */
using UnityEngine.Purchasing;

namespace ThrowIO
{
    [System.Serializable]
    public class AppStoreData
    {
        public AppStoreProduct[] products;

        public AppStoreProduct GetOffer(int id)
        {
            if(id == 1)
            {
                return Core.GameData.GetAppStoreProductById("winterpack");
            }
            return null;
        }
    }
}
