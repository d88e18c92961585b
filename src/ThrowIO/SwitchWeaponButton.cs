/*
 * A weapon-slot button. Init stores the weapon and slot ids and shows the weapon icon. HoverOn and
 * HoverOut swap the background colour, and ChooseSlot asks GameCore.Me to select the stored slot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class SwitchWeaponButton : MonoBehaviour
	{
		[SerializeField]
		private Color buttonDefault;

		[SerializeField]
		private Color buttonHover;

		[SerializeField]
		private Image wepImage;

		[SerializeField]
		private Text ammoField;

		[SerializeField]
		private Image buttonImage;

		private short weaponId;

		private short slotIndex;

		private int clipAmmo = -1;

		private int extraAmmo = -1;

		public void Init(short weaponId, short slotIndex)
		{
			this.weaponId = weaponId;
			this.slotIndex = slotIndex;
			wepImage.sprite = Core.WeaponsData.GetView(weaponId).icon;
		}

		public void HoverOut()
		{
			buttonImage.color = buttonDefault;
		}

		public void HoverOn()
		{
			buttonImage.color = buttonHover;
		}

		/// <summary>
		/// Uses the slotIndex stored by Init. Before Init, it is 0.
		/// </summary>
		public void ChooseSlot()
		{
			GameCore.Me.ChooseWeaponSlot(slotIndex);
		}

		public void UpdateSlot(WeaponInSlot slot)
		{
		}
	}
}
