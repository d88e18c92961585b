/*
 * Drives the lobby's quest, leaderboard and update screens through the real UI, then checks both
 * what they show and the player state behind them. Quests are seeded with GiveQuests, advanced
 * with Core.Quests.Trigger, and then read and pressed row by row through Rows, RowText and Press.
 * Leaderboard tests post rivals with AddRival into a save folder before booting the player on that
 * same folder, because each AddRival call resets the engine. Load failures are caused by
 * overwriting playfab_backend.json in the save folder, and they are undone by writing its kept
 * text back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ThrowIO.Tests.GameRunner;

namespace ThrowIO.Tests
{
    // Lobby screens fed by game data and the server: daily quests and their chests, leaderboards, the update prompt.
    public class QuestLeaderboardTests
    {


        // The shown copies of a list's row template, in order.
        private static List<Transform> Rows(string list)
        {
            // activeSelf ignores whether the list's own screen is shown, so a list can still be
            // read while it is hidden.
            var parent = Engine.Find(list).transform;
            var rows = new List<Transform>();
            for (int i = 0; i < parent.childCount; i++)
                if (parent.GetChild(i).gameObject.activeSelf) rows.Add(parent.GetChild(i));
            return rows;
        }

        /// <summary>
        /// Transform.Find returns null for a missing child, so a wrong name fails with a null
        /// reference rather than with an assertion.
        /// </summary>
        private static string RowText(Transform row, string child) => row.Find(child).GetComponent<Text>().text;

        private static void Press(Transform row, string button)
        {
            var go = row.Find(button).gameObject;
            // onClick.Invoke fires whether or not the button is visible, so this check stops a
            // test from pressing something the player could not reach.
            Assert.True(go.activeInHierarchy, button + " is not on screen");
            go.GetComponent<Button>().onClick.Invoke();
            // One frame lets the press take effect before the caller's next assertion.
            Engine.Step(GameRunner.Frame);
        }

        private static void Back()
        {
            GameRunner.Click("UICore/Back/BackButton");
            // 0.2 s lets the lobby settle before its badges are checked.
            GameRunner.Run(0.2f);
        }

        // Replaces today's pack with known quests (types and targets are read from the data).
        private static void GiveQuests(params int[] ids)
        {
            var progress = Core.Player.QuestsProgress;
            // Each entry starts with only its id, so its count and taken mark start at their
            // defaults.
            progress.quests = ids.Select(id => new QuestProgress { qid = id }).ToList();
            // Clearing takenCases means no star chest counts as already opened for the new pack.
            progress.takenCases.Clear();
            Core.Quests.UpdateDailyQuests(progress);
        }

        // 30 + 40 + 40 + 40 + 50 stars: kills, match level, minutes alive, matches, meters.
        private static readonly int[] Pack = { 1, 11, 44, 47, 54 };

        [Fact]
        public void QuestsAreListedAndAFinishedOnePaysItsReward()
        {
            GameRunner.Boot();
            GiveQuests(Pack);
            // Five kills meet the first quest's target exactly, so only that row is finished.
            Core.Quests.Trigger(QuestType.q_make_n_kills, 5);
            long coins = Core.Player.Balance.SoftMoney;

            GameRunner.Click("UICore/Lobby/QuestsButton");
            var rows = Rows("UICore/Quests/List");
            Assert.Equal(new[] { "Make 5 kills", "Reach level 6 in one match", "Stay alive for 3 minutes in one match", "Play 3 matches", "Run 1000 meters" },
                rows.Select(r => RowText(r, "Body")));
            Assert.Equal("5 / 5", RowText(rows[0], "Progress"));
            // A finished quest hides its Go button, and an unfinished one hides its Collect
            // button.
            Assert.False(rows[0].Find("GoButton").gameObject.activeSelf);
            Assert.False(rows[1].Find("CollectButton").gameObject.activeSelf);
            Back();
            // The lobby badge stays lit while a finished quest's reward has not been collected.
            Assert.True(Shown("UICore/Lobby/QuestsButton/Attention"));

            GameRunner.Click("UICore/Lobby/QuestsButton");
            // The rows captured on the first visit are pressed again here, so the test relies on
            // the list keeping the same row objects when it is reopened.
            Press(rows[0], "CollectButton");

            Assert.Equal(coins + 100, (long)Core.Player.Balance.SoftMoney);
            Assert.False(rows[0].Find("CollectButton").gameObject.activeSelf);
            Assert.True(rows[0].Find("Check").gameObject.activeSelf);
            // The kill quest's 30 stars count toward the 200 of the whole pack.
            Assert.Equal("30/200", TextAt("UICore/Quests/Stars"));
            Back();
            Assert.False(Shown("UICore/Lobby/QuestsButton/Attention"));
        }

        [Fact]
        public void AChestOpensOnlyOnceItsFifthOfTheStarsIsCollected()
        {
            GameRunner.Boot();
            GiveQuests(Pack);
            Core.Quests.Trigger(QuestType.q_make_n_kills, 5);
            // Two quests are now finished: kills worth 30 stars and matches worth 40.
            Core.Quests.Trigger(QuestType.q_play_n_games, 3);
            GameRunner.Click("UICore/Lobby/QuestsButton");
            var rows = Rows("UICore/Quests/List");

            Press(rows[0], "CollectButton");
            // 30 of 200 stars falls short of the 40 that make a fifth, so the first chest stays
            // dark and clicking it opens no case.
            Assert.False(Shown("UICore/Quests/Chests/Chest1/Light"));
            GameRunner.Click("UICore/Quests/Chests/Chest1");
            Assert.False(Shown("UICore/OpenCase"));

            // The matches quest brings the total to 70, which passes 40 for chest one but falls
            // short of 80 for chest two.
            Press(rows[3], "CollectButton");
            Assert.True(Shown("UICore/Quests/Chests/Chest1/Light"));
            Assert.False(Shown("UICore/Quests/Chests/Chest2/Light"));
            Assert.True(Core.Quests.HasActions);

            GameRunner.Click("UICore/Quests/Chests/Chest1");
            Assert.True(Shown("UICore/OpenCase"));
            Assert.True(Shown("UICore/Quests/Chests/Chest1/Check"));
            Assert.False(Shown("UICore/Quests/Chests/Chest1/Light"));
            Assert.False(Core.Quests.HasActions);
        }

        [Fact]
        public void GoOnAQuestStartsAMatch()
        {
            GameRunner.Boot();
            // No pack is seeded, so the first row is whatever quest the boot produced; only its Go
            // button matters here.
            GameRunner.Click("UICore/Lobby/QuestsButton");

            Press(Rows("UICore/Quests/List")[0], "GoButton");

            // Joining a Photon room and switching to the game UI takes several frames, so the wait
            // is bounded at 10 s.
            Assert.True(GameRunner.RunUntil(() => PhotonNetwork.inRoom && Core.UI.state == UIState.Game, 10f));
            Assert.StartsWith("Level", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        // The statistics a rival posts, in the order the tabs below read them.
        private static readonly string[] Statistics =
            { "KillsDaily", "KillsWeekly", "Kills", "MaxKillsDaily", "MaxKillsWeekly", "MaxKills", "BestScoreDaily", "BestScoreWeekly", "BestScore", "PlayerLevel" };

        private static void Call<T>(Action<Action<T>, Action<PlayFabError>> call)
        {
            bool done = false;
            // The success callback only sets done, and any error fails the test with the server's
            // message.
            call(r => done = true, e => Assert.Fail(e.ErrorMessage));
            // Callbacks arrive as frames run, so the game is stepped for up to 2 s until done is
            // set.
            Assert.True(GameRunner.RunUntil(() => done, 2f));
        }

        // Another device signs in to the same server and posts value + 1000 × index for each statistic.
        private static void AddRival(string save, string name, int value)
        {
            // Resetting onto the shared save folder gives each rival its own session against the
            // same backend data.
            Engine.Reset(AppDomain.CurrentDomain.BaseDirectory, save);
            // The rival's name also serves as its device id, so each name creates a separate
            // account.
            Call<LoginResult>((ok, fail) => PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = name, CreateAccount = true }, ok, fail));
            Call<UpdateUserTitleDisplayNameResult>((ok, fail) => PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, ok, fail));
            Call<UpdatePlayerStatisticsResult>((ok, fail) => PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
            {
                Statistics = Statistics.Select((s, i) => new StatisticUpdate { StatisticName = s, Value = value + 1000 * i }).ToList()
            }, ok, fail));
        }

        [Fact]
        public void EachTabShowsItsTopTwentyAndThePlayerBelow()
        {
            var save = GameRunner.NewSaveFolder();
            // Twenty rivals post 100 to 119, each plus 1000 per statistic, before the player
            // exists.
            for (int i = 0; i < 20; i++) AddRival(save, "Rival" + i, 100 + i);
            GameRunner.Boot(save);
            // Every rival value is at least 100, so the player's 4 kills, score of 250 and level 1
            // rank last on every tab.
            Core.Leaderboards.UpdateBattleStatistics(4, 250);
            GameRunner.Run(0.2f);
            var mine = new[] { 4, 4, 4, 4, 4, 4, 250, 250, 250, 1 };
            // The first entry opens the board from the lobby on its default tab; each later Weekly
            // or Total entry switches the period within the category chosen before it.
            var tabs = new[] { "LeaderboardsButton", "WeeklyTab", "TotalTab", "MaxKillsTab", "WeeklyTab", "TotalTab", "ScoreTab", "WeeklyTab", "TotalTab", "PlayerLevelTab" };

            for (int s = 0; s < tabs.Length; s++)
            {
                GameRunner.Click(s == 0 ? "UICore/Lobby/LeaderboardsButton" : "UICore/Leaderboards/" + tabs[s]);
                GameRunner.Run(0.1f);
                var rows = Rows("UICore/Leaderboards/List");
                // The list holds the twenty rivals plus the player's own row.
                Assert.Equal(21, rows.Count);
                // Rival19 posted 119, so tab s tops out at 119 + 1000·s; on MaxKillsDaily, where s
                // is 3, that is 3119.
                Assert.Equal(("#1", "Rival19", Utils.NumberWithSpacec(119 + 1000 * s)), (RowText(rows[0], "Place"), RowText(rows[0], "Name"), RowText(rows[0], "Value")));
                Assert.Equal(("#21", Core.Player.PlayerName, Utils.NumberWithSpacec(mine[s])), (RowText(rows[20], "Place"), RowText(rows[20], "Name"), RowText(rows[20], "Value")));
            }
        }

        private static string Corrupt(string save)
        {
            var file = Path.Combine(save, "playfab_backend.json");
            // The good text is returned so that Mend can restore it once the test is done with the
            // failure.
            var good = File.ReadAllText(file);
            File.WriteAllText(file, "{ not json");
            return good;
        }

        private static void Mend(string save, string good) => File.WriteAllText(Path.Combine(save, "playfab_backend.json"), good);

        [Fact]
        public void AFailedLoadOffersARetryThatReloadsTheTab()
        {
            var save = GameRunner.Boot();
            Core.Leaderboards.UpdateBattleStatistics(2, 100);
            GameRunner.Click("UICore/Lobby/LeaderboardsButton");
            // The file is broken only after the board has opened, so the first tab loads normally.
            var good = Corrupt(save);

            GameRunner.Click("UICore/Leaderboards/WeeklyTab");
            Assert.True(Shown("UICore/Leaderboards/RetryButton"));
            // A failed load replaces the list with the retry button.
            Assert.False(Shown("UICore/Leaderboards/List"));

            Mend(save, good);
            GameRunner.Click("UICore/Leaderboards/RetryButton");
            Assert.False(Shown("UICore/Leaderboards/RetryButton"));
            // The player is the only entry, so the reloaded list starts with them.
            Assert.Equal(Core.Player.PlayerName, RowText(Rows("UICore/Leaderboards/List")[0], "Name"));
        }

        [Fact]
        public void ALateFailureOfAnOldTabLeavesTheCurrentOneShown()
        {
            var save = GameRunner.Boot();
            Core.Leaderboards.UpdateBattleStatistics(2, 100);
            GameRunner.Click("UICore/Lobby/LeaderboardsButton");
            var good = Corrupt(save);

            // The weekly tab is asked while the server fails; it recovers before the total tab's
            // requests, all answered in the same later frame.
            Engine.Find("UICore/Leaderboards/WeeklyTab").GetComponent<Button>().onClick.Invoke();
            // GetTime fails against the broken file, and its error handler restores the file;
            // because it is queued between the weekly tab's requests and the total tab's, only the
            // weekly load fails.
            PlayFabClientAPI.GetTime(new GetTimeRequest(), r => { }, e => Mend(save, good));
            GameRunner.Click("UICore/Leaderboards/TotalTab");

            // The weekly failure arrives after the total tab was chosen, and it must not put the
            // retry button over the total tab's list.
            Assert.False(Shown("UICore/Leaderboards/RetryButton"));
            Assert.Equal(Core.Player.PlayerName, RowText(Rows("UICore/Leaderboards/List")[0], "Name"));
        }

        // Boots from a copy of the game's data whose title data is replaced.
        private static void BootWithTitleData(string titleData)
        {
            var data = GameRunner.NewSaveFolder();
            // Every file under the test output is visited, and only those under Resources or
            // Scenes are copied, judged by their path relative to the output.
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                // Removing the base path and any leading separator leaves a path such as
                // Resources/PlayFab/TitleData.json.
                var relative = file.Substring(AppDomain.CurrentDomain.BaseDirectory.Length).TrimStart(Path.DirectorySeparatorChar);
                if (!relative.StartsWith("Resources") && !relative.StartsWith("Scenes")) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, relative)));
                File.Copy(file, Path.Combine(data, relative));
            }
            File.WriteAllText(Path.Combine(data, "Resources", "PlayFab", "TitleData.json"), titleData);
            var save = GameRunner.NewSaveFolder();
            // The boot callback resets the engine onto the copied data folder together with a
            // fresh save.
            GameRunner.Boot(save, () => Engine.Reset(data, save));
        }

        [Fact]
        public void NewerStoreVersionAsksForAnUpdateThatOpensTheStore()
        {
            // The title data names iOS version 1.1, which the test expects to be newer than the
            // build, so the update prompt appears at boot.
            BootWithTitleData("{\"ios_version\": \"1.1\"}");

            GameRunner.Click("UICore/UpdateRequired/UpdateButton");

            // The store link is recorded in Engine.OpenedUrls rather than launched.
            Assert.Contains(Engine.OpenedUrls, url => url.StartsWith("https://itunes.apple.com/"));
        }
    }
}
