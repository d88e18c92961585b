/*
 * Shows PlayFab leaderboards for a statistic and time period chosen with buttons. Each choice runs
 * update, which bumps loadId, disables the button for the current choice, shows the loading state,
 * clears cached results and asks Core.Leaderboards for the top list and the player's own entry.
 * Callbacks carry the loadId they were issued with and drop any result whose id is no longer
 * current. showLeaderboard then fills 21 rows made once in Awake, adding the player's own entry
 * after the top list when it is short enough and the player was not already in it. A failed
 * request shows a retry button that repeats the current choice.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class UILeaderboards : UIBase
	{
		private enum LeaderboardType
		{
			Kills,
			MaxKills,
			Score,
			PlayerLevel
		}

		private enum LeaderboardTime
		{
			Daily,
			Weekly,
			Total,
		}

		/// <summary>
		/// Loading, error and retry widgets are toggled by setLoading and setLoadingError, which
		/// also hide the row container.
		/// </summary>
		[SerializeField] private Image loadingImage = null;
        [SerializeField] private Text loadingText = null;
        [SerializeField] private Text loadingError = null;
        [SerializeField] private Button retryLoading = null;        
		/// <summary>
		/// Cloned 21 times in preInitItems and then hidden; it is never used as a row itself.
		/// </summary>
		[SerializeField] private LeaderboardItem itemTemplate = null;
		[SerializeField] private GameObject container;

		[SerializeField] private Button killsBtn;
		[SerializeField] private Button maxKillsBtn;
		[SerializeField] private Button scoreBtn;
		[SerializeField] private Button playerLevelBtn;
		[SerializeField] private Button dailyBtn;
		[SerializeField] private Button weeklyBtn;
		[SerializeField] private Button totalBtn;

        /// <summary>
        /// Current selection, read by update and by showLeaderboard to decide which profile
        /// statistic writes the score column.
        /// </summary>
        private LeaderboardType currentType = LeaderboardType.Kills;
		private LeaderboardTime currentTime = LeaderboardTime.Daily;

        /// <summary>
        /// Fixed pool of row views, filled in Awake; showLeaderboard reuses the same rows on every
        /// load.
        /// </summary>
        private List<LeaderboardItem> items = null;

		/// <summary>
		/// Bumped on every update; a callback whose id differs belongs to an older request and is
		/// ignored.
		/// </summary>
		private int loadId = 0;

        protected override void Awake()
        {
            base.Awake();

            // Retry keeps the current type and time and simply reissues both requests.
            retryLoading.onClick.AddListener(()=> update());

            // Rows are made here, before any button can trigger update and showLeaderboard.
            preInitItems();


            // Picking a statistic always resets the period to Daily.
            killsBtn.onClick.AddListener(() => { currentType = LeaderboardType.Kills; currentTime = LeaderboardTime.Daily; update(); });
            maxKillsBtn.onClick.AddListener(() => { currentType = LeaderboardType.MaxKills; currentTime = LeaderboardTime.Daily; update(); });
            scoreBtn.onClick.AddListener(() => { currentType = LeaderboardType.Score; currentTime = LeaderboardTime.Daily; update(); });
            playerLevelBtn.onClick.AddListener(() => { currentType = LeaderboardType.PlayerLevel; currentTime = LeaderboardTime.Daily; update(); });
			// Period buttons keep the current statistic and change only the period.
			dailyBtn.onClick.AddListener(() => { currentTime = LeaderboardTime.Daily; update(); });
			weeklyBtn.onClick.AddListener(() => { currentTime = LeaderboardTime.Weekly; update(); });
			totalBtn.onClick.AddListener(() => { currentTime = LeaderboardTime.Total; update(); });
        }

		private void update()
		{
			// Incrementing before the requests means any reply still in flight from an earlier
			// selection no longer matches.
			loadId++;

            // The button matching the active choice is disabled, so it shows as selected and
            // cannot reissue the same load.
            killsBtn.interactable = currentType != LeaderboardType.Kills;
            maxKillsBtn.interactable = currentType != LeaderboardType.MaxKills;
            scoreBtn.interactable = currentType != LeaderboardType.Score;
            playerLevelBtn.interactable = currentType != LeaderboardType.PlayerLevel;

			dailyBtn.interactable = currentTime != LeaderboardTime.Daily;
			weeklyBtn.interactable = currentTime != LeaderboardTime.Weekly;
			totalBtn.interactable = currentTime != LeaderboardTime.Total;

            setLoadingError(false);			
            setLoading(true);

            // Clearing both lists makes the top-list and own-entry callbacks wait for each other's
            // new result.
            me = null;
            allOther = null;

            switch (currentType)
            {
                case LeaderboardType.Kills:
					if (currentTime == LeaderboardTime.Daily)
					{
						Core.Leaderboards.LoadKillsDailyTop(onLeaderboardLoaded, onLoadError, loadId);
						Core.Leaderboards.LoadKillsDailyMyself(onMyselfLoaded, onLoadError, loadId);
					}
					else if (currentTime == LeaderboardTime.Weekly)
					{
						Core.Leaderboards.LoadKillsWeeklyTop(onLeaderboardLoaded, onLoadError, loadId);
						Core.Leaderboards.LoadKillsWeeklyMyself(onMyselfLoaded, onLoadError, loadId);
					}
					else if (currentTime == LeaderboardTime.Total)
					{
						Core.Leaderboards.LoadKillsTotalTop(onLeaderboardLoaded, onLoadError, loadId);
						Core.Leaderboards.LoadKillsTotalMyself(onMyselfLoaded, onLoadError, loadId);
					}
                    break;
                case LeaderboardType.MaxKills:
					if (currentTime == LeaderboardTime.Daily)
					{
						Core.Leaderboards.LoadMaxKillsDailyTop(onLeaderboardLoaded, onLoadError, loadId);
						Core.Leaderboards.LoadMaxKillsDailyMyself(onMyselfLoaded, onLoadError, loadId);
					}
					else if (currentTime == LeaderboardTime.Weekly)
					{
						Core.Leaderboards.LoadMaxKillsWeeklyTop(onLeaderboardLoaded, onLoadError, loadId);
						Core.Leaderboards.LoadMaxKillsWeeklyMyself(onMyselfLoaded, onLoadError, loadId);
					}
					else if (currentTime == LeaderboardTime.Total)
					{
						Core.Leaderboards.LoadMaxKillsTotalTop(onLeaderboardLoaded, onLoadError, loadId);
						Core.Leaderboards.LoadMaxKillsTotalMyself(onMyselfLoaded, onLoadError, loadId);
					}
                    break;
                case LeaderboardType.Score:
					if (currentTime == LeaderboardTime.Daily)
					{
						Core.Leaderboards.LoadScoreDailyTop(onLeaderboardLoaded, onLoadError, loadId);
						Core.Leaderboards.LoadScoreDailyMyself(onMyselfLoaded, onLoadError, loadId);
					}
					else if (currentTime == LeaderboardTime.Weekly)
					{
						Core.Leaderboards.LoadScoreWeeklyTop(onLeaderboardLoaded, onLoadError, loadId);
						Core.Leaderboards.LoadScoreWeeklyMyself(onMyselfLoaded, onLoadError, loadId);
					}
					else if (currentTime == LeaderboardTime.Total)
					{
						Core.Leaderboards.LoadScoreTotalTop(onLeaderboardLoaded, onLoadError, loadId);
						Core.Leaderboards.LoadScoreTotalMyself(onMyselfLoaded, onLoadError, loadId);
					}
				    break;
                case LeaderboardType.PlayerLevel:
					// Player level ignores currentTime and always asks for the total board, so the
					// period buttons reissue the same request.
					Core.Leaderboards.LoadPlayerLevelTotalTop(onLeaderboardLoaded, onLoadError, loadId);
					Core.Leaderboards.LoadPlayerLevelTotalMyself(onMyselfLoaded, onLoadError, loadId);
                    break;
            }
        }

        private void preInitItems()
        {
            items = new List<LeaderboardItem>();

            // Exactly 21 rows exist, so showLeaderboard displays at most 21 entries; longer lists
            // are cut off.
            for (int i = 0; i < 21; i++)
            {
                // Clones share the template's parent, so they sit in the same layout.
                LeaderboardItem item = Instantiate(itemTemplate, itemTemplate.transform.parent);
                items.Add(item);
                item.gameObject.SetActive(true);
            }

            // The template is hidden only after cloning, because each clone copies its active
            // state.
            itemTemplate.gameObject.SetActive(false);
        }

        public override void Show()
        {
            base.Show();

            // Each time the screen opens it goes back to Kills and Daily through the button's own
            // handler.
            killsBtn.onClick.Invoke();
        }

        /// <summary>
        /// Results of the current load: the player's own entry and the top list, both null until
        /// their callbacks arrive.
        /// </summary>
        List<PlayerLeaderboardEntry> me = null;
        List<PlayerLeaderboardEntry> allOther = null;

        private void onMyselfLoaded(List<PlayerLeaderboardEntry> me, int loadId)
        {
            // Drops replies from a load that has since been replaced.
            if (this.loadId != loadId) return;

            this.me = me;

            // The list is drawn only once the top list has also arrived, whichever reply comes
            // second.
            if (me != null && allOther != null)
            {
                showLeaderboard();
            }
        }

        /// <summary>
        /// The around-player result is drawn at once without waiting for the own entry, since me
        /// may still be null.
        /// </summary>
        private void onLeaderboardLoaded(GetLeaderboardAroundPlayerResult result, int loadId)
        {
            if (this.loadId != loadId) return;

            allOther = result.Leaderboard;

            showLeaderboard();
        }

        private void onLeaderboardLoaded(GetLeaderboardResult result, int loadId)
        {
            if (this.loadId != loadId) return;

            allOther = result.Leaderboard;

            // Same wait as onMyselfLoaded, so the table is drawn once both replies are in.
            if (me != null && allOther != null)
            {
                showLeaderboard();
            }
        }

        private void showLeaderboard()
        {
			// The container is shown first; the loading indicator is cleared only after every row
			// is filled.
			container.SetActive(true);

            // Set when a row belongs to the signed-in player, so the own entry is not added a
            // second time after the top list.
            bool hasMe = false;

            for (int i = 0; i < items.Count; i++)
            {
                LeaderboardItem item = items[i];
                PlayerLeaderboardEntry entry = null;

                // Past the end of the top list the next row gets the player's own entry, if it has
                // not been shown yet; all rows after that are hidden. With 5 top entries and the
                // player not among them, row 5 shows the player and rows 6 to 20 are hidden.
                if (allOther.Count <= i)
                {
                    if (!hasMe && me != null && me.Count > 0)
                    {
                        entry = me[0];
                    }
                    else
                    {
                        entry = null;

                        item.gameObject.SetActive(false);
                    }
                }
                else
                {
                    entry = allOther[i];
                }

                if (entry != null)
                {
                    item.gameObject.SetActive(true);

                    // Position is zero-based, so Position 0 shows as "#1".
                    item.placeField.text = string.Format("#{0}", entry.Position+1);
                    // Even rows get the striped background, but the player's own row uses the
                    // highlight background instead.
                    item.bgImage.gameObject.SetActive(i % 2 == 0 && entry.Profile.PlayerId != Core.Auth.PlayFabUserId);
                    item.bgMineImage.gameObject.SetActive(entry.Profile.PlayerId == Core.Auth.PlayFabUserId);

                    if (entry.Profile.PlayerId == Core.Auth.PlayFabUserId)
                    {
                        hasMe = true;
                    }

                    item.nameField.text = entry.Profile.DisplayName;
                    // Hidden until the entry's own weapon statistic is found, so a reused row
                    // shows no earlier player's weapon.
                    item.weaponImage.gameObject.SetActive(false);

                    for (int j = 0; j < entry.Profile.Statistics.Count; j++)
                    {
                        StatisticModel stat = entry.Profile.Statistics[j];
                        // The score column always shows the entry's StatValue; the profile
                        // statistic's name only decides whether it is written for the current
                        // type. If no name matches, the row keeps whatever text it had before.
                        int value = entry.StatValue;

                        if (stat.Name == "Kills" && currentType == LeaderboardType.Kills)
                        {
                            item.rankField.text = Utils.NumberWithSpacec(value);
                        }
                        if (stat.Name == "MaxKills" && currentType == LeaderboardType.MaxKills)
                        {
                            item.rankField.text = Utils.NumberWithSpacec(value);
                        }
                        if (stat.Name == "BestScore" && currentType == LeaderboardType.Score)
                        {
                            item.rankField.text = Utils.NumberWithSpacec(value);
                        }
                        if (stat.Name == "PlayerLevel" && currentType == LeaderboardType.PlayerLevel)
                        {
                            item.rankField.text = Utils.NumberWithSpacec(value);
                        }
                        if (stat.Name == "Weapon")
                        {
                            // The "Weapon" statistic value is looked up in the weapons data; a
                            // null view leaves the icon hidden.
                            WeaponView view = Core.WeaponsData.GetView(stat.Value);
                            if (view != null)
                            {
                                item.weaponImage.sprite = view.icon;
                                item.weaponImage.gameObject.SetActive(true);
                            }
                        }
                    }

                    if (entry.Profile.Locations.Count > 0)
                    {
                        LocationModel loc = entry.Profile.Locations[0];
                        // The flag sprite is loaded from Resources by the lower-cased country
                        // code, for example "CountriesFlags/us"; if no sprite exists the flag is
                        // hidden.
                        Sprite sprite = Resources.Load<Sprite>("CountriesFlags/" + loc.CountryCode.ToString().ToLower());

                        item.countyImage.gameObject.SetActive(sprite != null);
                        item.countyImage.sprite = sprite;
                    }
                    else
                    {
                        item.countyImage.gameObject.SetActive(false);
                    }

                    if (entry.Profile.LastLogin.HasValue)
                    {
                        // Marked online when the last login was under 3 hours ago; a login 2.5
                        // hours ago shows the marker, 3.5 hours does not.
                        TimeSpan diff = DateTime.UtcNow - entry.Profile.LastLogin.Value;

                        item.onlineImage.gameObject.SetActive( diff.TotalHours < 3 );
                    }
                    else
                    {
                        item.onlineImage.gameObject.SetActive( false );
                    }
                }
            }

            // Loading ends only after the whole table is filled.
            setLoading(false);
        }

        private void onLoadError(PlayFabError error, int loadId)
        {
            // An error from an older load is ignored so it cannot hide a newer table.
            if (this.loadId != loadId) return;

			if (error != null)
			{
				Debug.LogError(error.GenerateErrorReport());
			}

            // Either of the two requests failing is enough to switch to the error and retry state.
            setLoadingError(true);
            setLoading(false);
        }

        private void setLoading(bool active)
        {
            loadingImage.gameObject.SetActive(active);
            loadingText.gameObject.SetActive(active);

            // Turning loading on hides the table, but turning it off does not show it;
            // showLeaderboard does that itself.
            if (active) container.SetActive(false);
        }

        private void setLoadingError(bool active)
        {
            loadingError.gameObject.SetActive(active);
            retryLoading.gameObject.SetActive(active);

            if (active) container.SetActive(false);
        }
    }
}
