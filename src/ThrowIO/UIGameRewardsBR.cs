/*
 * Builds the end-of-match reward screen for the battle royale mode and pays the reward out once.
 * Show turns place and kills, plus weapon and skin bonuses, into a coin total, derives experience
 * from it, and picks an ad multiplier for a larger offer. The collected flag is shared by the
 * three buttons: the first of Home, Restart or a shown rewarded ad grants a reward, and later
 * presses only navigate. Show must run first, since it fills the totals and clears collected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIGameRewardsBR : UIBase {
        [SerializeField] private Button btnWatchAds;
        [SerializeField] private Button btnHome;
        [SerializeField] private Button btnRestart;
        
        [SerializeField] private Text softRewardField;
        [SerializeField] private Text expRewardField;
        [SerializeField] private Text softRewardAdsField;
        [SerializeField] private Text expRewardAdsField;
        
        [SerializeField] private Text rankField;
        [SerializeField] private Text killsField;
        
        [SerializeField] private Text getXField;
        
        [SerializeField] private Text playerNameField;

        /// <summary>
        /// These are set in Show, and the two Prem fields hold the ad-multiplied offer. Home and
        /// Restart zero all four after paying the plain pair.
        /// </summary>
        private int totalSoftReward;
        private int totalExpReward;
        private int totalSoftPremReward;
        private int totalExpPremReward;

        /// <summary>
        /// Becomes true once a reward is granted, or as soon as an ad reports it was shown; only
        /// Show sets it back to false.
        /// </summary>
        private bool collected;

        protected override void Awake() {
            base.Awake();
            
            btnWatchAds.onClick.AddListener(onClickWatchAds);
            btnHome.onClick.AddListener(onClickHome);
            btnRestart.onClick.AddListener(onClickRestart);
        }

        /// <summary>
        /// Pays the plain reward to the player balance, achievements and the coin quest, then
        /// starts a new match. Analytics is logged before the totals are zeroed, so the event
        /// carries the granted amounts rather than zeros.
        /// </summary>
        private void onClickRestart() {
            if (!collected) {
                Core.Player.AddMoney(MoneyType.Soft, totalSoftReward, "simple_reward_battleroyale");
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
                // The reward was already taken, by an earlier press or by the ad path, so only the
                // navigation runs, after a shorter 0.1 s wait.
                Core.WaitBefore(0.1f, () => {
                    Core.UI.lobby.StartTheGameSilent();
                });
            }
        }

        /// <summary>
        /// Makes the same payout as Restart under the same collected guard, but returns to the
        /// lobby state instead of starting a match.
        /// </summary>
        private void onClickHome() {
            if (!collected) {
                Core.Player.AddMoney(MoneyType.Soft, totalSoftReward, "simple_reward_battleroyale");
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
        /// Sends place, kills, whole seconds played and player level with the plain amounts. When
        /// no stats object exists, each of those four is sent as -1.
        /// </summary>
        private void logSimpleReward() {
            var stats = GameCore.MinePlayerStats;
            if (stats != null) {
                Core.Analytics.GameRewardBattleRoyale("simple", totalSoftReward, totalExpReward, stats.BattleRoyalePlace, stats.Kills, (int)stats.GameTime, Core.Player.Balance.Level);
            }
            else {
                Core.Analytics.GameRewardBattleRoyale("simple", totalSoftReward, totalExpReward, -1, -1, -1, -1);
            }
        }
        
        private void logAdsReward() {
            var stats = GameCore.MinePlayerStats;
            if (stats != null) {
                Core.Analytics.GameRewardBattleRoyale("ads_bonus", totalSoftPremReward, totalExpPremReward, stats.BattleRoyalePlace, stats.Kills, (int)stats.GameTime, Core.Player.Balance.Level);
            }
            else {
                Core.Analytics.GameRewardBattleRoyale("ads_bonus", totalSoftPremReward, totalExpPremReward, -1, -1, -1, -1);
            }
        }

        /// <summary>
        /// Grants the multiplied reward in place of the plain one, but only if the ad reports it
        /// was shown. A failed ad leaves collected false, so Home or Restart still pay the plain
        /// reward.
        /// </summary>
        private void onClickWatchAds() {
            if (collected) {
                return;
            }
                
            Core.UI.loadingAds.ShowAds(AdsPlacement.rewarded, shown => {
                if (shown) {
                    // The screen is marked collected at once, before the 0.5 s delay, so a Home or
                    // Restart press during the wait skips the plain payout.
                    collected = true;
                        
                    Core.WaitBefore(0.5f, () => {
                        softRewardField.text = Utils.NumberWithSpacec(totalSoftPremReward);
                        expRewardField.text = Utils.NumberWithSpacec(totalExpPremReward);
                    
                        Core.Player.AddMoney(MoneyType.Soft, totalSoftPremReward, "ads_reward_battleroyale");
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
        /// Expects GameCore.MinePlayerStats to be set when it runs. Besides the reward math, it
        /// triggers periodic ads, advances quests, updates leaderboard stats and counts one played
        /// game per showing.
        /// </summary>
        public override void Show() {
            base.Show();

            Core.PeriodicAds.Trigger();
            
            collected = false;

            var stats = GameCore.MinePlayerStats;
            
            var weapon = Core.WeaponsData.GetWeapon(Core.Player.CurrentWeapon);
            var skinsBonus = Core.GameData.SkinsBonus.GetCurrentBonus(Core.Player.Skins.Count);
            
            // Example with a kills factor of 10, weapon value 0.1 and skins bonus 0.05: second
            // place with 3 kills gives 550 + 30 = 580. The weapon bonus is ceil(58) = 58 and the
            // skins bonus is ceil(29) = 29, so the coin total is 667.
            var placeReward = getBRRewardFromPlace(stats.BattleRoyalePlace);
            var killsReward = Mathf.CeilToInt(stats.Kills * Core.GameData.GameReward.killsFactor);
            // Both bonuses are shares of place plus kills only, not of each other, and each is
            // rounded up before being added.
            float weaponReward = Mathf.CeilToInt((killsReward + placeReward) * weapon.BonusRewardAbilityValue);
            float skinsReward = Mathf.CeilToInt((killsReward + placeReward) * skinsBonus);
            
            rankField.text = $"#{stats.BattleRoyalePlace}";
            killsField.text = stats.Kills.ToString();

            totalSoftReward = killsReward + placeReward + (int)weaponReward + (int)skinsReward;
            totalExpReward = Mathf.CeilToInt(totalSoftReward * Core.GameData.GameReward.expFromSoftFactor);

            // Multiplier bands on the coin total: under 100 gets 10, 100 to 499 gets 6, 500 to
            // 2000 gets 4, 2001 to 4000 gets 3, and over 4000 gets 2. The example's 667 gets 4 and
            // offers 2668.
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

            playerNameField.text = Core.Player.PlayerName;
            
            Core.Quests.Trigger(QuestType.q_play_n_games, 1);
            Core.Quests.Trigger(QuestType.q_collect_n_bottles, stats.TakenBottles);
            Core.Quests.Trigger(QuestType.q_run_n_meters, (int)stats.MetersRun);
            Core.Leaderboards.UpdateBattleStatistics(stats.Kills, stats.Score);
            
            // All three buttons are re-enabled because a successful ad on the previous showing
            // left the ad button disabled.
            btnWatchAds.interactable = true;
            btnHome.interactable = true;
            btnRestart.interactable = true;
            
            Core.Achivements.AddGame();
        }

        /// <summary>
        /// Gives a fixed coin reward by finishing place, from 1000 for first down to 40 for fifth.
        /// Any other value, including 0 or a negative, gives 5.
        /// </summary>
        private int getBRRewardFromPlace(int place) {
            switch (place) {
                case 1: return 1000;
                case 2: return 550;
                case 3: return 250;
                case 4: return 70;
                case 5: return 40;
                default: return 5;
            }
        }
        
        /// <summary>
        /// Gives a rank change by place: +25 for first down to +5 for fourth, then -5, -10 and -20,
        /// and -25 for eighth or any other value.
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
