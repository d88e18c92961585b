/*
 * Keeps a floating player info panel above its target character on every late update. SetCharacter
 * assigns the target. The panel then follows a point above the character, fades out two seconds
 * after death and shows again while the character is alive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class PlayerDataUI : MonoBehaviour
	{
		[SerializeField]
		public GameObject[] healthObjects;

		[SerializeField]
		public Animation levelUpAnimation;

		[SerializeField]
		public GameObject levelUpText;

		[SerializeField]
		public Text playerNameField;

		[SerializeField]
		public Image poisonMarkerImage;

		[SerializeField]
		public Image candyPoisonMarkerImage;

		private Character targetChar;

		private Camera cam;

		private RectTransform t;

		private float screenFactor;

		private CanvasGroup cnvGroup;

		private float deadTimer;

		public bool isBusy => targetChar != null;

		private void Awake()
		{
			cnvGroup = GetComponent<CanvasGroup>();
		}

		private void OnEnable()
		{
			GlobalEvents.onLateUpdate += onLateUpdate;
			cam = Camera.main;
			RectTransform parentRect = base.transform.parent as RectTransform;
			// screenFactor is taken once on enable from the parent's width. It turns screen pixels
			// into canvas units.
			screenFactor = Screen.width / parentRect.rect.width;
			t = (base.transform as RectTransform);
			levelUpText.SetActive(value: false);
		}

		private void OnDisable()
		{
			GlobalEvents.onLateUpdate -= onLateUpdate;
		}

		public void SetCharacter(Character ch)
		{
			targetChar = ch;
		}

		private void onLateUpdate()
		{
			if (targetChar == null)
			{
				return;
			}
			if (targetChar.isDead)
			{
				deadTimer -= Time.deltaTime;
				if (deadTimer <= 0f)
				{
					cnvGroup.alpha = 0f;
				}
			}
			else
			{
				cnvGroup.alpha = 1f;
				// The two-second countdown is reset on every frame the character is alive, so it
				// runs down only from the moment of death.
				deadTimer = 2f;
			}
			// The anchor point sits 3 units above the character's position, scaled by its
			// scaleFactor.
			Vector3 position = cam.WorldToScreenPoint(targetChar.t.position + Vector3.up * 3f * targetChar.scaleFactor);
			t.anchoredPosition = position / screenFactor;
		}
	}
}
