/*
 * Tells whether the share reward is already owned. Skin and weapon unlocks check the player's
 * collection, and any other reward type counts as not taken.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class FacebookShareButton : MonoBehaviour
	{
		[SerializeField]
		private Button shareBtn;

		[SerializeField]
		private Reward reward;

		public bool AlreadyTaken
		{
			get
			{
				switch (reward.type)
				{
				case RewardType.SkinUnlock:
					return Core.Player.HasSkin(reward.valueInt);
				case RewardType.WeaponUnlock:
					return Core.Player.HasWeapon(reward.valueInt);
				default:
					return false;
				}
			}
		}

		private void Awake()
		{
		}
	}
}
