/*
 * Saved upgrade state of one weapon: its id, upgrade level and accumulated points, under short
 * field names.
 */
namespace ThrowIO
{
	[System.Serializable]
	public class PlayerWeaponUpgrade
	{
		public int wid;
		public int ulvl;
		public int pp;
	}
}
