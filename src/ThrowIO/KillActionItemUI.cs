/*
 * Shows one entry of the kill feed, either a killer and victim pair with the weapon icon or a
 * localized kill-streak line. Both Show overloads cut names to 15 characters and move the entry to
 * the top of its parent. They also switch the object off and on, so the OnEnable handlers on it
 * run again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class KillActionItemUI : MonoBehaviour
	{
		private const int maxNameLength = 15;

		[SerializeField]
		private Text nameField1;

		[SerializeField]
		private Text nameField2;

		[SerializeField]
		private Image weaponImage;

		[SerializeField]
		private Text streakField;

		public void Show(string killerName, string victimName, int weaponId)
		{
			if (killerName.Length > maxNameLength)
			{
				killerName = killerName.Substring(0, maxNameLength);
			}
			if (victimName.Length > maxNameLength)
			{
				victimName = victimName.Substring(0, maxNameLength);
			}
			// SetAsFirstSibling puts the newest entry first in the parent's order.
			base.transform.SetAsFirstSibling();
			nameField1.enabled = true;
			nameField2.enabled = true;
			weaponImage.enabled = true;
			streakField.enabled = false;
			nameField1.text = killerName;
			nameField2.text = victimName;
			weaponImage.sprite = Core.WeaponsData.GetView(weaponId).icon;
			base.gameObject.SetActive(value: false);
			base.gameObject.SetActive(value: true);
		}

		public void Show(string name, EffectType type)
		{
			if (name.Length > maxNameLength)
			{
				name = name.Substring(0, maxNameLength);
			}
			base.transform.SetAsFirstSibling();
			nameField1.enabled = false;
			nameField2.enabled = false;
			weaponImage.enabled = false;
			streakField.enabled = true;
			string streakName = Core.Localization.Get(Core.GameSettings.KillEffects.GetKey(type));
			Color color = Core.GameSettings.KillEffects.GetColor(type);
			// The localized streak_by format gets the streak name, the player name and the effect
			// colour as an RGB hex string, in that order.
			streakField.text = string.Format(Core.Localization.Get("streak_by"), streakName, name, ColorUtility.ToHtmlStringRGB(color));
			base.gameObject.SetActive(value: false);
			base.gameObject.SetActive(value: true);
		}
	}
}
