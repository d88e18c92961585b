/*
 * Checks the free rewards by driving the bank, daily bonus and case screens, then reading the
 * player's balance and saved timers. Cooldowns are skipped by moving a saved pickup time back with
 * SecondsAgo and reopening the bank, because its buttons read the timers only when it opens.
 * WatchAdFor presses a button and runs long enough for the ad to play and pay. WatchFreeCoinsAds
 * repeats that while recording which ad network showed each view. Wealth adds up everything a case
 * can grant, so the case tests compare it before and after.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ThrowIO.Tests.GameRunner;

namespace ThrowIO.Tests
{
    // Free rewards: bank coins and gems for an ad with their cooldowns, the daily bonus, cases, and the ad sources.
    public class RewardTests
    {


        private static long Soft => Core.Player.Balance.SoftMoney;

        private static long Hard => Core.Player.Balance.HardMoney;

        // Everything a case can pay: coins, gems, a skin or a weapon.
        private static long Wealth => Soft + Hard + Core.Player.Skins.Count + Core.Player.Weapons.Count;

        // The saved pickup time moves back, as if that many seconds had passed since the last ad.
        private static long SecondsAgo(long ticks, double seconds) => ticks - TimeSpan.FromSeconds(seconds + 1).Ticks;

        // TimeManager.DayUniqId for another day.
        private static long DayId(DateTime day) => long.Parse(day.Year.ToString() + day.Month.ToString() + day.DayOfYear.ToString());

        private static string BootToBank(string save = null)
        {
            save = GameRunner.Boot(save);
            // Without these 1.5 s no ad is ready yet, and a press falls through to the loading
            // screen instead, as the last test shows.
            GameRunner.Run(1.5f);
            GameRunner.Click("UICore/Lobby/BankButton");
            // The save folder is returned so that a later boot can restart from it.
            return save;
        }

        // The buttons re-read the saved timers when the bank opens.
        private static void ReopenBank()
        {
            GameRunner.Click("UICore/Back/BackButton");
            // Half a second lets the lobby come back before the bank is opened again.
            GameRunner.Run(0.5f);
            GameRunner.Click("UICore/Lobby/BankButton");
        }

        private static void WatchAdFor(string button)
        {
            GameRunner.Click(button);
            // Two seconds cover the ad and its payout.
            GameRunner.Run(2f);
        }

        [Fact]
        public void BankPaysFreeCoinsAndGemsForAWatchedAd()
        {
            BootToBank();
            Assert.True(Shown("UICore/Bank/FreeCoinsButton/Free"));

            WatchAdFor("UICore/Bank/FreeCoinsButton");
            WatchAdFor("UICore/Bank/FreeGemsButton");

            // Each ad pays 20 coins or 2 gems.
            Assert.Equal(20L, Soft);
            Assert.Equal(2L, Hard);
            Assert.False(Shown("UICore/Bank/FreeCoinsButton/Free"));
            // Some seconds of play have already passed, so the countdowns read just under 5 and 10
            // minutes.
            Assert.Matches(@"^04m 5\ds$", TextAt("UICore/Bank/FreeCoinsButton/Timer"));
            Assert.Matches(@"^09m 5\ds$", TextAt("UICore/Bank/FreeGemsButton/Timer"));
            // Engine.Errors collects logged errors, and an ad flow must log none.
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FreeCoinsWaitTheShortPeriodBetweenAds()
        {
            var save = BootToBank();
            WatchAdFor("UICore/Bank/FreeCoinsButton");

            WatchAdFor("UICore/Bank/FreeCoinsButton");
            // A second press inside the cooldown pays nothing.
            Assert.Equal(20L, Soft);

            var timers = Core.Player.Timers;
            // Backdating by advSoftPeriod plus one second ends the wait; with a 300 s period, the
            // time moves back 301 s, which is 3,010,000,000 ticks.
            timers.freeSoftPickup = SecondsAgo(timers.freeSoftPickup, Core.GameData.CaseSettings.advSoftPeriod);
            ReopenBank();
            Assert.True(Shown("UICore/Bank/FreeCoinsButton/Free"));
            WatchAdFor("UICore/Bank/FreeCoinsButton");
            Assert.Equal(40L, Soft);

            // A returning player's lobby button shows the same wait, and a tap there pays nothing.
            GameRunner.Boot(save);
            // After a restart, the saved timer also drives the lobby's own free coins button.
            Assert.Matches(@"^04m 5\ds$", TextAt("UICore/Lobby/FreeCoinsButton/Timer"));
            WatchAdFor("UICore/Lobby/FreeCoinsButton");
            Assert.Equal(40L, Soft);
        }

        [Fact]
        public void AfterTheAllowedNumberFreeGemsWaitTheBigPeriod()
        {
            BootToBank();
            var settings = Core.GameData.CaseSettings;
            var timers = Core.Player.Timers;
            // Each round pays and then backdates only the short gem period, so the allowed count
            // is used up without waiting.
            for (int i = 0; i < settings.advHardNumber; i++)
            {
                WatchAdFor("UICore/Bank/FreeGemsButton");
                timers.freeHardPickup = SecondsAgo(timers.freeHardPickup, settings.advHardPeriod);
                ReopenBank();
            }
            // 6 gems at 2 per view means the loop paid three times.
            Assert.Equal(6L, Hard);

            WatchAdFor("UICore/Bank/FreeGemsButton");
            Assert.Equal(6L, Hard);
            // Past the count, a press pays nothing and the countdown switches to the big period,
            // shown in hours.
            Assert.StartsWith("03h 49m", TextAt("UICore/Bank/FreeGemsButton/Timer"));

            // Backdating by advHardBigPeriod makes the button free again.
            timers.freeHardPickup = SecondsAgo(timers.freeHardPickup, settings.advHardBigPeriod);
            ReopenBank();
            WatchAdFor("UICore/Bank/FreeGemsButton");
            Assert.Equal(8L, Hard);
            // The view paid after the long wait restarts the count at one.
            Assert.Equal(1, timers.numberOfHardPickups);
        }

        [Fact]
        public void LobbyBankBadgeFollowsTheFreeButtons()
        {
            BootToBank();
            WatchAdFor("UICore/Bank/FreeCoinsButton");
            GameRunner.Click("UICore/Back/BackButton");
            GameRunner.Run(0.5f);
            // Gems are still free, so the lobby's bank badge stays on.
            Assert.True(Shown("UICore/Lobby/BankButton/Attention"));

            GameRunner.Click("UICore/Lobby/BankButton");
            WatchAdFor("UICore/Bank/FreeGemsButton");
            GameRunner.Click("UICore/Back/BackButton");
            GameRunner.Run(0.5f);
            // With both buttons on cooldown, the badge goes off.
            Assert.False(Shown("UICore/Lobby/BankButton/Attention"));

            var timers = Core.Player.Timers;
            // Backdating the coins alone turns the badge back on, but only after the bank has been
            // opened and closed so the timers are read again.
            timers.freeSoftPickup = SecondsAgo(timers.freeSoftPickup, Core.GameData.CaseSettings.advSoftPeriod);
            GameRunner.Click("UICore/Lobby/BankButton");
            GameRunner.Click("UICore/Back/BackButton");
            GameRunner.Run(0.5f);
            Assert.True(Shown("UICore/Lobby/BankButton/Attention"));
        }

        [Fact]
        public void DailyBonusPaysTodayAndTheNextDayEarlyForAnAd()
        {
            GameRunner.Boot();
            // A first boot shows the bonus on day one.
            Assert.True(Shown("UICore/DailyBonus/Days/Day1/Current"));

            GameRunner.Click("UICore/DailyBonus/CollectButton");
            GameRunner.Run(1.5f);
            Assert.Equal(100L, Soft);
            Assert.True(Shown("UICore/DailyBonus/Days/Day2/Current"));

            GameRunner.Click("UICore/DailyBonus/CollectNextDayButton");
            GameRunner.Run(3f);
            // The early next-day collect plays an ad, adds day two's 200 to the 100, and closes
            // the popup.
            Assert.Equal(300L, Soft);
            Assert.False(Shown("UICore/DailyBonus"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DailyBonusComesBackOnlyOnANewDay()
        {
            var save = GameRunner.Boot();
            GameRunner.Click("UICore/DailyBonus/CollectButton");
            GameRunner.Run(1.5f);
            GameRunner.Click("UICore/DailyBonus/CloseButton");
            GameRunner.Run(1f);

            GameRunner.Boot(save);
            // The same save on the same day shows no bonus.
            Assert.False(Shown("UICore/DailyBonus"));

            var taken = Core.Player.Timers.takenDailyRewards;
            // DayId joins the year, month and day of year as digits, so month 3 with day 64
            // appends 3 and then 64; swapping today's entry for yesterday's makes the bonus look
            // last taken a day ago.
            taken[taken.IndexOf(DayId(DateTime.Now))] = DayId(DateTime.Now.AddDays(-1));
            // CallOnChanged stores the edited timers, and the run lets that happen before the
            // reboot.
            Core.Player.CallOnChanged();
            GameRunner.Run(1f);

            GameRunner.Boot(save);
            Assert.True(Shown("UICore/DailyBonus/Days/Day1/Taken"));
            GameRunner.Click("UICore/DailyBonus/CollectButton");
            GameRunner.Run(0.5f);
            // Day one shows as taken, and today's collect pays day two's 200 on top of the 100
            // already held.
            Assert.Equal(300L, Soft);
        }

        // Finishes and collects every quest of the day, so all five star chests are reached.
        private static void CompleteTodaysQuests()
        {
            foreach (var quest in Core.Player.QuestsProgress.quests)
            {
                // Each count is set straight to its target from the game data, and the quests
                // screen reads it when it opens, so no match is played.
                quest.num = Core.GameData.GetDailyQuest(quest.qid).targetNumber;
                quest.tkn = 1;
            }
        }

        private static void OpenFirstQuestChest()
        {
            GameRunner.Boot();
            GameRunner.Run(1.5f);
            CompleteTodaysQuests();
            GameRunner.Click("UICore/Lobby/QuestsButton");
            GameRunner.Click("UICore/Quests/Chests/Chest1");
            // The case is opened but its Ok is not yet pressed, so the callers see the reward
            // before it is paid.
            GameRunner.Click("UICore/OpenCase/OpenButton");
        }

        [Fact]
        public void QuestChestOpensACaseThatPaysOnceOnOk()
        {
            OpenFirstQuestChest();
            var before = Wealth;

            // The win is paid only on Ok.
            GameRunner.Click("UICore/OpenCase/OkButton");
            GameRunner.Run(1f);

            Assert.False(Shown("UICore/OpenCase"));
            Assert.True(Wealth > before);
            var after = Wealth;
            // The chest is spent, so clicking it again opens no case and pays nothing.
            GameRunner.Click("UICore/Quests/Chests/Chest1");
            Assert.False(Shown("UICore/OpenCase"));
            Assert.Equal(after, Wealth);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnAdOpensOneMoreCase()
        {
            OpenFirstQuestChest();
            var before = Wealth;

            GameRunner.Click("UICore/OpenCase/OpenMoreButton");
            // OpenMore pays the open case at once, before its ad runs.
            Assert.True(Wealth > before);
            var afterFirst = Wealth;
            GameRunner.Run(2f);

            Assert.True(Shown("UICore/OpenCase"));
            // The extra case is offered only once, so the button is gone for the second case.
            Assert.False(Shown("UICore/OpenCase/OpenMoreButton"));
            GameRunner.Click("UICore/OpenCase/OpenButton");
            GameRunner.Click("UICore/OpenCase/OkButton");
            GameRunner.Run(0.5f);
            Assert.True(Wealth > afterFirst);
            Assert.Empty(Engine.Errors);
        }

        /// <summary>Watches the bank's free coins ad, each after the long wait, and names the network that showed each.</summary>
        private static List<string> WatchFreeCoinsAds(int count)
        {
            var sources = new List<string>();
            // Each view is logged by whichever event fires: AdMob's opening event or the Unity Ads
            // shown callback.
            RewardBasedVideoAd.Instance.OnAdOpening += (sender, args) => sources.Add("admob");
            Core.UnityAds.onShown += () => sources.Add("unity");
            var timers = Core.Player.Timers;

            for (int i = 0; i < count; i++)
            {
                // A zero timer means no coins ad has been watched yet, so the first view needs no
                // backdating; later views jump past advSoftBigPeriod so that any wait is over.
                if (timers.freeSoftPickup > 0)
                {
                    timers.freeSoftPickup = SecondsAgo(timers.freeSoftPickup, Core.GameData.CaseSettings.advSoftBigPeriod);
                    ReopenBank();
                }
                WatchAdFor("UICore/Bank/FreeCoinsButton");
            }
            return sources;
        }

        [Fact]
        public void RewardedAdsRotateFromAdMobToUnityAsTheAdsConfigSays()
        {
            var save = BootToBank();
            var sources = WatchFreeCoinsAds(3);

            // The third view handed over to Unity Ads, and a restart goes on from there.
            BootToBank(save);
            sources.AddRange(WatchFreeCoinsAds(3));

            Assert.Equal(new[] { "admob", "admob", "admob", "unity", "unity", "admob" }, sources);
            // Six views at 20 coins give 120, so the restart keeps the balance as well as the
            // network rotation.
            Assert.Equal(120L, Soft);
        }

        [Fact]
        public void AnAdsConfigWithoutTheCurrentNetworkHandsOverToItsFirst()
        {
            BootToBank();
            // The raw ads config is replaced mid-session; the first view still comes from AdMob,
            // and the views after it come from Unity.
            Core.RemoteSettings.AdsConfigRaw = "1,1";

            Assert.Equal(new[] { "admob", "unity", "unity" }, WatchFreeCoinsAds(3));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AdPressedBeforeAnyIsReadyWaitsBehindTheLoadingScreen()
        {
            GameRunner.Boot();
            GameRunner.Click("UICore/Lobby/BankButton");
            // There is no run after boot, so no ad has loaded yet.
            GameRunner.Click("UICore/Bank/FreeCoinsButton");

            Assert.True(Shown("UICore/AdsLoading"));
            // The loading screen holds until an ad plays and pays its 20 coins, bounded at 3 s.
            Assert.True(GameRunner.RunUntil(() => Soft == 20, 3f));
            Assert.False(Shown("UICore/AdsLoading"));
        }
    }
}
