/*
 * Makes a Button hide the nearest UIBase above it in the hierarchy. The panel is looked up again
 * on each click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class CloseButton : MonoBehaviour
	{
		private void Awake()
		{
			GetComponent<Button>().onClick.AddListener(delegate
			{
				UIBase panel = GetComponentInParent<UIBase>();
				if (panel != null)
				{
					panel.Hide();
				}
			});
		}
	}
}
