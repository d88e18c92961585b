/*
 * Turns the number of owned skins into an income bonus using two parallel arrays: skinsNumber
 * holds rising thresholds and incomeBonus holds the bonus for each.
 */
using System;
using UnityEngine;

namespace ThrowIO
{
    [Serializable]
    public class SkinsBonusData
    {
        public int[] skinsNumber;
        public float[] incomeBonus;

        /// <summary>
        /// Returns the bonus of the highest threshold reached. With thresholds 1, 5, 10 and bonuses
        /// 0, 0.1, 0.2, seven skins give 0.1. Below every threshold, it falls back to the first
        /// bonus.
        /// </summary>
        public float GetCurrentBonus(int currentSkinsNumber)
        {
            for (int i = skinsNumber.Length - 1; i >= 0 ; i--)
            {
                if(currentSkinsNumber >= skinsNumber[i])
                {
                   return incomeBonus[i];
                }
            }
            return incomeBonus[0];
        }

        /// <summary>
        /// Returns the threshold after the highest one reached, checking all but the last. With
        /// thresholds 1, 5, 10, seven skins give 10 and twelve skins also give 10. Fewer than 1
        /// gives skinsNumber[1], so at least two thresholds are needed.
        /// </summary>
        public int GetNextSkinsNumber(int currentSkinsNumber)
        {
            for (int i = skinsNumber.Length-2; i >= 0; i--)
            {
                if (currentSkinsNumber >= skinsNumber[i])
                {
                    return skinsNumber[i+1];
                }
            }
            return skinsNumber[1];
        }
    }
}
