/*
 * Looks up the experience needed for a level in a serialized table, and clamps levels past the end
 * of the table to its last entry.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace ThrowIO
{
   [Serializable]
   public class LevelsData
   {
      public int[] expForLevel;

      public int GetExpForLevel(int level)
      {
         // With 10 entries, level 12 returns expForLevel[9].
         if(expForLevel.Length > level)
         {
            return expForLevel[level];
         }
         else
         {
            return expForLevel[expForLevel.Length - 1];
         }
      }
   }
}
