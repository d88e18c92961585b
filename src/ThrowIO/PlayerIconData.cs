/*
 * Pairs a player icon id with its sprite; GameData indexes these by iconId.
 */
using UnityEngine;

namespace ThrowIO
{
	[System.Serializable]
	public class PlayerIconData
	{
		public int iconId;
		public Sprite sprite;
	}
}
