/*
 * Shows the player's profile screen, fetching statistics from PlayFab each time the screen is
 * shown or the retry button is pressed. While a request is pending, the loading indicator is
 * visible and the stats container is hidden. On failure the error text and retry button appear; on
 * success the container is filled from local player data and the returned statistics, then the
 * loading indicator is turned off. The two toggles, setLoading and setLoadingError, only ever hide
 * the container, and onLoad alone shows it again.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIPlayer : UIBase
    {
        
        [SerializeField] private Image loadingImage;
        [SerializeField] private Text loadingText;
        [SerializeField] private Text loadingError;
        [SerializeField] private Button retryLoading;
        [SerializeField] private GameObject container;

        [Header("Stats fields")]
        [SerializeField] private Text playerNameField;
        [SerializeField] private Text levelField;
        [SerializeField] private Image expImage;
        [SerializeField] private Image playerIconImage;
        [SerializeField] private Text gamePlayedField;
        [SerializeField] private Text timePlayedField;
        [SerializeField] private Text winsField;
        [SerializeField] private Text weaponsUpgradesField;
        [SerializeField] private Text abilitiesUpgradesField;
        [SerializeField] private Text armorUpgradesField;
        [SerializeField] private Text killsField;
        [SerializeField] private Text deathsField;
        [SerializeField] private Text kdField;
        [SerializeField] private Text maxKillsField;

        protected override void Awake()
        {
            base.Awake();
            retryLoading.onClick.AddListener(load);
        }

        public override void Show()
        {
            base.Show();
            load();
        }

        /// <summary>
        /// The error view is cleared before the loading view is shown, so a retry never shows both.
        /// </summary>
        private void load()
        {
            setLoadingError(false);
            setLoading(true);

            var request = new GetPlayerStatisticsRequest();
            PlayFabClientAPI.GetPlayerStatistics(request, onLoad, onLoadError);
        }

        /// <summary>
        /// The full error report goes to the log while the player only sees the error text and
        /// retry button.
        /// </summary>
        private void onLoadError(PlayFabError error)
        {
            Debug.LogError(error.GenerateErrorReport());
            setLoadingError(true);
            setLoading(false);
        }

        /// <summary>
        /// Turning loading off leaves the container as it is, so the caller decides whether results
        /// or the error are visible.
        /// </summary>
        private void setLoading(bool active)
        {
            loadingImage.gameObject.SetActive(active);
            loadingText.gameObject.SetActive(active);
            if (active)
            {
                container.SetActive(false);
            }
        }
        
        private void setLoadingError(bool active)
        {
            
            loadingError.gameObject.SetActive(active);
            retryLoading.gameObject.SetActive(active);
            if (active)
            {
                container.SetActive(false);
            }
        }

        /// <summary>
        /// Every field is first reset to zero so a statistic missing from the response still shows
        /// 0 rather than values left from an earlier load.
        /// </summary>
        private void onLoad(GetPlayerStatisticsResult res)
        {
            container.SetActive(true);
            playerIconImage.sprite = Core.GameData.GetIconBySkin(Core.Player.CurrentSkin);
            playerNameField.text = Core.Player.PlayerName;
            // The stored level is shown plus one, so level 0 appears as 1.
            levelField.text = StringsCache.GetNumber((int)Core.Player.Balance.Level + 1);
            // The fill is current experience over the experience for the next level: 30 of 120
            // gives 0.25.
            expImage.fillAmount = (float)(int)Core.Player.Balance.Exp / Core.GameData.Levels.GetExpForLevel((int)Core.Player.Balance.Level  +1);
            gamePlayedField.text = StringsCache.GetNumber(0);
            timePlayedField.text = StringsCache.GetNumber( 0);
            winsField.text = StringsCache.GetNumber( 0);
            weaponsUpgradesField.text = StringsCache.GetNumber( 0);
            abilitiesUpgradesField.text = StringsCache.GetNumber( 0);
            armorUpgradesField.text = StringsCache.GetNumber( 0);
            killsField.text = StringsCache.GetNumber( 0);
            deathsField.text = StringsCache.GetNumber(0);
            kdField.text = StringsCache.GetNumber(0);
            maxKillsField.text = StringsCache.GetNumber( 0);
            int kills = 0;
            int deaths = 0;
            foreach (var stat in res.Statistics)
            {
                switch (stat.StatisticName)
                {
                    case "GamePlayed":
                        gamePlayedField.text = StringsCache.GetNumber(stat.Value);
                        break;
                    case "TimePlayed":
                        // The value is read as minutes: 135 becomes 2h 15m.
                        timePlayedField.text = $"{Mathf.FloorToInt(stat.Value/ 60f)}h {Mathf.FloorToInt(stat.Value % 60f)}m";
                        break;
                    case "Wins":
                        winsField.text = StringsCache.GetNumber(stat.Value);
                        break;
                    case "WeaponsUpgrades":
                        weaponsUpgradesField.text = StringsCache.GetNumber(stat.Value);
                        break;
                    case "AbilitiesUpgrades":
                        abilitiesUpgradesField.text = StringsCache.GetNumber(stat.Value);
                        break;
                    case "ArmorUpgrades":
                        armorUpgradesField.text = StringsCache.GetNumber(stat.Value);
                        break;
                    case "Kills":
                        killsField.text = StringsCache.GetNumber(stat.Value);
                        kills = stat.Value;
                        break;
                    case "Deaths":
                        deathsField.text = StringsCache.GetNumber(stat.Value);
                        deaths = stat.Value;
                        break;
                    case "MaxKills":
                        maxKillsField.text = StringsCache.GetNumber(stat.Value);
                        break;
                }
            }

            // The ratio is written only when both kills and deaths are above zero; otherwise the
            // field keeps its 0. For 7 kills and 2 deaths it shows 3.50.
            if (kills > 0)
            {
                if (deaths > 0)
                {
                    kdField.text = ((float)kills / deaths).ToString("0.00");
                }
            }
            setLoading(false);
        }
    }
}
