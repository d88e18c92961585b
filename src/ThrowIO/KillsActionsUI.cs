/*
 * Feeds kill and streak messages into a fixed ring of feed items, all hidden on enable.
 */
using UnityEngine;

namespace ThrowIO
{
	public class KillsActionsUI : MonoBehaviour
	{
		[SerializeField]
		private KillActionItemUI[] items;

		private int currentItemIndex;

		private void OnEnable()
		{
			for (int i = 0; i < items.Length; i++)
			{
				items[i].gameObject.SetActive(value: false);
			}
		}

		public void Show(string killerName, string victimName, int weaponId)
		{
			// The running index wraps with modulo, so with 4 items the fifth message reuses the
			// first item.
			items[currentItemIndex % items.Length].Show(killerName, victimName, weaponId);
			currentItemIndex++;
		}

		public void ShowStreak(string name, EffectType streak)
		{
			items[currentItemIndex % items.Length].Show(name, streak);
			currentItemIndex++;
		}
	}
}
