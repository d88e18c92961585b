/*
 * Describes one purchasable product read from JSON: the rewards it grants, its internal id, its
 * per-store ids and its Unity IAP product type.
 */
using UnityEngine.Purchasing;
namespace ThrowIO
{
    [System.Serializable]
    public class AppStoreProduct
    {
        public Reward[] rewards;
        public string id;
        public string androidId;
        public string iosId;
        public ProductType productType;

        /// <summary>
        /// Excluded from JSON. Returns androidId, which is the value
        /// GameData.GetAppStoreProductByPlatformId compares against.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string PlatformStoreId
        {
            get
            {
                return androidId;
            }
        }
    }
}
