/*
 * Holds a single serialized gameplay value, timeForComboKill, with no logic.
 */
using System;
namespace ThrowIO
{ 
   [Serializable]
   public class GameplayData
   {
      public float timeForComboKill;
   }
}
