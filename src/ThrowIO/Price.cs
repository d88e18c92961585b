/*
 * A cost given as a currency type and an amount, used by abilities and skins.
 */
using UnityEngine;

namespace ThrowIO
{
	[System.Serializable]
	public class Price
	{
		public MoneyType priceType;
		public int priceValue;
	}
}
