/*
 * Plays offline matches from the lobby until they end. PlayFromLobby presses Play, turns the
 * online toggle off, picks the mode and waits until the room exists, the Game state holds and
 * every bot has spawned. Tests then reach into GameCore to kill characters, raise health, move the
 * player or read the stats, and assert on bot loadouts, the Battle Royale place and ring, the
 * in-match menu, and the rewards screens' coin sums. Rewards are also checked after collection:
 * balance, experience, quests, leaderboards and the ads counter.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ThrowIO.Tests.GameRunner;

namespace ThrowIO.Tests
{
    // The match from the bots' side to its end: bots, the Battle Royale ring and places, the in-match menu, the rewards screens.
    public class MatchEndTests
    {

        /// <summary>Starts an offline match of the mode from the lobby's buttons and waits for the Game state.</summary>
        private static void PlayFromLobby(GameMode mode)
        {
            // One second of lobby frames runs before Play is pressed.
            GameRunner.Run(1f);
            GameRunner.Click("UICore/Lobby/PlayButton");
            // The toggle is set directly rather than through Click. In this setup that raises
            // onValueChanged only if the value actually changes, so an already-off toggle is left
            // alone.
            Engine.Find("UICore/GameModes/OnlineToggle").GetComponent<Toggle>().isOn = false;
            GameRunner.Click(mode == GameMode.IO ? "UICore/GameModes/PlayIOButton" : "UICore/GameModes/PlayBattleRoyaleButton");
            Assert.True(WaitForGameState(), "the match never started: " + string.Join("\n", Engine.Errors));
        }

        private static bool WaitForGameState()
        {
            // The match counts as started only once the room exists, the Game state is set, the
            // bot count is positive and every bot has spawned. Tests that read GameCore.Bots right
            // after this can therefore rely on a full roster.
            var started = GameRunner.RunUntil(() => PhotonNetwork.inRoom && GameCore.IsHere && GameCore.States.state == GameState.Game
                && GameCore.Bots.SpawnedBotsNumber == GameCore.Bots.BotsNumber && GameCore.Bots.BotsNumber > 0, 15f);
            // One more frame: the mode takes up the Game state on its own Update.
            GameRunner.Run(GameRunner.Frame);
            // The result reflects the wait's condition, which was checked before the extra frame.
            return started;
        }

        /// <summary>The player starts each life with 1 health; more keeps the bots from ending the match while a test looks on.</summary>
        private static void KeepPlayerAlive() => GameCore.Me.health = 1000;

        /// <summary>
        /// Only bots whose characters have spawned and are not dead are returned.
        /// </summary>
        private static Character[] AliveBots() => GameCore.Bots.Bots.Select(b => b.character).Where(c => c.Spawned && !c.isDead).ToArray();

        /// <summary>
        /// Both the UI state and the screen for the mode must show. This tells an IO ending from a
        /// Battle Royale ending.
        /// </summary>
        private static bool WaitForRewards(string screen) =>
            GameRunner.RunUntil(() => Core.UI.state == UIState.GameRewards && Engine.Find("UICore/" + screen).activeInHierarchy, 10f);

        private static QuestProgress AddQuest(QuestType type)
        {
            // Copies the first daily quest of the type from the game's data, with its id and
            // target, into the player's progress. First throws if the data has no quest of that
            // type.
            var data = Core.GameData.DailyQuestsData.QuestsDaily.First(q => q.questType == type);
            var quest = new QuestProgress { qid = data.id, questType = type, targetNumber = data.targetNumber };
            Core.Player.QuestsProgress.quests.Add(quest);
            return quest;
        }

        /// <summary>The player's experience over all levels reached (level L to L+1 costs GetExpForLevel(L + 1)).</summary>
        private static int TotalExp() =>
            Enumerable.Range(1, (int)Core.Player.Balance.Level).Sum(l => Core.GameData.Levels.GetExpForLevel(l)) + (int)Core.Player.Balance.Exp;

        [Fact]
        public void IOBotsTakeTheGamesLoadoutsFightAndRespawnAfterDeath()
        {
            GameRunner.Boot();
            PlayFromLobby(GameMode.IO);
            KeepPlayerAlive();

            // Offline IO matches must take their bot count from the game settings.
            Assert.Equal(Core.GameSettings.Bots.BotsNumber, GameCore.Bots.BotsNumber);
            int level = Core.Player.Balance.Level;
            foreach (var bot in GameCore.Bots.Bots)
            {
                // A bot's name may carry a '#' suffix; the part before it must be one of the
                // game's bot names, and the character shows the full name.
                Assert.Contains(bot.botName.Split('#')[0], Core.GameData.BotNames.names);
                Assert.Equal(bot.botName, bot.character.playerName);
                // Skins may run one level ahead of the player, but weapons may not. Each bot's
                // weapon must also differ from the player's current one.
                Assert.True(Core.GameData.GetSkin(bot.data.skinId).levelLock <= level + 1);
                Assert.NotEqual((int)Core.Player.CurrentWeapon, (int)bot.data.weapon);
                Assert.True(Core.WeaponsData.GetWeapon(bot.data.weapon).levelLock <= level);
                // Each IO bot must use one of two behaviours: general or empty.
                Assert.True(bot.GetComponent<BotLogicBase>() is BotLogicGeneral || bot.GetComponent<BotLogicBase>() is BotLogicEmpty);
            }

            // Starting positions are captured so the test can see that at least one bot moves more
            // than 2 units within 10 s.
            var start = GameCore.Bots.Bots.ToDictionary(b => b, b => b.transform.position);
            Assert.True(GameRunner.RunUntil(() => GameCore.Bots.Bots.Any(b => Vector3.Distance(start[b], b.transform.position) > 2f), 10f), "no bot moved");
            // Stats that are not the player's belong to bots, so a hit counted there shows that
            // bots attack.
            Assert.True(GameRunner.RunUntil(() => GameCore.PlayersStats.Values.Any(s => !s.IsMine && s.Hits > 0), 30f), "no bot ever hit anyone");

            var victim = AliveBots().First();
            victim.Suicide();
            Assert.True(victim.isDead);
            // In IO a dead bot must spawn and be alive again within 10 s.
            Assert.True(GameRunner.RunUntil(() => victim.Spawned && !victim.isDead, 10f), "the dead IO bot never came back");
        }

        [Fact]
        public void BotsTakeThePlayersWeaponWhenNoOtherIsUnlocked()
        {
            GameRunner.Boot();
            // Every weapon except the player's gets levelLock 1. The test then expects at least
            // one bot to fall back to the player's own weapon, although bots otherwise avoid it.
            foreach (var weapon in Core.WeaponsData.Weapons.Where(w => w.id != Core.Player.CurrentWeapon)) weapon.levelLock = 1;
            PlayFromLobby(GameMode.IO);

            Assert.Contains(GameCore.Bots.Bots, b => b.data.weapon == Core.Player.CurrentWeapon);
        }

        [Fact]
        public void BattleRoyaleBotsStayDeadAndTheLastOneStandingWinsFirstPlace()
        {
            GameRunner.Boot();
            PlayFromLobby(GameMode.BattleRoyale);
            KeepPlayerAlive();
            // Battle Royale takes its own bot count from the settings, and every bot must run the
            // Battle Royale logic.
            Assert.Equal(Core.GameSettings.Bots.BotsNumberBattleRoyale, GameCore.Bots.BotsNumber);
            Assert.All(GameCore.Bots.Bots, b => Assert.IsType<BotLogicBattleRoyaleGeneral>(b.GetComponent<BotLogicBase>()));

            var first = AliveBots().First();
            first.Suicide();
            // The Alive label must already match the mode's count in the same frame as the death.
            Assert.Equal(((GameModeBattleRoyale)GameCore.GameMode).AlivePlayersNumber.ToString(), TextAt("UICore/Game/BattleRoyaleStats/Alive"));
            GameRunner.Run(5f);
            Assert.True(first.isDead);
            // Five seconds later the bot is still dead and unspawned, because Battle Royale has no
            // respawn.
            Assert.False(first.Spawned);

            foreach (var bot in AliveBots()) bot.Suicide();
            // With every bot dead only the player remains, so the label shows 1 and the player
            // takes first place.
            Assert.Equal("1", TextAt("UICore/Game/BattleRoyaleStats/Alive"));
            Assert.Equal(1, GameCore.MinePlayerStats.BattleRoyalePlace);

            Assert.True(WaitForRewards("GameRewardsBR"), "no Battle Royale rewards screen: " + string.Join("\n", Engine.Errors));
            Assert.Equal("#1", TextAt("UICore/GameRewardsBR/Place"));
            Assert.False(Engine.Find("UICore/GameRewardsIO").activeInHierarchy);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void BattleRoyalePlaceCountsThoseAliveAtTheDeathAndSetsTheReward()
        {
            GameRunner.Boot();
            PlayFromLobby(GameMode.BattleRoyale);
            KeepPlayerAlive();

            // All in one frame, so no bot can change the count: two bots outlive the player.
            foreach (var bot in AliveBots().Skip(2)) bot.Suicide();
            GameCore.Me.Suicide();
            Assert.Equal(3, GameCore.MinePlayerStats.BattleRoyalePlace);

            Assert.True(WaitForRewards("GameRewardsBR"));
            var weaponBonus = Core.WeaponsData.GetWeapon(Core.Player.CurrentWeapon).BonusRewardAbilityValue;
            var skinsBonus = Core.GameData.SkinsBonus.GetCurrentBonus(Core.Player.Skins.Count);
            // The base of 250 coins for this place gets each bonus rounded up separately. For
            // example, a weapon bonus of 0.1 adds 25 and a skin bonus of 0 adds nothing, giving
            // 275. The ad offer is then 275 × 6 = 1650.
            var coins = 250 + Mathf.CeilToInt(250 * weaponBonus) + Mathf.CeilToInt(250 * skinsBonus);
            Assert.Equal("#3", TextAt("UICore/GameRewardsBR/Place"));
            Assert.Equal(Utils.NumberWithSpacec(coins), TextAt("UICore/GameRewardsBR/Coins"));
            Assert.Equal(Utils.NumberWithSpacec(coins * 6), TextAt("UICore/GameRewardsBR/AdsCoins"));
        }

        [Fact]
        public void TheRingShrinksAndStandingOutsideItHurts()
        {
            GameRunner.Boot();
            PlayFromLobby(GameMode.BattleRoyale);
            KeepPlayerAlive();
            // The ring is reached through a static field on the mode.
            var ring = GameModeBattleRoyale.ring;
            var radius = ring.radius;
            GameRunner.Run(1f);
            // The ring's radius must drop within one second of match time.
            Assert.True(ring.radius < radius);

            var me = GameCore.Me;
            me.health = 3;
            // Moving the player 30 units beyond the current radius along x puts it outside the
            // ring, which IsOutside confirms.
            me.t.position = ring.t.position + new Vector3(ring.radius + 30f, 0f, 0f);
            Assert.True(ring.IsOutside(me.t));
            // Health starts at 3 and must fall below 3 within 4 s, then below 2 within 3 more
            // seconds. Damage outside the ring must therefore repeat, not land just once.
            Assert.True(GameRunner.RunUntil(() => me.health < 3, 4f), "standing outside the ring did no harm");
            Assert.True(GameRunner.RunUntil(() => me.health < 2, 3f), "the ring hurt only once");
        }

        [Fact]
        public void GameMenuContinuesAndQuittingAfterConfirmKillsThePlayer()
        {
            GameRunner.Boot();
            PlayFromLobby(GameMode.IO);
            KeepPlayerAlive();

            // The menu button opens the GameMenu state, and Continue returns to Game and
            // deactivates the menu object.
            GameRunner.Click("UICore/Game/MenuButton");
            Assert.Equal(UIState.GameMenu, Core.UI.state);
            GameRunner.Click("UICore/GameMenu/ContinueButton");
            Assert.Equal(UIState.Game, Core.UI.state);
            Assert.False(Engine.Find("UICore/GameMenu").activeSelf);

            GameRunner.Click("UICore/Game/MenuButton");
            GameRunner.Click("UICore/GameMenu/SettingsButton");
            Assert.Equal(UIState.GameSettings, Core.UI.state);
            // Escape on the in-match settings goes back one level to the menu, not out of the
            // match.
            HostInput.PressKey(KeyCode.Escape);
            GameRunner.Run(0.1f);
            Assert.Equal(UIState.GameMenu, Core.UI.state);

            GameRunner.Click("UICore/GameMenu/QuitButton");
            // Quit first asks for confirmation with the localized message. No closes the dialog,
            // keeps the player alive and stays on the menu.
            Assert.Equal(Core.Localization.Get("leave_game_confirm"), TextAt("UICore/Confirm/Message"));
            GameRunner.Click("UICore/Confirm/NoButton");
            Assert.False(Engine.Find("UICore/Confirm").activeSelf);
            Assert.False(GameCore.Me.isDead);
            Assert.Equal(UIState.GameMenu, Core.UI.state);

            GameRunner.Click("UICore/GameMenu/QuitButton");
            GameRunner.Click("UICore/Confirm/YesButton");
            // Yes kills the player at once, and the match then ends on the IO rewards screen.
            Assert.True(GameCore.Me.isDead);
            Assert.True(WaitForRewards("GameRewardsIO"), "quitting never reached the rewards screen");
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void IORewardsAreCollectedOnceWithQuestsAndExperience()
        {
            GameRunner.Boot();
            // The quests are added before the match so the match can advance them.
            var games = AddQuest(QuestType.q_play_n_games);
            var earned = AddQuest(QuestType.q_earn_coins_in_game);
            PlayFromLobby(GameMode.IO);

            // The bots usually end the match; if not, the player gives up.
            if (!GameRunner.RunUntil(() => GameCore.Me.isDead, 10f)) GameCore.Me.Suicide();
            Assert.True(WaitForRewards("GameRewardsIO"));
            Assert.Equal(1, games.num);
            // The label is formatted with spaces between digit groups, so they are removed before
            // parsing.
            var coins = int.Parse(TextAt("UICore/GameRewardsIO/Coins").Replace(" ", ""));
            Assert.True(coins > 0);
            long balance = Core.Player.Balance.SoftMoney;
            var exp = TotalExp();
            var kills = GameCore.MinePlayerStats.Kills;

            // Home is pressed twice. The second press must find the button still interactable, and
            // the asserts below show the coins are paid only once.
            GameRunner.Click("UICore/GameRewardsIO/HomeButton");
            GameRunner.Click("UICore/GameRewardsIO/HomeButton");
            Assert.True(GameRunner.RunUntil(() => Core.UI.state == UIState.Lobby, 2f));

            Assert.Equal(balance + coins, (long)Core.Player.Balance.SoftMoney);
            // Experience must rise by exactly the number of coins earned.
            Assert.Equal(exp + coins, TotalExp());
            // The coin quest's progress is capped at its target.
            Assert.Equal(System.Math.Min(coins, earned.targetNumber), earned.num);
            // The match's kills were sent to the server's leaderboards, where the player now stands alone.
            GameRunner.Click("UICore/Lobby/LeaderboardsButton");
            GameRunner.Run(0.1f);
            // The leaderboard's single item must show the player's name and this match's kills.
            Assert.Equal((Core.Player.PlayerName, Utils.NumberWithSpacec(kills)), (TextAt("UICore/Leaderboards/List/Item(Clone)/Name"), TextAt("UICore/Leaderboards/List/Item(Clone)/Value")));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void IORewardAddsKillsTimeAndLevelWithWeaponAndSkinBonuses()
        {
            GameRunner.Boot();
            // Weapon 8 is given and equipped, and the test expects it to be legendary. Skins 2 to
            // 6 add five owned skins for the skin bonus.
            Core.Player.Weapons.Add(8);
            Core.Player.CurrentWeapon = 8;
            foreach (var id in new[] { 2, 3, 4, 5, 6 }) Core.Player.Skins.Add(id);
            PlayFromLobby(GameMode.IO);
            Assert.Equal(Quality.Legendary, GameCore.Me.weapon.chosenSlot.data.quality);
            KeepPlayerAlive();
            GameRunner.Run(3f);
            GameCore.Me.Suicide();

            Assert.True(WaitForRewards("GameRewardsIO"));
            var stats = GameCore.MinePlayerStats;
            // Kills pay 10 each, match time pays half a coin per whole second (rounded up), and
            // the match's level pays 5 per level. The sum then gets +25% and +10%, each rounded
            // up. For example, 2 kills, 31 s and level 1 give 20 + 16 + 5 = 41, plus 11 and 5, for
            // 57 in total and 570 on the ad offer.
            var kills = stats.Kills * 10;
            var time = Mathf.CeilToInt((int)stats.GameTime * 0.5f);
            var levels = stats.Level * 5;
            var total = kills + time + levels + Mathf.CeilToInt((kills + time + levels) * 0.25f) + Mathf.CeilToInt((kills + time + levels) * 0.1f);
            Assert.Equal(Utils.NumberWithSpacec(time), TextAt("UICore/GameRewardsIO/TimeValue"));
            // The title shows whole minutes and zero-padded seconds, so 75 s reads Time: 1:15.
            Assert.Equal($"Time: {(int)stats.GameTime / 60}:{(int)stats.GameTime % 60:00}", TextAt("UICore/GameRewardsIO/TimeTitle"));
            Assert.Equal(Utils.NumberWithSpacec(total), TextAt("UICore/GameRewardsIO/Coins"));
            Assert.Equal(Utils.NumberWithSpacec(total * 10), TextAt("UICore/GameRewardsIO/AdsCoins"));
        }

        [Fact]
        public void WatchingTheAdPaysTheMultipliedRewardInsteadOfTheBase()
        {
            GameRunner.Boot();
            PlayFromLobby(GameMode.IO);
            GameCore.Me.Suicide();
            Assert.True(WaitForRewards("GameRewardsIO"));
            // The ad amount is read from the screen before the ad, for the balance check.
            var adsCoins = int.Parse(TextAt("UICore/GameRewardsIO/AdsCoins").Replace(" ", ""));
            long balance = Core.Player.Balance.SoftMoney;

            GameRunner.Click("UICore/GameRewardsIO/WatchAdsButton");
            GameRunner.Run(1f);
            // Watching the ad pays the multiplied amount right away, and the Coins label switches
            // to it.
            Assert.Equal(balance + adsCoins, (long)Core.Player.Balance.SoftMoney);
            Assert.Equal(Utils.NumberWithSpacec(adsCoins), TextAt("UICore/GameRewardsIO/Coins"));

            GameRunner.Click("UICore/GameRewardsIO/HomeButton");
            Assert.True(GameRunner.RunUntil(() => Core.UI.state == UIState.Lobby, 2f));
            // Going home afterwards must add nothing more, so the base reward is not also paid.
            Assert.Equal(balance + adsCoins, (long)Core.Player.Balance.SoftMoney);
        }

        [Fact]
        public void PlayAgainStartsANewMatchAndEveryFourthRewardsScreenShowsAnAd()
        {
            GameRunner.Boot();
            // Level 1 is set because the periodic-ads test shows that level 0 players get no ads.
            Core.Player.Balance.Level = 1;
            PlayFromLobby(GameMode.BattleRoyale);
            for (int match = 1; match <= 4; match++)
            {
                // No ad may have played before each of the four matches ends. Only after the
                // fourth rewards screen does the count reach 1.
                Assert.Equal(0, AdsManager.sessionWatchNumber);
                GameCore.Me.Suicide();
                Assert.True(WaitForRewards("GameRewardsBR"), "match " + match + " never ended");
                // Half a second on the rewards screen before pressing Restart.
                GameRunner.Run(0.5f);
                if (match < 4)
                {
                    // Restart must start another match of the same mode without returning to the
                    // lobby.
                    GameRunner.Click("UICore/GameRewardsBR/RestartButton");
                    Assert.True(WaitForGameState(), "play again never started match " + (match + 1));
                    Assert.Equal(GameMode.BattleRoyale, GameCore.GameMode.Type);
                }
            }
            Assert.Equal(1, AdsManager.sessionWatchNumber);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PeriodicAdsSkipNewAndAdFreePlayersButKeepCounting()
        {
            GameRunner.Boot();
            GameRunner.Run(1.5f);
            // At level 0 four triggers show no ad.
            Core.Player.Balance.Level = 0;
            for (int i = 0; i < 4; i++) Core.PeriodicAds.Trigger();
            GameRunner.Run(0.5f);
            Assert.Equal(0, AdsManager.sessionWatchNumber);

            Core.Player.Balance.Level = 1;
            // At level 1 with NoAds set, a trigger still shows nothing.
            Core.Player.Balance.NoAds = true;
            Core.PeriodicAds.Trigger();
            GameRunner.Run(0.5f);
            Assert.Equal(0, AdsManager.sessionWatchNumber);

            Core.Player.Balance.NoAds = false;
            // Once NoAds is cleared, this sixth trigger must show an ad. Per the test's name, the
            // triggers that were skipped still counted.
            Core.PeriodicAds.Trigger();
            GameRunner.Run(0.5f);
            Assert.Equal(1, AdsManager.sessionWatchNumber);
        }
    }
}
