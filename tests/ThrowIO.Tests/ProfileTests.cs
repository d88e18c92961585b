/*
 * Checks how the player profile is stored and merged: a local save written encrypted to
 * "debug_symbols" in the folder returned by GameRunner.Boot, the money methods, and a PlayFab
 * cloud copy compared by Version when the game boots again on the same folder. LoadLocalCopy reads
 * the saved file into a fresh PlayerData, leaving the running Core.Player untouched. SetCloudData
 * writes user data and waits for its callback before the test reboots.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

namespace ThrowIO.Tests
{
    // The player profile: the encrypted local file, money, and the cloud copy merged at sign-in.
    public class ProfileTests
    {
        private static PlayerData LoadLocalCopy()
        {
            var copy = new PlayerData();
            copy.SetDefaults();
            // The load runs as a coroutine on the Core instance; four seconds of frames are
            // allowed before the copy is returned whatever the load did.
            Core.Instance.StartCoroutine(copy.LoadLocal());
            GameRunner.Run(4f);
            return copy;
        }

        [Fact]
        public void ProfileIsSavedEncryptedAndLoadedBack()
        {
            var save = GameRunner.Boot();
            GameRunner.Run(1f);
            var file = Path.Combine(save, "debug_symbols");
            // The old file is deleted so the wait below sees only the fresh save.
            File.Delete(file);

            Core.Player.PlayerName = "Saved Hero";
            Core.Player.Balance.SoftMoney = 1234;
            Core.Player.Skins.Add(5);
            Core.Player.SaveLocal();
            // The existence poll waits up to 1 s in real time (50 tries of 20 ms), then another
            // 100 ms so the write can finish.
            for (int i = 0; i < 50 && !File.Exists(file); i++) Thread.Sleep(20);
            Thread.Sleep(100);

            // The name must not appear as plain text in the file.
            Assert.DoesNotContain("Saved Hero", File.ReadAllText(file));
            var copy = LoadLocalCopy();
            Assert.Equal("Saved Hero", copy.PlayerName);
            Assert.Equal(1234L, (long)copy.Balance.SoftMoney);
            // The skin IDs are converted to int so the comparison with 5 works.
            Assert.Contains(5, copy.Skins.ConvertAll(id => (int)id));
        }

        [Fact]
        public void DamagedLocalFileIsLeftUnread()
        {
            var save = GameRunner.Boot();
            File.WriteAllText(Path.Combine(save, "debug_symbols"), "garbage that is no cipher text");

            var copy = LoadLocalCopy();

            // Because the file cannot be read, the copy keeps its defaults: a generated "Player#"
            // name and no money.
            Assert.StartsWith("Player#", copy.PlayerName);
            Assert.Equal(0L, (long)copy.Balance.SoftMoney);
        }

        [Fact]
        public void MoneyIsEarnedAndSpentAndAShortBalanceIsRefused()
        {
            GameRunner.Boot();
            var player = Core.Player;
            player.Balance.SoftMoney = 0;
            player.Balance.HardMoney = 0;

            player.AddMoney(MoneyType.Soft, 300, "test");
            player.AddMoney(MoneyType.Hard, 5, "test");
            Assert.True(player.SpendMoney(MoneyType.Soft, 120));
            var version = player.Version;

            // Hard money of 5 cannot cover 6, so the spend is refused and the balance is left at
            // 5.
            Assert.False(player.SpendMoney(MoneyType.Hard, 6));
            // Soft money is 300 minus 120, which is 180, so a price of 181 is refused.
            Assert.False(player.SpendMoney(new Price { priceType = MoneyType.Soft, priceValue = 181 }));
            Assert.Equal(180L, (long)player.Balance.SoftMoney);
            Assert.Equal(5L, (long)player.Balance.HardMoney);
            // The Version taken after the successful spend stays the same, so refused spends
            // change nothing.
            Assert.Equal(version, player.Version);
        }

        private static void SetCloudData(Dictionary<string, string> data)
        {
            GameRunner.Run(2f);
            bool done = false;
            // Any PlayFab error fails the test immediately; success only sets the flag the wait
            // checks.
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, r => done = true, e => Assert.Fail(e.ErrorMessage));
            Assert.True(GameRunner.RunUntil(() => done, 2f));
        }

        [Fact]
        public void NewerCloudProfileWinsAndItsOldBalanceIsMigrated()
        {
            var save = GameRunner.Boot();
            SetCloudData(new Dictionary<string, string>
            {
                { "Version", (Core.Player.Version + 100).ToString() },
                { "PlayerName", "Cloud Hero" },
                { "Balance", "{\"sm\":700,\"hm\":3,\"na\":1,\"lv\":2,\"exp\":5}" }
            });

            // Rebooting on the same save folder makes the game compare the local copy with the
            // cloud one.
            GameRunner.Boot(save);

            Assert.Equal("Cloud Hero", Core.Player.PlayerName);
            Assert.Equal(700L, (long)Core.Player.Balance.SoftMoney);
            Assert.Equal(2, (int)Core.Player.Balance.Level);
            // From the old balance, sm 700 becomes SoftMoney, lv 2 becomes Level and na 1 turns on
            // NoAds.
            Assert.True(Core.Player.Balance.NoAds);
        }

        [Fact]
        public void OlderCloudProfileLeavesTheLocalOne()
        {
            var save = GameRunner.Boot();
            Core.Player.PlayerName = "Local Hero";
            Core.Player.CallOnChanged();
            // One second of frames lets the changed profile be handled before the cloud data is
            // written.
            GameRunner.Run(1f);
            // A cloud version of 1 is older than the local one, so the local name has to survive
            // the reboot.
            SetCloudData(new Dictionary<string, string> { { "Version", "1" }, { "PlayerName", "Stale" } });

            GameRunner.Boot(save);

            Assert.Equal("Local Hero", Core.Player.PlayerName);
        }
    }
}
