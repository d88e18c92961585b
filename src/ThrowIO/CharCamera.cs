/*
 * Keeps a camera rig on the current target Character each frame and eases the child camera's
 * orthographic size toward a zoom set from the character's scale. Awake stores the single static
 * instance that the static setters use, and Start expects this object's first child to be a pivot
 * whose first child holds the Camera.
 */
using UnityEngine;

namespace ThrowIO
{
	public class CharCamera : MonoBehaviour
	{
		private static CharCamera instance;

		public CameraSettings settings;

		private Character target;

		private Transform t;

		private Transform pivot;

		private Transform cameraT;

		private Camera cam;
		
		private float targetCamSize;

		[SerializeField]
		private float defailtCamSize;

		private void Awake()
		{
			instance = this;
		}

		private void Start()
		{
			settings = Core.GameSettings.Camera;
			t = base.transform;
			pivot = base.transform.GetChild(0);
			cameraT = pivot.GetChild(0);
			cam = cameraT.GetComponent<Camera>();
			GlobalEvents.onUpdateDelta += onUpdateDelta;
		}

		public static void SetCharacter(Character character)
		{
			instance.target = character;
		}

		public static void SetScale(float scale)
		{
			// Only 30% of the extra scale becomes zoom: a scale of 1.5 gives defailtCamSize ×
			// 1.15.
			instance.targetCamSize = instance.defailtCamSize + (scale - 1f) * instance.defailtCamSize * 0.3f;
		}
		
		private void OnDestroy()
		{
			GlobalEvents.onUpdateDelta -= onUpdateDelta;
		}

		private void onUpdateDelta(float deltaTime)
		{
			if (target != null)
			{
				t.position = target.transform.position;
				if (cam.orthographicSize != targetCamSize)
				{
					// The size changes by at most 0.05 per second, so zoom changes are slow.
					cam.orthographicSize = Mathf.MoveTowards(cam.orthographicSize, targetCamSize, deltaTime * 0.05f);
				}
			}
		}
	}
}
