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

		private void Start()
		{
			// Checks right away on start instead of waiting up to a second; the engine refuses
			// to deactivate an object from its own OnEnable.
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
