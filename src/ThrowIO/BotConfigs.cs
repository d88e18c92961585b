/*
 * Builds a random bot loadout scaled to the local player's level. GetRandomBot reads the player's
 * level once and passes it to the skin and weapon pickers. Both pickers clear and refill the
 * single shared `available` list, so each call's pool is built from scratch and the two must not
 * run interleaved. In both pools, offer-priced items get in only on a random roll, and other items
 * get in through their level lock.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Random = UnityEngine.Random;

namespace ThrowIO
{
   [Serializable]
   public class BotSettings
   {
      public BotData[] Bots;

      /// <summary>
      /// A scratch list of candidate ids, reused by both pickers to avoid allocating a new list on
      /// each call.
      /// </summary>
      private List<int> available = new List<int>();

      public BotData GetRandomBot()
      {
         ObscuredInt level = Core.Player.Balance.Level;
         int skin = getRandomSkin(level);
         int weapon = getRandomWeapon(level);

         // The level and both ids are cast to short, so any value outside the short range would
         // wrap.
         return new BotData
         {
            level = (short) (int) level, skinId = (short) skin, weapon = (short) weapon
         };
      }

      public int getRandomSkin(int level)
      {
         available.Clear();
         foreach(SkinData data in Core.GameData.Skins)
         {
            if(data.price.priceType == MoneyType.Offer)
            {
               // Random.Range with ints excludes the maximum, so this draws 0 to 49, and each
               // offer item has a 1 in 50 chance per call, rolled on its own.
               if(Random.Range(0, 50) == 10)
               {
                  available.Add(data.id);
               }
            }
            else if(data.levelLock <= level + 1)
            {
               available.Add(data.id);
            }
         }

         // Picks uniformly among the collected ids.
         return available[Random.Range(0, available.Count)];
      }

      public int getRandomWeapon(int level)
      {
         available.Clear();
         foreach(WeaponData data in Core.WeaponsData.Weapons)
         {
            if(data.price.priceType == MoneyType.Offer)
            {
               if(Random.Range(0, 50) == 10)
               {
                  available.Add(data.id);
               }
            }
            else if(data.levelLock <= level)
            {
               // At level 20 or below, every unlocked weapon qualifies; above 20, only weapons
               // with levelLock 10 or more remain. For example, at level 25 a weapon locked at 5
               // is dropped and one locked at 12 is kept.
               if(level <= 20 || data.levelLock >= 10)
               {
                  // Bots get the weapon the player currently holds only when no other is left.
                  if(data.id != (int) Core.Player.CurrentWeapon)
                  {
                     available.Add(data.id);
                  }
               }
            }
         }

         // Guarantees the final pick has at least one candidate by falling back to the player's
         // own weapon.
         if (available.Count == 0)
         {
            available.Add((int) Core.Player.CurrentWeapon);
         }
         return available[Random.Range(0, available.Count)];
      }
   }

   [Serializable]
   public class BotData
   {
      public short skinId;
      public short level;
      public short weapon;
   }
}
