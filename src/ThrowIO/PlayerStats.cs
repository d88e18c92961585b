/*
 * Records the platform store ids of purchased products, with a parallel list of purchase times
 * appended in step, so index i of both lists describes the same purchase. Checks map a game
 * product id to its platform store id first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ThrowIO
{
    [System.Serializable]
    public class PlayerStats
    {
        public List<string> purchasedProducts;
        public List<string> purchasedTimes;


        public void AddPurchasedProduct(string p)
        {
            if (purchasedProducts == null)
                purchasedProducts = new List<string>();

            if (purchasedTimes == null)
                purchasedTimes = new List<string>();

            purchasedProducts.Add(p);

            // The time is stored as server-time ticks in text, or as "notime" when there is no
            // time service.
            if (Core.Time != null)
                purchasedTimes.Add(Core.Time.serverTime.Ticks.ToString());
            else purchasedTimes.Add("notime");
        }

        /// <summary>
        /// Unknown product ids log a warning and count as not purchased. The match uses the
        /// platform store id, not the id passed in.
        /// </summary>
        public bool IsProductPurchased(string id)
        {
            if (purchasedProducts == null)
                return false;

            AppStoreProduct storeProduct = Core.GameData.GetAppStoreProductById(id);

            if (storeProduct == null)
            {
                Debug.LogWarning("There is no product with id " + id);
                return false;
            }


            return purchasedProducts.Contains(storeProduct.PlatformStoreId);
        }
    }
}
