/*
 * Serialized case and ad reward settings. GetDailyCaseReward makes a weighted pick from
 * DailyCaseRewards, and CaseReward.InitializeReward turns such a template into a fresh reward with
 * a random, rounded amount while copying its type and value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ThrowIO
{
   [Serializable]
   public class CaseSettings
   {
      public Reward advSoftReawrd;
      public Reward advHardReward;
      public double advSoftPeriod;
      public double advSoftBigPeriod;
      public int advSoftNumber;
      public double advHardPeriod;
      public double advHardBigPeriod;
      public int advHardNumber;
      public double freeCasePeriod;
      public double advCasePeriod;
      public int advCasesNumber;

      public List<CaseReward> GeneralRewards;

      public List<CaseReward> MoneyRewards;
      public List<CaseReward> DailyCaseRewards;

      public CaseReward GetDailyCaseReward()
      {
         return WeightedRandomization.Choose(DailyCaseRewards);
      }
   }

   [Serializable]
   public class CaseReward:Reward, IWeighted
   {
      public int Weight;
      public int ValueMin;
      public int ValueMax;
      public int Round;

      public CaseReward InitializeReward()
      {
         var reward = new CaseReward();

         // The int overload excludes ValueMax, so ValueMin 100 and ValueMax 250 give 100 to 249.
         reward.number = Random.Range(ValueMin, ValueMax);
         // A Round of 0 skips rounding, which also avoids dividing by zero.
         if(Round != 0)
         {
            // Integer division rounds down to a multiple of Round: 237 with Round 50 gives 4 * 50
            // = 200.
            reward.number = (reward.number / Round) * Round;
         }

         reward.type = type;
         reward.valueInt = valueInt;

         return reward;
      }

      /// <summary>
      /// Exposes Weight through IWeighted, the value the weighted choice in GetDailyCaseReward
      /// works with.
      /// </summary>
      public int GetWeight()
      {
         return Weight;
      }
   }
}
