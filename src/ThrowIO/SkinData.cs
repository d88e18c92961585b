/*
 * Defines a playable skin: its id, model prefab, icon, quality, unlock level and price.
 */
using UnityEngine;

namespace ThrowIO
{
	[System.Serializable]
	public class SkinData
	{
		public int id;
		public GameObject prefab;
		public Sprite icon;
		public Quality quality;
		public int levelLock;
		public Price price;

        /// <summary>
        /// True only for skin id 3 when running on Android.
        /// </summary>
        public bool isFacebookItem()
        {
            return id == 3 && Application.platform == RuntimePlatform.Android;
        }
    }
}
