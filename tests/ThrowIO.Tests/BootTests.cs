/*
 * Checks the start of the app from end to end. GameRunner.Boot resets the engine and every
 * writable static field of the game assembly, loads the First scene, then steps 1/60 s frames
 * until the UI reaches the Lobby state, failing with the engine's errors after 30 s. The first
 * test changes the balance once the lobby is up and reads the lobby's labels. The second test
 * boots twice on one save folder, so whatever the second boot finds of the first boot's changes
 * must have been written to that folder.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ThrowIO.Tests.GameRunner;

namespace ThrowIO.Tests
{
    // The start: First loads Preload, the player signs in, and the lobby shows the profile.
    public class BootTests
    {

        [Fact]
        public void BootShowsTheLobbyWithThePlayersBalanceAndLevel()
        {
            GameRunner.Boot();
            // The 1500 coins are added after the lobby is already showing, so half a second of
            // frames is stepped before the labels are read.
            Core.Player.AddMoney(MoneyType.Soft, 1500, "test");
            GameRunner.Run(0.5f);

            Assert.True(Engine.Find("UICore/Lobby").activeInHierarchy);
            Assert.True(PlayFabClientAPI.IsClientLoggedIn());
            // The label is compared with the game's own formatting helper rather than a literal,
            // so the test does not depend on how it spaces thousands.
            Assert.Equal(Utils.NumberWithSpacec(1500), TextAt("UICore/MoneyButtons/CoinsButton/Value"));
            Assert.Equal("Lv 1", TextAt("UICore/PlayerLevel/PlayerLevelButton/Level"));
            // Signed in to the achievements platform at start, so the lobby offers its button.
            Assert.True(Engine.Find("UICore/Lobby/AchievementsButton").activeSelf);
            // Engine.Errors gathers errors logged during the run; a boot that reaches the lobby
            // can still fail here.
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SecondBootFindsTheProfileTheFirstSaved()
        {
            var save = GameRunner.Boot();
            var account = Core.Auth.PlayFabUserId;
            Core.Player.PlayerName = "Returning";
            Core.Player.AddMoney(MoneyType.Hard, 42, "test");
            // A second of frames after the changes gives the game time to save before the reboot.
            GameRunner.Run(1f);

            // The reboot resets the engine and all static state but keeps the folder. The three
            // asserts that follow can only pass if the account id, the name and the hard money
            // were read back from disk.
            GameRunner.Boot(save);

            Assert.Equal(account, Core.Auth.PlayFabUserId);
            Assert.Equal("Returning", Core.Player.PlayerName);
            Assert.Equal(42L, (long)Core.Player.Balance.HardMoney);
        }
    }
}
