/*
 * Adds a click sound to the Button on the same object. The audio manager is checked at click time,
 * so clicks before it exists stay silent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class ClickSound : MonoBehaviour
	{
		private void Awake()
		{
			Button button = GetComponent<Button>();
			if (button == null)
			{
				Debug.LogError("No button component");
			}
			else
			{
				button.onClick.AddListener(delegate
				{
					if (Core.Audio != null)
					{
						Core.Audio.PlayUI(AudioManager.UISoundType.Click);
					}
				});
			}
		}
	}
}
