/*
 * Fills one row of the match results list. Awake finds its text and image children by fixed
 * hierarchy paths. SetPlayerData writes the name, the kill and death counts and the avatar, and
 * shows the highlight background for the local player.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class GameResultPlayerItem : MonoBehaviour
	{
		private Text playerNameField;

		private Text playerKillsField;

		private Text playerDeathsField;

		private Image playerIconField;

		private Image mineBackground;

		private void Awake()
		{
			// The child names and paths must match the prefab exactly. A missing child makes Find
			// return null, and the GetComponent call then throws.
			mineBackground = base.transform.Find("Image-mine background").GetComponent<Image>();
			playerNameField = base.transform.Find("Text-player name").GetComponent<Text>();
			playerKillsField = base.transform.Find("Text-player kills").GetComponent<Text>();
			playerDeathsField = base.transform.Find("Text-player deaths").GetComponent<Text>();
			playerIconField = base.transform.Find("Button-player/Image-back/Image-avatar").GetComponent<Image>();
		}

		public void SetActive(bool active)
		{
			base.gameObject.SetActive(active);
		}

		public void SetPlayerData(string playerName, int kills, int deaths, Sprite icon, bool isMine)
		{
			playerNameField.text = playerName;
			playerKillsField.text = StringsCache.GetNumber(kills);
			playerDeathsField.text = StringsCache.GetNumber(deaths);
			playerIconField.sprite = icon;
			mineBackground.gameObject.SetActive(isMine);
		}
	}
}
