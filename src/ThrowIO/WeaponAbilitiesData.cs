/*
 * Maps weapon ability types to sprites and localization keys, mirroring BulletTypesData. Init must
 * run before GetSprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    [Serializable]
    public class WeaponAbilitiesData
    {
        public Sprite[] abilitiesSprites;

        private Dictionary<WeaponAbilityType, Sprite> abilitiesSpritesDic;

        /// <summary>
        /// Sprite i belongs to enum value i, so abilitiesSprites must follow the enum's order. A
        /// type past the array makes GetSprite throw KeyNotFoundException.
        /// </summary>
        public void Init()
        {
            abilitiesSpritesDic = new Dictionary<WeaponAbilityType, Sprite>();
            for (int i = 0; i < abilitiesSprites.Length; i++)
            {
                abilitiesSpritesDic.Add((WeaponAbilityType)i, abilitiesSprites[i]);
            }
        }

        public Sprite GetSprite(WeaponAbilityType type)
        {
            return abilitiesSpritesDic[type];
        }

        /// <summary>
        /// The key is ability_type_ followed by the enum name in lowercase.
        /// </summary>
        public string GetLocalization(WeaponAbilityType type)
        {
            return "ability_type_" + type.ToString().ToLower();
        }
    }
}
