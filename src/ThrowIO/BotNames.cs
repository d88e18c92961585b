/*
 * Holds serialized bot names and returns one of them, picked uniformly at random.
 */
using System;
using Random = UnityEngine.Random;

namespace ThrowIO
{
   [Serializable]
   public class BotNames
   {
      public string[] names;

      public string GetRandom()
      {
         return names[Random.Range(0, names.Length)];
      }
   }
}
