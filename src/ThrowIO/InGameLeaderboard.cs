/*
 * Refreshes the in-match leaderboard about once a second from GameCore.PlayersStats. It sorts the
 * entries by Score in descending order and fills the fixed rows from the top. The local player
 * gets a separate row only when they rank below those rows. Enabling the component sets the timer
 * high, so the first frame refreshes at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class InGameLeaderboard : MonoBehaviour
    {
        [SerializeField]
        private InGameLeaderboardItem[] items;

        [SerializeField]
        private InGameLeaderboardItem playerItem;

        private float updateTimer;

        private void OnEnable()
        {
            // Any value above 1 forces a refresh on the next Update.
            updateTimer = 999f;
        }

        private void Update()
        {
            updateTimer += Time.deltaTime;

            if (updateTimer > 1f)
            {
                update();
                updateTimer = 0;
            }
        }

        private InGameLeaderboardItem item;
        private CharacterStats player;

        private void update()
        {
            if (GameCore.PlayersStats == null)
            {
                return;
            }
            var list = new List<CharacterStats>(GameCore.PlayersStats.Values);
            // Comparing y to x sorts in descending order. List.Sort is unstable, so players with
            // equal scores have no fixed order.
            list.Sort((x, y) => {
                return y.Score.CompareTo(x.Score);
            });
            // The list is walked in rank order, so this flag is set before the local player's own
            // check below is reached.
            bool playerInBadge = false;
            for (int i = 0; i < list.Count; i++)
            {
                player = list[i];
                if (i < items.Length)
                {
                    item = items[i];

                    // The PlayFab country code is used when it is nonzero. Otherwise the code
                    // comes from the system language.
                    item.SetInfo(player.PlayerName, i + 1, 
                        player.Score, 
                        Core.Auth.PlayFabUserCounryCode == 0 ? Application.systemLanguage.ToCountryCode() : Core.Auth.PlayFabUserCounryCode.ToString(),
                        player.IsMine);
                    item.Show();

                    if (player.IsMine)
                    {
                        playerInBadge = true;
                    }
                }
                // Worked example: with 5 rows and the local player ranked 8th, the rows show the
                // top five and playerItem shows place 8. If the local player ranks 3rd, playerItem
                // is hidden.
                if (player.IsMine)
                {
                    if (!playerInBadge)
                    {
                        playerItem.SetInfo(player.PlayerName, i + 1,
                        player.Score,
                        Core.Auth.PlayFabUserCounryCode == 0 ? Application.systemLanguage.ToCountryCode() 
                        : Core.Auth.PlayFabUserCounryCode.ToString(),
                        true);

                        playerItem.Show();
                    }
                    else
                    {
                        playerItem.Hide();
                    }
                }
            }
            // Rows past the players in the room are hidden, so no earlier match's names stay.
            for (int i = list.Count; i < items.Length; i++)
            {
                items[i].Hide();
            }
        }
    }
}
