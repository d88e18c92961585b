/*
 * Shows the ads button as ready whenever it is enabled. The loading object is hidden and the ready
 * object shown, each only if it is assigned.
 */
using UnityEngine;

namespace ThrowIO
{
	public class AdsButton : MonoBehaviour
	{
		[SerializeField]
		private GameObject objectLoading;

		[SerializeField]
		private GameObject objectReady;

		private bool prevReady;

		private float updateTimer;

		private void OnEnable()
		{
			update();
		}

		private void update()
		{
			if (objectLoading != null)
			{
				objectLoading.SetActive(value: false);
			}
			if (objectReady != null)
			{
				objectReady.SetActive(value: true);
			}
		}
	}
}
