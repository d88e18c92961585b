/*
 * Asks the player for a star rating and records it in analytics, keeping how many times it was
 * shown, whether a top rating was given and the last show time in PlayerPrefs. Init must be called
 * to wire the buttons. Trigger decides whether to show it and, after a two-second wait, only does
 * so on the lobby, skins or weapons screens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class UIRateUs : UIBase
    {
        [SerializeField] private Image[] stars;
        [SerializeField] private Button[] starsBtn;
        [SerializeField] private Button okBtn;
        [SerializeField] private Button closeBtn;
        [SerializeField] private Sprite enabledStarSprite;
        [SerializeField] private Reward[] rewards;

        private int selectedRating;

        private int showNumber
        {
            get
            {
                return PlayerPrefs.GetInt("rateus", 0);
            }
            set
            {
                PlayerPrefs.SetInt("rateus", value);
            }
        }
        
        /// <summary>
        /// Any assignment marks the flag, whatever value is given, and the getter only checks
        /// whether the key exists.
        /// </summary>
        private bool ratedGood
        {
            get
            {
                return PlayerPrefs.HasKey("rateusgood");
            }
            set
            {
                PlayerPrefs.SetInt("rateusgood", 1);
            }
        }

        private long lastShowTime
        {
            get
            {
                return Int64.Parse(PlayerPrefs.GetString("rateuslasttime", "0"));
            }
            set
            {
                PlayerPrefs.SetString("rateuslasttime", value.ToString());
            }
        }

        public void Init()
        {
            for (int i = 0; i < starsBtn.Length; i++)
            {
                var starIndex = i;
                // Star indices start at 0, so tapping the third star lights stars 0 to 2 and
                // stores rating 2; OK stays disabled until a star is chosen.
                starsBtn[i].onClick.AddListener(() =>
                {
                    for (var index = 0; index < stars.Length; index++)
                    {
                        stars[index].overrideSprite = index <= starIndex ? enabledStarSprite : null;
                    }

                    selectedRating = starIndex;
                    okBtn.interactable = true;
                });
            }
            
            okBtn.onClick.AddListener((() =>
            {
                // Rating 4 is the fifth star, the only one that opens the store page and stops
                // later prompts.
                if (selectedRating == 4)
                {
                    Application.OpenURL(Core.GameSettings.AppStoreLink);
                    ratedGood = true;
                }
                
                // Minutes since registration come from the server clock minus the stored
                // registration ticks.
                TimeSpan span = TimeSpan.FromTicks(Core.Time.serverTime.Ticks - Core.Player.Timers.registrationTime);
                
                Core.Analytics.RateUsEvent(selectedRating, showNumber, (int) Core.Player.Balance.Level, (int) Time.time, (int) span.TotalMinutes);
                Hide();
            }));

            closeBtn.onClick.AddListener(() =>
            {
                TimeSpan span = TimeSpan.FromTicks(Core.Time.serverTime.Ticks - Core.Player.Timers.registrationTime);
                Core.Analytics.RateUsHideEvent(showNumber, (int) Core.Player.Balance.Level, (int) Time.time, (int) span.TotalMinutes);
                Hide();
            });
        }
        
        

        public override void Show()
        {
            base.Show();
            Debug.Log("Show rate us");
            okBtn.interactable = false;
            showNumber++;
            Core.Analytics.PlayerEvent("show_rate_us");
        }

        /// <summary>
        /// The prompt is offered only if it was shown fewer than five times, no top rating was
        /// given, and more than twelve hours have passed since it was last shown, measured with
        /// local time. The show time is saved only when the popup actually appears.
        /// </summary>
        public void Trigger()
        {
            TimeSpan span = TimeSpan.FromTicks(DateTime.Now.Ticks - lastShowTime);
            
            Debug.Log($"Trigger rate us {span.TotalHours} {showNumber}");
            if (showNumber < 5 && !ratedGood && span.TotalHours > 12)
            {
                Core.WaitBefore(2f, (() =>
                {
                    if (Core.UI.state == UIState.Lobby || Core.UI.state == UIState.Skins || Core.UI.state == UIState.Weapons)
                    {
                        lastShowTime = DateTime.Now.Ticks;
                        Show();
                    }
                }));
            }
        }
    }
}
