/*
 * Displays one leaderboard row. SetInfo writes the name, place and score and toggles the
 * local-player marker. Show and Hide change the CanvasGroup alpha instead of deactivating the
 * object.
 */
using UnityEngine.UI;
using UnityEngine;

namespace ThrowIO
{
    public class InGameLeaderboardItem : MonoBehaviour
    {
        [SerializeField]
        private Text playerNameField;

        [SerializeField]
        private Text placeField;

        [SerializeField]
        private Text scoreField;

        [SerializeField]
        private Image flagImage;

        [SerializeField]
        private GameObject isMeMarker;

        [SerializeField]
        private CanvasGroup group;

        public void SetInfo(string playername, int place, int score, string countryCode, bool isMe)
        {
            playerNameField.text = playername;
            // Worked example: place 3 is shown as "#3".
            placeField.text = string.Format("#{0}", place);
            // The custom format groups the digits with literal spaces between the # placeholders.
            scoreField.text = string.Format("{0:### ### ### ### ###}", score); 
            flagImage.gameObject.SetActive(false);
            isMeMarker.SetActive(isMe);
        }

        public void Show()
        {
            group.alpha = 1;

        }

        public void Hide()
        {
            group.alpha = 0;
        }
    }
}
