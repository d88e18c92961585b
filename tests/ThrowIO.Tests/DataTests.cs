using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ThrowIO.Tests
{
    // The shipped data files, read through the same calls the preload makes.
    public class DataTests
    {
        [Fact]
        public void DataAssetsLoadAndHoldWhatTheCodeNames()
        {
            GameRunner.Boot();

            Assert.Equal(Quality.Common, Core.GameData.GetSkin(1).quality);
            Assert.Equal(24, Core.WeaponsData.GetWeapon(24).id);
            Assert.NotNull(Core.WeaponsData.GetView(24).prefab);
            foreach (var id in new[] { "noads", "winterpack", "starterpack1", "unlock_skin", "unlock_rare_skin", "unlock_legendary_skin", "unlock_weapon", "unlock_rare_weapon", "unlock_legendary_weapon" })
                Assert.NotEmpty(Core.GameData.GetAppStoreProductById(id).rewards);
            foreach (EffectType effect in Enum.GetValues(typeof(EffectType)))
                Assert.True(Core.Localization.Has(Core.GameSettings.KillEffects.GetKey(effect)));
            Assert.NotEmpty(Core.GameData.BotNames.names);
        }

        [Fact]
        public void ExperienceCarriesOverLevels()
        {
            GameRunner.Boot();
            var levels = Core.GameData.Levels;
            Core.Player.Balance.Level = 0;
            Core.Player.Balance.Exp = 0;

            Core.Player.AddExp(levels.GetExpForLevel(1) + levels.GetExpForLevel(2) + 7);

            Assert.Equal(2, (int)Core.Player.Balance.Level);
            Assert.Equal(7, (int)Core.Player.Balance.Exp);
            Assert.Equal(levels.expForLevel.Last(), levels.GetExpForLevel(10000));
        }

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
                    Assert.InRange(reward.number, entry.ValueMin - entry.Round, entry.ValueMax - 1);
                    if (entry.Round > 0) Assert.Equal(0, reward.number % entry.Round);
                }
            }

            foreach (var entry in table)
                Assert.InRange(drawn.TryGetValue(entry, out var n) ? n : 0, draws * entry.Weight / total * 0.8, draws * entry.Weight / total * 1.2);
        }

        [Fact]
        public void SwitchingLanguageChangesTranslatedTextsAndUnknownKeysShowTheKey()
        {
            GameRunner.Boot();
            GameRunner.Run(0.1f);
            var label = UnityEngine.Object.FindObjectsOfType<TranslateByKey>().First().GetComponent<Text>();
            var english = label.text;

            Core.Localization.SetLanguage(Localization.PseudoLanguage.Russian);

            Assert.NotEqual(english, label.text);
            Assert.Equal("no_such_key", Core.Localization.Get("no_such_key"));
            Core.Localization.SetLanguage(Localization.PseudoLanguage.English);
            Assert.Equal(english, label.text);
        }
    }
}
