/*
 * Drives whole matches through the game's own UI and input, as a player would. Every test boots
 * the game and starts a mode from the lobby buttons through OpenModesAndPlay, then either steers
 * with a simulated touch on the stick and the Fire1 button or calls the damage and experience
 * methods directly. It then checks the characters, the per-player stats keyed by view ID, the
 * Photon room and the on-screen text. StartMatch waits until the local character is spawned in the
 * Game state and returns it, and Bots picks the bot characters from the room.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static ThrowIO.Tests.GameRunner;

namespace ThrowIO.Tests
{
    // The match: started from the lobby's buttons, played with the stick and the fire button, hits, kills, bonuses and the score.
    public class MatchTests
    {
        // The stick's centre on screen (UICore/Game/Joystick/Center), where the host's `axis move` puts its finger.
        private static readonly Vector2 StickCentre = new Vector2(300f, 300f);

        /// <summary>Boots, sets the bot count when given, and starts a match from the lobby's buttons.</summary>
        private static void OpenModesAndPlay(string modeButton, bool online, int? bots = null)
        {
            GameRunner.Boot();
            // Past the six seconds of a kill streak counted from the start, as any real session is.
            GameRunner.RunUntil(() => Time.time > 7f, 10f);
            // Both bot counts are written before the Play click, so the count applies whichever
            // mode is chosen afterwards.
            if (bots.HasValue)
            {
                Core.GameSettings.Bots.BotsNumber = bots.Value;
                Core.GameSettings.Bots.BotsNumberBattleRoyale = bots.Value;
            }
            GameRunner.Click("UICore/Lobby/PlayButton");
            // The toggle is clicked only when its state differs from the wanted one, because a
            // click flips it.
            if (Engine.Find("UICore/GameModes/OnlineToggle").GetComponent<Toggle>().isOn != online)
            {
                GameRunner.Click("UICore/GameModes/OnlineToggle");
            }
            GameRunner.Click("UICore/GameModes/" + modeButton);
        }

        private static Character StartMatch(string modeButton, bool online, int? bots = null)
        {
            OpenModesAndPlay(modeButton, online, bots);
            // The 15 s wait covers the scene load and the spawn; on timeout the engine's logged
            // errors go into the failure message.
            Assert.True(GameRunner.RunUntil(() => GameCore.Me != null && GameCore.Me.Spawned && GameCore.States.state == GameState.Game, 15f),
                "the match never started: " + string.Join("\n", Engine.Errors));
            return GameCore.Me;
        }

        private static Character[] Bots()
        {
            // The local player is excluded by the isBot filter, so the length is the bot count
            // alone.
            return GameCore.PlayersInRoom.Where(c => c.isBot).ToArray();
        }

        // --- Starting a match ---

        [Fact]
        public void OfflineIOMatchStartsFromTheModeButtons()
        {
            var me = StartMatch("PlayIOButton", online: false);

            Assert.StartsWith("Level", SceneManager.GetActiveScene().name);
            // Offline mode still reports being in a room, which the offline match relies on.
            Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
            Assert.Equal(GameMode.IO, GameCore.GameMode.Type);
            Assert.Equal(UIState.Game, Core.UI.state);
            Assert.True(me.isMine && !me.isDead);
            Assert.Equal(Core.Player.PlayerName, me.playerName);
            Assert.Equal(Core.GameSettings.Bots.BotsNumber, Bots().Length);
            GameRunner.Run(2f);
            // The clock counts down, so after 2 s of play it must sit at least 1 s below the
            // configured game time.
            Assert.True(GameCore.States.Timer <= Core.GameSettings.Network.gameTime - 1f, "the match clock stood still");
        }

        [Fact]
        public void OnlineBattleRoyaleJoinsARoomOnTheServer()
        {
            var me = StartMatch("PlayBattleRoyaleButton", online: true);

            Assert.False(PhotonNetwork.offlineMode);
            Assert.True(PhotonNetwork.inRoom && Core.Connection.Connected);
            Assert.Equal(GameMode.BattleRoyale, GameCore.GameMode.Type);
            Assert.True(me.isMine && me.Spawned);
            Assert.Equal(Core.GameSettings.Bots.BotsNumberBattleRoyale, Bots().Length);
        }

        [Fact]
        public void BackWhileJoiningReturnsToTheLobbyAndStaysThere()
        {
            OpenModesAndPlay("PlayIOButton", online: true);
            Assert.True(GameRunner.RunUntil(() => Core.UI.state == UIState.ConnectingToGame, 10f));

            // Escape is pressed while the state is still ConnectingToGame, before any room is
            // joined.
            HostInput.PressKey(KeyCode.Escape);
            // Six seconds is longer than the 4 s join watchdog, so the test also shows that the
            // watchdog starts no offline match once the player has backed out.
            GameRunner.Run(6f);

            Assert.Equal(UIState.Lobby, Core.UI.state);
            Assert.False(PhotonNetwork.inRoom);
            // The PlayerPrefs value under this key is read with a default of 1, so 1 means it was
            // either left unset or set to 1.
            Assert.Equal(1, PlayerPrefs.GetInt("wuryebxew7t285b674rtvctew", 1));
        }

        [Fact]
        public void AJoinTheServerDropsFallsBackToAnOfflineMatch()
        {
            OpenModesAndPlay("PlayIOButton", online: true);
            Assert.True(GameRunner.RunUntil(() => Core.UI.state == UIState.ConnectingToGame, 10f));

            // The connection drops while joining, so the join never completes and the 4 s watchdog falls back.
            PhotonNetwork.Disconnect();
            // Half a second lets the disconnect settle before checking that no room is held.
            GameRunner.Run(0.5f);
            Assert.False(PhotonNetwork.inRoom);

            Assert.True(GameRunner.RunUntil(() => GameCore.Me != null && GameCore.Me.Spawned && Core.UI.state == UIState.Game, 15f));
            Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
            // After the offline fallback the same key reads 0, in contrast with the back-out case.
            Assert.Equal(0, PlayerPrefs.GetInt("wuryebxew7t285b674rtvctew", 1));
        }

        // --- Moving and throwing ---

        [Fact]
        public void TheStickMovesThePlayerAndFireThrows()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 0);
            var start = me.t.position;
            GameRunner.Run(0.5f);
            // With no input, the distance run stays at exactly 0.
            Assert.Equal(0f, GameCore.MinePlayerStats.MetersRun);

            // A finger one pixel below the stick centre walks the player towards -z.
            HostInput.SetTouch(0, StickCentre + new Vector2(0f, -1f), Vector2.zero);
            GameRunner.Run(1f);
            Assert.True(start.z - me.t.position.z > 1f, "stick down should walk towards -z: " + me.t.position);

            CrossPlatformInputManager.SetButtonDown("Fire1");
            // Fire1 stays held, so the first bullet found is taken as the throw.
            Assert.True(GameRunner.RunUntil(() => Object.FindObjectsOfType<Bullet>().Length > 0, 1f), "no bullet was thrown");
            var bullet = Object.FindObjectsOfType<Bullet>()[0];
            var thrownAt = bullet.transform.position;
            // The touch is released only after the bullet exists, so the player still faces -z at
            // the moment of the throw.
            HostInput.ReleaseTouch(0);
            GameRunner.Run(0.2f);

            // In 0.2 s the bullet must move more than 0.5 units further along -z than where it was
            // first seen.
            Assert.True(thrownAt.z - bullet.transform.position.z > 0.5f, "the bullet should fly the way the player faces");
        }

        // --- Hits, damage, death, kill credit ---

        [Fact]
        public void ABulletKillsTheBotInFrontAndThePlayerIsCredited()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 1);
            var bot = Bots()[0];
            string botName = bot.playerName;
            me.health = 4;

            CrossPlatformInputManager.SetButtonDown("Fire1");
            // The bot is held one and a half steps in front of the player until a throw finds it.
            Assert.True(GameRunner.RunUntil(() =>
            {
                if (!bot.isDead) bot.t.position = me.t.position + me.t.forward * 1.5f;
                return bot.isDead;
            }, 5f), "the bot was never hit");
            // Releasing fire stops further throws, so the counts below reflect the single fatal
            // hit.
            CrossPlatformInputManager.SetButtonUp("Fire1");

            Assert.Equal(1, me.Kills);
            Assert.Equal(1, bot.Deaths);
            var myStats = GameCore.PlayersStats[me.photonView.viewID];
            Assert.Equal(1, myStats.Kills);
            Assert.Equal(1, myStats.Hits);
            Assert.Equal(1, GameCore.PlayersStats[bot.photonView.viewID].Deaths);
            // The kill feed cuts names to 15 characters; Math.Min keeps Substring from throwing on
            // shorter names.
            Assert.Equal(me.playerName.Substring(0, System.Math.Min(15, me.playerName.Length)), TextAt("UICore/Game/KillsFeed/Item1/Killer"));
            Assert.Equal(botName.Substring(0, System.Math.Min(15, botName.Length)), TextAt("UICore/Game/KillsFeed/Item1/Victim"));
            Assert.True(me.gameExp > 0 || me.gameLevel > 0, "a kill gives experience");
            // The label is one-based: a match level of 0 shows as "Level 1".
            Assert.Equal("Level " + (me.gameLevel + 1), TextAt("UICore/Game/Level"));
        }

        [Fact]
        public void ArmorTakesDamageFirstAndTheDeadTakeNoMore()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 1);
            var bot = Bots()[0];
            bot.health = 3;
            bot.armor = 1;

            // One point of armor absorbs one of the two damage points, so armor goes from 1 to 0
            // and health from 3 to 2.
            bot.ApplyDamage(2, me, false, false, false, false);
            Assert.Equal(0, bot.armor);
            Assert.Equal(2, bot.health);

            bot.ApplyDamage(5, me, false, false, false, false);
            // The 5 damage leaves health at 0, not -3; the extra 1 on the dead bot must add no
            // second kill or death.
            bot.ApplyDamage(1, me, false, false, false, false);

            Assert.Equal(0, bot.health);
            Assert.Equal(1, me.Kills);
            Assert.Equal(1, GameCore.PlayersStats[me.photonView.viewID].Kills);
            Assert.Equal(1, bot.Deaths);
        }

        [Fact]
        public void TheLocalPlayersHealthShowsOnItsLabel()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 1);
            var bot = Bots()[0];
            me.health = 4;

            me.ApplyDamage(1, bot, false, false, false, false);

            var label = Object.FindObjectsOfType<PlayerDataUI>().Single(ui => ui.playerNameField.text == me.playerName);
            // One active health icon per point of health: 4 minus 1 leaves 3.
            Assert.Equal(3, label.healthObjects.Count(h => h.activeSelf));
            Assert.Equal(UIState.Game, Core.UI.state);
        }

        [Fact]
        public void TheDeadPlayerGoesToTheRewardsScreen()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 1);
            var bot = Bots()[0];

            int botKills = bot.Kills;

            // Damage equal to the current health is exactly enough to kill.
            me.ApplyDamage(me.health, bot, false, false, false, false);

            Assert.True(me.isDead);
            Assert.Equal(botKills + 1, bot.Kills);
            Assert.True(GameRunner.RunUntil(() => Core.UI.state == UIState.GameRewards, 10f), "the rewards screen never showed");
            // The rewards screen is shown from the Lobby scene after the room is left.
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.False(PhotonNetwork.inRoom);
        }

        [Fact]
        public void ASecondKillWithinSixSecondsIsADoubleKillAndHeals()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 3);
            var bots = Bots();
            me.health = 2;

            bots[0].ApplyDamage(bots[0].health, me, false, false, false, false);
            GameRunner.Run(1f);
            // A single kill leaves health unchanged at 2.
            Assert.Equal(2, me.health);
            bots[1].ApplyDamage(bots[1].health, me, false, false, false, false);

            // The second kill comes 1 s after the first, inside the six-second window, so health
            // goes from 2 to 3.
            Assert.Equal(3, me.health);
            string doubleKill = Core.Localization.Get("double_kill");
            Assert.Equal(doubleKill, TextAt("UICore/Game/KillStreakEffect/Banner/Text"));
            Assert.True(Engine.Find("UICore/Game/KillStreakEffect/Banner").activeInHierarchy);
            // The streak label sits on the kill feed's second item, not the first.
            Assert.Contains(doubleKill, TextAt("UICore/Game/KillsFeed/Item2/Streak"));

            // After 6.5 s the window has passed, so the third kill starts a new streak and must
            // not show a triple kill.
            GameRunner.Run(6.5f);
            bots[2].ApplyDamage(bots[2].health, me, false, false, false, false);
            Assert.NotEqual(Core.Localization.Get("triple_kill"), TextAt("UICore/Game/KillStreakEffect/Banner/Text"));

            // Back in the lobby the achievements progress counts the double kill done, out of it and the three tiers each of kills, coins and games begun.
            me.Suicide();
            Assert.True(GameRunner.RunUntil(() => Core.UI.state == UIState.GameRewards, 10f));
            GameRunner.Click("UICore/GameRewardsIO/HomeButton");
            Assert.True(GameRunner.RunUntil(() => Core.UI.state == UIState.Lobby, 2f));
            GameRunner.Run(0.2f);
            Assert.Equal("1/10", TextAt("UICore/Lobby/AchievementsButton/Progress"));
        }

        // --- Bonuses and experience ---

        [Fact]
        public void WalkingCollectsBonusesForExperienceAndTheyAreReplaced()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 0);
            // Bonuses are counted as root-level objects whose names start with "Point".
            System.Func<int> pointsShown = () => Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Point") && t.parent == null);
            // Three seconds give the spawner time to fill the map before the full count is taken.
            GameRunner.Run(3f);
            int maxPoints = pointsShown();
            Assert.True(maxPoints > 0, "the spawner put no bonuses on the map");
            var stats = GameCore.PlayersStats[me.photonView.viewID];
            int bottlesBefore = stats.TakenBottles;

            var nearest = Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Point") && t.parent == null)
                .OrderBy(t => (t.position - me.transform.position).sqrMagnitude).First();
            // The stick is kept pointing at the bonus while the player turns and walks, as a finger would.
            Assert.True(GameRunner.RunUntil(() =>
            {
                var way = nearest.position - me.transform.position;
                // The stick offset is the unit direction to the bonus, with world x and z mapped
                // to screen x and y.
                HostInput.SetTouch(0, StickCentre + new Vector2(way.x, way.z).normalized, Vector2.zero);
                return stats.TakenBottles > bottlesBefore;
            }, 5f), "no bonus was picked up");
            HostInput.ReleaseTouch(0);

            // With no bots there are no kills, so each bonus is worth 5 experience: one bottle
            // gives 5.
            Assert.Equal(5 * stats.TakenBottles, me.gameExp);
            // The count has to climb back to the count first seen, which shows that taken bonuses
            // are respawned.
            Assert.True(GameRunner.RunUntil(() => pointsShown() == maxPoints, 10f), "taken bonuses were not replaced");
        }

        [Fact]
        public void ExperiencePastTheTargetRaisesTheMatchLevelAndCarriesTheRest()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 0);
            me.gameExp = 0;

            me.AddExp(100);
            Assert.Equal(0, me.gameLevel);
            // 100 stays under the level-0 target; 30 more makes 130, so one level is gained with
            // 30 carried over.
            me.AddExp(30);

            Assert.Equal(1, me.gameLevel);
            Assert.Equal(30, me.gameExp);
            // The next target is 150, and 30/150 gives the 0.2 bar fill checked below.
            Assert.Equal(150, me.targetExp);
            // The character's scale grows to 1.05 with the new level.
            Assert.Equal(1.05f, me.t.localScale.x, 3);
            Assert.Equal(1, GameCore.PlayersStats[me.photonView.viewID].Level);
            Assert.Equal("Level 2", TextAt("UICore/Game/Level"));
            Assert.Equal(0.2f, Engine.Find("UICore/Game/ExpBar").GetComponent<Image>().fillAmount, 3);
        }

        [Fact]
        public void AKillOfAHigherLevelVictimGivesMoreExperience()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 2);
            var bots = Bots();
            me.gameExp = 0;
            bots[0].gameLevel = 0;
            bots[1].gameLevel = 2;

            bots[0].ApplyDamage(bots[0].health, me, false, false, false, false);
            // A victim at the same level 0 gives 60 experience.
            Assert.Equal(60, me.gameExp);
            bots[1].ApplyDamage(bots[1].health, me, false, false, false, false);

            // 60 % of the 100 needed at level 0, doubled for a victim two levels up: 120 more, past 100.
            Assert.Equal(1, me.gameLevel);
            // 60 plus 120 makes 180; passing the 100 target leaves 80 carried into level 1.
            Assert.Equal(80, me.gameExp);
        }

        // --- The IO leaderboard and the score ---

        [Fact]
        public void TheLeaderboardRanksByScoreAndShowsThePlayerBelowTheTopFive()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 7);
            // Twenty kills for each of the seven bots puts the player, with none, last of eight.
            foreach (var bot in Bots()) GameCore.AddKills(bot.photonView.viewID, 20);
            // Spaces are stripped before parsing, and the leading "0" makes an empty score text
            // parse as 0.
            System.Func<int[]> scores = () => Enumerable.Range(1, 5).Select(i => int.Parse("0" + TextAt("UICore/Game/Leaderboard/Item" + i + "/Score").Replace(" ", ""))).ToArray();

            // Bots keep scoring, so the board is read once it matches the stats (it refreshes each second).
            Assert.True(GameRunner.RunUntil(() => scores()[0] == GameCore.PlayersStats.Values.Max(s => s.Score), 3f));
            // Sorting the five scores in descending order must leave them unchanged.
            Assert.Equal(scores().OrderByDescending(s => s).ToArray(), scores());
            Assert.Equal("#1", TextAt("UICore/Game/Leaderboard/Item1/Place"));
            // The player's own row below the top five shows the player's real place, eighth.
            Assert.Equal("#8", TextAt("UICore/Game/Leaderboard/PlayerItem/Place"));
            Assert.Equal(me.playerName, TextAt("UICore/Game/Leaderboard/PlayerItem/Name"));
            // That row is fully visible (alpha 1) while the player is outside the top five.
            Assert.Equal(1f, Engine.Find("UICore/Game/Leaderboard/PlayerItem").GetComponent<CanvasGroup>().alpha);
            Assert.True(GameRunner.RunUntil(() => Enumerable.Range(1, 5).All(i => GameCore.PlayersInRoom.Any(c => c.playerName == TextAt("UICore/Game/Leaderboard/Item" + i + "/Name"))), 3f),
                "the board names someone who is not in the arena");
        }

        [Fact]
        public void KillsHitsLevelsAndBonusesMakeTheScore()
        {
            var me = StartMatch("PlayIOButton", online: false, bots: 1);
            var bot = Bots()[0];
            var stats = GameCore.PlayersStats[me.photonView.viewID];
            // The bot's kills and level are set before the hit, so the player's single kill and
            // level decide the first place checked below.
            GameCore.AddKills(bot.photonView.viewID, 0);
            GameCore.SetLevel(bot.photonView.viewID, 0);

            // The hit carries the bot's full health, so it counts as both a hit and a kill.
            me.ApplyHit(bot.photonView.viewID, bot.health, false, false, false);
            // Adds exactly the experience needed to reach one more than the target, so it raises
            // one level.
            me.AddExp(me.targetExp + 1 - me.gameExp);
            Assert.True(GameRunner.RunUntil(() => TextAt("UICore/Game/Leaderboard/Item1/Score").Replace(" ", "") == stats.Score.ToString(), 3f));

            Assert.Equal(1, stats.Kills);
            Assert.Equal(1, stats.Hits);
            Assert.Equal(me.gameLevel, stats.Level);
            // Score is 100 per kill, 10 per hit, 100 per level and 10 per bottle; with 1 kill, 1
            // hit and level 1 that makes 210 plus any bottles.
            Assert.Equal(100 * 1 + 10 * 1 + 100 * me.gameLevel + 10 * stats.TakenBottles, stats.Score);
            Assert.Equal("#1", TextAt("UICore/Game/Leaderboard/Item1/Place"));
            Assert.Equal(me.playerName, TextAt("UICore/Game/Leaderboard/Item1/Name"));
            // Once the player is inside the top five, the separate player row is hidden with alpha
            // 0.
            Assert.Equal(0f, Engine.Find("UICore/Game/Leaderboard/PlayerItem").GetComponent<CanvasGroup>().alpha);
        }
    }
}
