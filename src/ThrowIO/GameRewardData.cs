/*
 * Holds serialized multipliers for game rewards, with no logic of its own.
 */
using System;
using UnityEngine;

namespace ThrowIO
{
   [Serializable]
   public class GameRewardData
   {
      public float expFromSoftFactor;
      public float killsFactor;
      public float levelFactor;
      public float timeFactor;
      public float premiumSoftFactor;
      public float premiumExpFactor;
   }
}
