/*
 * Holds references to the visual parts of one daily quest row so that other code can fill them in.
 * It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class DailyQuestItem : MonoBehaviour
	{
		[SerializeField]
		public Image bgImage;

		[SerializeField]
		public Image iconImage;

		[SerializeField]
		public Text questBodyField;

		[SerializeField]
		public Text startField;

		[SerializeField]
		public Text secondRewardField;

		[SerializeField]
		public Button goBtn;

		[SerializeField]
		public Button collectBtn;

		[SerializeField]
		public Text progressField;

		[SerializeField]
		public Image checkmarkImage;
	}
}
