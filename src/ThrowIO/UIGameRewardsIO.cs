/*
 * Builds the end-of-match reward screen for the IO mode and pays the reward out once. Show turns
 * time survived, kills and level reached into reward parts and adds weapon and skin bonuses taken
 * from their sum. It fills a title label and a value label for each part and offers an
 * ad-multiplied alternative. The collected flag, reset by Show, lets only the first of Home,
 * Restart or a shown rewarded ad grant coins and experience; later presses only navigate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIGameRewardsIO : UIBase {
        [SerializeField] private Button btnWatchAds;
        [SerializeField] private Button btnHome;
        [SerializeField] private Button btnRestart;
        
        [SerializeField] private Text softRewardField;
        [SerializeField] private Text expRewardField;
        [SerializeField] private Text softRewardAdsField;
        [SerializeField] private Text expRewardAdsField;
        
        /// <summary>
        /// Each title field shows a localized line with its input (time, kills, level or bonus
        /// percent), and the matching value field shows the coins that line earned.
        /// </summary>
        [SerializeField] private Text timeTitleField;
        [SerializeField] private Text killsTitleField;
        [SerializeField] private Text weaponBonusTitleField;
        [SerializeField] private Text levelTitleField;
        [SerializeField] private Text skinsBonusTitleField;
        
        [SerializeField] private Text timeValueField;
        [SerializeField] private Text killsValueField;
        [SerializeField] private Text weaponBonusValueField;
        [SerializeField] private Text levelValueField;
        [SerializeField] private Text skinsBonusValueField;
        
        [SerializeField] private Text getXField;

        /// <summary>
        /// These are filled by Show. Home and Restart zero all four once they pay the plain pair,
        /// while the ad path leaves them as they are and relies on collected.
        /// </summary>
        private int totalSoftReward;
        private int totalExpReward;
        private int totalSoftPremReward;
        private int totalExpPremReward;
        
        /// <summary>
        /// Becomes true after any payout, or once an ad reports it was shown; it is cleared only in
        /// Show.
        /// </summary>
        private bool collected;

        protected override void Awake() {
            base.Awake();
            
            btnWatchAds.onClick.AddListener(onClickWatchAds);
            btnHome.onClick.AddListener(onClickHome);
            btnRestart.onClick.AddListener(onClickRestart);
        }

        /// <summary>
        /// Pays plain coins and experience and credits achievements and the coin quest. It logs
        /// analytics while the totals are still set, then zeroes them and starts a new match after
        /// 0.5 s.
        /// </summary>
        private void onClickRestart() {
            if (!collected) {
                Core.Player.AddMoney(MoneyType.Soft, totalSoftReward, "simple_reward_io");
                Core.Player.AddExp(totalExpReward);
                Core.Achivements.AddMoney(totalSoftReward);
                
                Core.Quests.Trigger(QuestType.q_earn_coins_in_game, totalSoftReward);
                
                logSimpleReward();
            
                totalExpReward = 0;
                totalExpPremReward = 0;
                totalSoftReward = 0;
                totalSoftPremReward = 0;
                collected = true;
                
                Core.WaitBefore(0.5f, () => {
                    Core.UI.lobby.StartTheGameSilent();
                });
            }
            else {
                // The reward is already collected, so payment is skipped and the match starts
                // after a shorter wait.
                Core.WaitBefore(0.1f, () => {
                    Core.UI.lobby.StartTheGameSilent();
                });
            }
        }

        private void onClickHome() {
            if (!collected) {
                Core.Player.AddMoney(MoneyType.Soft, totalSoftReward, "simple_reward_io");
                Core.Player.AddExp(totalExpReward);
                Core.Achivements.AddMoney(totalSoftReward);
                
                Core.Quests.Trigger(QuestType.q_earn_coins_in_game, totalSoftReward);
                
                logSimpleReward();
            
                totalExpReward = 0;
                totalExpPremReward = 0;
                totalSoftReward = 0;
                totalSoftPremReward = 0;
                collected = true;
                
                Core.WaitBefore(0.5f, () => {
                    Core.UI.SetState(UIState.Lobby);
                });
            }
            else {
                Core.WaitBefore(0.1f, () => {
                    Core.UI.SetState(UIState.Lobby);
                });
            }
        }

        /// <summary>
        /// Sends kills, whole seconds played and player level with the plain totals, or -1 for all
        /// three when no stats object exists.
        /// </summary>
        private void logSimpleReward() {
            var stats = GameCore.MinePlayerStats;
            if (stats != null) {
                Core.Analytics.GameRewardIO("simple", totalSoftReward, totalExpReward, stats.Kills, (int)stats.GameTime, (int)Core.Player.Balance.Level);
            }
            else {
                Core.Analytics.GameRewardIO("simple", totalSoftReward, totalExpReward, -1, -1, -1);
            }
        }

        private void logAdsReward() {
            var stats = GameCore.MinePlayerStats;
            if (stats != null) {
                Core.Analytics.GameRewardIO("ads_bonus", totalSoftPremReward, totalExpPremReward, stats.Kills, (int)stats.GameTime, (int)Core.Player.Balance.Level);
            }
            else {
                Core.Analytics.GameRewardIO("ads_bonus", totalSoftPremReward, totalExpPremReward, -1, -1, -1);
            }
        }

        /// <summary>
        /// A shown ad replaces the plain payout with the multiplied one. If the callback reports
        /// false, nothing changes and Home or Restart can still pay the plain reward.
        /// </summary>
        private void onClickWatchAds() {
            if (collected) {
                return;
            }
                
            Core.UI.loadingAds.ShowAds(AdsPlacement.rewarded, shown => {
                if (shown) {
                    // Set before the 0.5 s delay, so a button press during the wait cannot add the
                    // plain reward on top.
                    collected = true;
                        
                    Core.WaitBefore(0.5f, () => {
                        softRewardField.text = Utils.NumberWithSpacec(totalSoftPremReward);
                        expRewardField.text = Utils.NumberWithSpacec(totalExpPremReward);
                    
                        Core.Player.AddMoney(MoneyType.Soft, totalSoftPremReward, "ads_reward_io");
                        Core.Player.AddExp(totalExpPremReward);
                        Core.Achivements.AddMoney(totalSoftPremReward);
                        
                        Core.Quests.Trigger(QuestType.q_earn_coins_in_game, totalSoftPremReward);
                
                        logAdsReward();
                    });

                    btnWatchAds.interactable = false;
                }
            });
        }

        /// <summary>
        /// Expects GameCore.MinePlayerStats to be set. It computes the reward parts and fills the
        /// labels, then records quests, leaderboard stats and one played game for this match.
        /// </summary>
        public override void Show() {
            base.Show();

            Core.PeriodicAds.Trigger();
            
            collected = false;

            var stats = GameCore.MinePlayerStats;
            
            var weapon = Core.WeaponsData.GetWeapon(Core.Player.CurrentWeapon);
            var skinsBonusFactor = Core.GameData.SkinsBonus.GetCurrentBonus(Core.Player.Skins.Count);
            
            // Game time is truncated to whole seconds. That value drives the time reward, the
            // displayed time and the survival quest.
            var secondsPlayed = (int)stats.GameTime;
            var killsReward = Mathf.CeilToInt(stats.Kills * Core.GameData.GameReward.killsFactor);
            // Example with time factor 1, kills factor 10 and level factor 5: 90 s, 2 kills and
            // level 3 give 90, 20 and 15, a base of 125.
            var timeReward = Mathf.CeilToInt(secondsPlayed * Core.GameData.GameReward.timeFactor);
            var levelReward = Mathf.CeilToInt(stats.Level * Core.GameData.GameReward.levelFactor);
            // Both bonuses come from that base and are rounded up. A weapon value of 0.2 gives 25
            // and a skins factor of 0.1 gives ceil(12.5) = 13, so the coin total becomes 163.
            var weaponBonus = Mathf.CeilToInt((killsReward + timeReward + levelReward) * weapon.BonusRewardAbilityValue);
            var skinsBonus = Mathf.CeilToInt((killsReward + timeReward + levelReward) * skinsBonusFactor);

            // Whole minutes and the seconds left over: 90 s gives 1 and 30.
            var ts = new TimeSpan(0, 0, secondsPlayed);
            timeTitleField.text = string.Format(Core.Localization.Get("game_result_time"), (int)ts.TotalMinutes, ts.Seconds);
            killsTitleField.text = string.Format(Core.Localization.Get("game_result_kills"), stats.Kills);
            // The stored level is shown one higher, so level 3 displays as 4.
            levelTitleField.text = string.Format(Core.Localization.Get("game_result_level"), stats.Level + 1);
            // Bonus fractions become whole percents by truncation: 0.2 shows 20 and 0.125 shows
            // 12.
            weaponBonusTitleField.text = string.Format(Core.Localization.Get("game_result_weapons_bonus"), (int)(weapon.BonusRewardAbilityValue * 100));
            skinsBonusTitleField.text = string.Format(Core.Localization.Get("game_result_skins_bonus"), (int)(skinsBonusFactor * 100));
            
            timeValueField.text = Utils.NumberWithSpacec(timeReward);
            killsValueField.text = Utils.NumberWithSpacec(killsReward);
            weaponBonusValueField.text = Utils.NumberWithSpacec(weaponBonus);
            levelValueField.text = Utils.NumberWithSpacec(levelReward);
            skinsBonusValueField.text = Utils.NumberWithSpacec(skinsBonus);

            totalSoftReward = killsReward + weaponBonus + timeReward + levelReward + skinsBonus;
            // Experience is a rounded-up share of the coin total, so it already includes both
            // bonuses.
            totalExpReward = Mathf.CeilToInt(totalSoftReward * Core.GameData.GameReward.expFromSoftFactor);

            // Multiplier bands on the coin total: below 100 gets 10, 100 to 499 gets 6, 500 to
            // 2000 gets 4, 2001 to 4000 gets 3, and above 4000 gets 2. The example's 163 gets 6
            // and offers 978 coins.
            var factor = 4;
            if (totalSoftReward < 100) {
                factor = 10;
            }
            else if (totalSoftReward < 500) {
                factor = 6;
            }
            else if (totalSoftReward > 4000) {
                factor = 2;
            }
            else if (totalSoftReward > 2000) {
                factor = 3;
            }

            totalSoftPremReward = Mathf.CeilToInt(totalSoftReward * factor);
            totalExpPremReward = Mathf.CeilToInt(totalExpReward * factor);

            getXField.text = string.Format(Core.Localization.Get("get_x"), factor);

            softRewardField.text = Utils.NumberWithSpacec(totalSoftReward);
            expRewardField.text = Utils.NumberWithSpacec(totalExpReward);
            
            softRewardAdsField.text = Utils.NumberWithSpacec(totalSoftPremReward);
            expRewardAdsField.text = Utils.NumberWithSpacec(totalExpPremReward);

            Core.Quests.Trigger(QuestType.q_play_n_games, 1);
            Core.Quests.Trigger(QuestType.q_be_alive_n_seconds, (int)ts.TotalSeconds);
            Core.Quests.Trigger(QuestType.q_collect_n_bottles, stats.TakenBottles);
            Core.Quests.Trigger(QuestType.q_run_n_meters, (int)stats.MetersRun);
            
            Core.Leaderboards.UpdateBattleStatistics(stats.Kills, stats.Score);
            
            // Re-enabled here because a successful ad leaves the ad button disabled.
            btnWatchAds.interactable = true;
            btnHome.interactable = true;
            btnRestart.interactable = true;
            
            Core.Achivements.AddGame();
        }
        
        /// <summary>
        /// Maps a finishing place to a rank change: 25, 15, 10 and 5 for places 1 to 4, then -5,
        /// -10 and -20, and -25 for eighth or any other value.
        /// </summary>
        private int updateRank(int place) {
            var rank = 0;
            switch (place) {
                case 1: rank = 25;
                    break;
                case 2: rank = 15;
                    break;
                case 3: rank = 10;
                    break;
                case 4: rank = 5;
                    break;
                case 5: rank = -5;
                    break;
                case 6: rank = -10;
                    break;
                case 7: rank = -20;
                    break;
                case 8: rank = -25;
                    break;
                default: rank = -25;
                    break;
            }

            return rank;
        }
    }
}
