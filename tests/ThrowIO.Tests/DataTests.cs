/*
 * Boots the game and checks the data that the preload read, through the same accessors the game
 * itself calls: localization keys for kill effects, the experience table, daily quest packs and
 * the weighted daily case table. After Boot the tests write Core's player state directly. They
 * rely on GameRunner resetting all statics on each boot, so one test's changes never reach the
 * next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ThrowIO.Tests
{
    // The shipped data files, read through the same calls the preload makes.
    public class DataTests
    {
        [Fact]
        public void EveryKillEffectHasATranslation()
        {
            GameRunner.Boot();

            // Each EffectType value must map, through KillEffects.GetKey, to a key that
            // localization holds. A new enum value without a translation fails here.
            foreach (EffectType effect in Enum.GetValues(typeof(EffectType)))
                Assert.True(Core.Localization.Has(Core.GameSettings.KillEffects.GetKey(effect)));
        }

        [Fact]
        public void ExperienceCarriesOverLevels()
        {
            GameRunner.Boot();
            var levels = Core.GameData.Levels;
            Core.Player.Balance.Level = 0;
            Core.Player.Balance.Exp = 0;

            // Worked case: with GetExpForLevel(1)=100 and GetExpForLevel(2)=150, adding 257 from
            // level 0 spends 100 to reach level 1 and 150 to reach level 2, leaving 7. The surplus
            // must carry over rather than being dropped on level-up.
            Core.Player.AddExp(levels.GetExpForLevel(1) + levels.GetExpForLevel(2) + 7);

            Assert.Equal(2, (int)Core.Player.Balance.Level);
            Assert.Equal(7, (int)Core.Player.Balance.Exp);
            // A level past the end of the table must give the table's last cost instead of
            // throwing.
            Assert.Equal(levels.expForLevel.Last(), levels.GetExpForLevel(10000));
        }

        /// <summary>
        /// A pack must total 200 progress points, use each quest type at most once, and have counts
        /// of 50-, 40- and 30-point quests that equal one of the given sets. For example, {1,3,1}
        /// gives 50+120+30 = 200.
        /// </summary>
        private static void AssertPackFillsASet(QuestsProgress progress, params int[][] sets)
        {
            var quests = progress.quests.Select(q => Core.GameData.GetDailyQuest(q.qid)).ToList();
            Assert.Equal(200, quests.Sum(q => q.progressPoints));
            Assert.Equal(quests.Count, quests.Select(q => q.questType).Distinct().Count());
            var counts = new[] { 50, 40, 30 }.Select(p => quests.Count(q => q.progressPoints == p)).ToArray();
            Assert.Contains(sets, s => s.SequenceEqual(counts));
        }

        [Fact]
        public void DailyQuestPacksFollowTheGameRules()
        {
            GameRunner.Boot();
            var progress = Core.Player.QuestsProgress;

            // A new player's first pack is always the fourth set.
            AssertPackFillsASet(progress, new[] { 1, 3, 1 });

            Core.Player.Balance.Level = 12;
            for (int i = 0; i < 20; i++)
            {
                // Moving startTime back by one full refresh period makes the current pack due.
                // Each of the 20 passes should therefore replace it and count one day, which gives
                // the 20 checked below.
                progress.startTime = Core.Time.serverTime.AddHours(-QuestsManager.QuestRefreshHours).Ticks;
                Core.Quests.UpdateDailyQuests(progress);
                AssertPackFillsASet(progress, new[] { 0, 2, 4 }, new[] { 1, 0, 5 }, new[] { 2, 1, 2 }, new[] { 1, 3, 1 });
            }
            Assert.Equal(20, progress.daysComplete);
        }

        [Fact]
        public void CaseRewardsAreDrawnByWeight()
        {
            GameRunner.Boot();
            var table = Core.GameData.CaseSettings.DailyCaseRewards;
            // Only the ratio of each weight to this total matters for the expected draw counts.
            var total = table.Sum(r => r.Weight);
            var drawn = new Dictionary<CaseReward, int>();
            const int draws = 4000;

            for (int i = 0; i < draws; i++)
            {
                var entry = Core.GameData.CaseSettings.GetDailyCaseReward();
                drawn[entry] = drawn.TryGetValue(entry, out var n) ? n + 1 : 1;
                var reward = entry.InitializeReward();
                Assert.Equal(entry.type, reward.type);
                if (entry.ValueMax > entry.ValueMin)
                {
                    // When the range is not fixed, the number must lie between ValueMin - Round
                    // and ValueMax - 1, and it must be a multiple of Round whenever Round is
                    // positive.
                    Assert.InRange(reward.number, entry.ValueMin - entry.Round, entry.ValueMax - 1);
                    if (entry.Round > 0) Assert.Equal(0, reward.number % entry.Round);
                }
            }

            // Each entry's count must fall within 20% of its share. For example, weight 1 out of a
            // total of 4 expects 1000 of the 4000 draws, so any count from 800 to 1200 passes.
            foreach (var entry in table)
                Assert.InRange(drawn.TryGetValue(entry, out var n) ? n : 0, draws * entry.Weight / total * 0.8, draws * entry.Weight / total * 1.2);
        }
    }
}
