/*
 * Maps each bullet type to a sprite and a localization key. Init must run before GetSprite.
 */
using System.Collections.Generic;
using UnityEngine;


namespace ThrowIO
{
	[System.Serializable]
	public class BulletTypesData
	{
		public Sprite[] bulletTypeSprites;

		private Dictionary<BulletType, Sprite> bulletSprites;

        /// <summary>
        /// Pairs sprite i with enum value i, so bulletTypeSprites must follow the enum's order.
        /// GetSprite throws for a type beyond the array.
        /// </summary>
        public void Init()
        {
            bulletSprites = new Dictionary<BulletType, Sprite>();
            for (int i = 0; i < bulletTypeSprites.Length; i++)
            {
                bulletSprites.Add((BulletType)i, bulletTypeSprites[i]);
            }
        }

        public Sprite GetSprite(BulletType type)
        {
            return bulletSprites[type];
        }

        /// <summary>
        /// Builds the key from the lowercase enum name, so BulletType.TrippleCone gives
        /// bullet_type_tripplecone.
        /// </summary>
        public string GetLocalization(BulletType type)
        {
            return "bullet_type_" + type.ToString().ToLower();
        }

	}
}
