/*
 * Plays a localized, coloured kill-streak banner. The banner is hidden on enable. For each effect
 * it is switched off, given its text and colour, switched back on, and then its animation is
 * played.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class KillStrickEffects : MonoBehaviour
	{
		[SerializeField]
		private Text textField;

		[SerializeField]
		private Animation anim;

		[SerializeField]
		private GameObject parentObject;

		private void OnEnable()
		{
			parentObject.SetActive(value: false);
		}

		public void ShowEffect(EffectType type)
		{
			show(Core.Localization.Get(Core.GameSettings.KillEffects.GetKey(type)), Core.GameSettings.KillEffects.GetColor(type));
		}

		private void show(string text, Color color)
		{
			parentObject.SetActive(value: false);
			textField.text = text;
			textField.color = color;
			parentObject.SetActive(value: true);
			anim.Play();
		}
	}
}
