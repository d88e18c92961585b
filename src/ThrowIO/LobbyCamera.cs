/*
 * Turns the lobby camera toward the target every frame, using world up as the up direction.
 */
using UnityEngine;

namespace ThrowIO
{
	public class LobbyCamera : MonoBehaviour
	{
		[SerializeField]
		private Transform target;

		private Transform t;

		private void Awake()
		{
			t = base.transform;
		}

		private void Update()
		{
			t.LookAt(target, Vector3.up);
		}
	}
}
