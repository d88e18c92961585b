/*
 * Serialized medkit settings: a reload time that defaults to 5, a price, and ad and purchase
 * rewards.
 */
using System;

namespace ThrowIO
{
   [Serializable]
   public class MedkitData
   {
      public float ReloadTime = 5;
      public Price price;
      public Reward adsReward;
      public Reward purchaseReward;
   }
}
