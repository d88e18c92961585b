/*
 * Holds a serialized list of slot unlock levels, with no logic.
 */
using System;

namespace ThrowIO
{
   [Serializable]
   public class SlotsData
   {
      public int[] unlockLevels;
   }
}
