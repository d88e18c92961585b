using UnityEngine;

namespace ThrowIO
{
	/// <summary>
	/// Kept visible only while Photon runs in offline mode, rechecked each second.
	/// </summary>
	public class OfflineModeMarker : MonoBehaviour
	{
		private void Awake()
		{
			GlobalEvents.onSecondUpdate += onSecondUpdate;
		}

		private void OnDestroy()
		{
			GlobalEvents.onSecondUpdate -= onSecondUpdate;
		}

		private void OnEnable()
		{
			// Checks right away on enable instead of waiting up to a second.
			onSecondUpdate();
		}

		private void onSecondUpdate()
		{
			if (Core.Connection != null)
			{
				base.gameObject.SetActive(PhotonNetwork.offlineMode);
			}
		}
	}
}
