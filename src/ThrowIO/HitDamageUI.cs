/*
 * Shows floating damage numbers over the world from a pool of 20 labels. The template is entry
 * zero, and Awake makes 19 copies of its parent. ShowDamage goes through the static Instance,
 * takes the first free label, places it at a jittered world point and plays its animation. Each
 * frame, Update moves live labels, frees each one after two seconds and recomputes the shared
 * screenFactor that turns screen pixels into canvas units.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class HitDamageUI : MonoBehaviour
	{
		/// <summary>
		/// Wraps one pooled label. Its enabled field marks the slot as in use and is separate from
		/// the Text component's own enabled flag.
		/// </summary>
		private class TextObject
		{
			public bool enabled;

			private Text textField;

			private Animation anim;

			private RectTransform parentRt;

			private Vector3 worldPosition;

			private float timer;

			public void initialize(Text textField)
			{
				this.textField = textField;
				textField.enabled = false;
				anim = textField.GetComponent<Animation>();
				parentRt = (textField.transform.parent as RectTransform);
				if (anim.isPlaying)
				{
					anim.Stop();
				}
			}

			public void show(string text, Color color, Vector3 worldPosition)
			{
				// A random offset of up to 0.25 units on X and Z keeps numbers from the same spot
				// from stacking exactly on top of each other.
				this.worldPosition = worldPosition + new Vector3(Random.Range(-0.25f, 0.25f), 0f, Random.Range(-0.25f, 0.25f));
				updatePosition();
				enabled = true;
				textField.text = text;
				textField.color = color;
				timer = 0f;
				// An animation that is already playing is not restarted.
				if (!anim.isPlaying)
				{
					anim.Play();
				}
			}

			public void update()
			{
				timer += Time.deltaTime;
				// After two seconds only the in-use flag is cleared, which frees the slot for
				// reuse. The text and animation are left as they are.
				if (timer >= 2f)
				{
					enabled = false;
				}
				updatePosition();
			}

			private void updatePosition()
			{
				// Converts the world point to screen pixels and divides by screenFactor to get the
				// parent's anchored position. For example, a 1920-pixel screen over a 960-wide
				// canvas gives factor 2.
				Vector3 position = Camera.main.WorldToScreenPoint(worldPosition);
				parentRt.anchoredPosition = position / screenFactor;
			}

			public void Disable()
			{
				enabled = false;
				if (anim.isPlaying)
				{
					anim.Stop();
				}
				textField.enabled = false;
			}
		}

		private static HitDamageUI Instance;

		[SerializeField]
		private Text textTemplate;

		[SerializeField]
		private Color damageColor;

		[SerializeField]
		private Color criticalDamageColor;

		private TextObject[] textObjects;

		private static float screenFactor;

		private void Awake()
		{
			Instance = this;
			initialize();
		}

		private void OnDisable()
		{
			// Disabling the component clears every live label, so none are left stuck on screen.
			foreach (TextObject textObject in textObjects)
			{
				if (textObject.enabled)
				{
					textObject.Disable();
				}
			}
		}

		private void Update()
		{
			foreach (TextObject textObject in textObjects)
			{
				if (textObject.enabled)
				{
					textObject.update();
				}
			}
			RectTransform rectTransform = base.transform as RectTransform;
			// screenFactor is static and recomputed every frame, so it follows changes in
			// resolution or canvas width.
			screenFactor = Screen.width / rectTransform.rect.width;
		}

		private void initialize()
		{
			textObjects = new TextObject[20];
			textObjects[0] = new TextObject();
			textObjects[0].initialize(textTemplate);
			for (int i = 1; i < textObjects.Length; i++)
			{
				// Each copy clones the template's parent, so every label gets its own container
				// for updatePosition to move.
				Transform copy = Object.Instantiate(textTemplate.transform.parent, base.transform);
				textObjects[i] = new TextObject();
				textObjects[i].initialize(copy.GetComponentInChildren<Text>());
			}
		}

		public static void ShowDamage(int damage, bool isCritical, Vector3 worldPosition)
		{
			// Goes through the HitDamageUI that ran Awake last, so one must exist in the scene.
			Instance.showDamage(damage, isCritical, worldPosition);
		}

		private void showDamage(int damage, bool isCritical, Vector3 worldPosition)
		{
			findField(StringsCache.GetNumber(damage), isCritical ? criticalDamageColor : damageColor, worldPosition);
		}

		private void findField(string text, Color color, Vector3 worldPosition)
		{
			// When all 20 labels are in use, the new number is dropped.
			foreach (TextObject textObject in textObjects)
			{
				if (!textObject.enabled)
				{
					textObject.show(text, color, worldPosition);
					break;
				}
			}
		}
	}
}
