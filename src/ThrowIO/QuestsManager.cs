/*
 * Builds and tracks the player's daily quest pack. UpdateDailyQuests replaces the pack when it is
 * empty or at least eight hours old, drawing quests through getRandomPack, then refreshes each
 * quest's type and target from game data. Gameplay code reports progress through the Trigger
 * overloads, and HasActions tells whether any reward is ready to claim. Most state lives in
 * Core.Player.QuestsProgress, though UpdateDailyQuests works on the progress object it is given.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.Storage;
using System.Linq;

namespace ThrowIO
{
    public class QuestsManager : MonoBehaviour
    {
        public const float QuestRefreshHours = 8;

        /// <summary>
        /// Each set maps a quest point value to how many quests of that value a pack may hold;
        /// every set's caps add up to 200, e.g. set 0 allows two 40s and four 30s, 80 plus 120.
        /// </summary>
        private List<Dictionary<int, int>> setsTypes = new List<Dictionary<int, int>>()
        {
            new Dictionary<int, int>{ { 50, 0 }, { 40, 2 }, { 30, 4 } },
            new Dictionary<int, int>{ { 50, 1 }, { 40, 0 }, { 30, 5 } },
            new Dictionary<int, int>{ { 50, 2 }, { 40, 1 }, { 30, 2 } },
            new Dictionary<int, int>{ { 50, 1 }, { 40, 3 }, { 30, 1 } }
        };

        public bool HasActions
        {
            get
            {
                // First check: any finished quest whose tkn is still 0.
                foreach (var quest in Core.Player.QuestsProgress.quests)
                {
                    if (quest.IsDone() && quest.tkn == 0)
                    {
                        return true;
                    }
                }

                var progress = Core.Player.QuestsProgress.Progress();
                // Then the five progress milestones, spaced evenly: a total of 500 puts them at
                // 100, 200, 300, 400 and 500, and one reached but missing from takenCases counts.
                var stepProgress = Core.Player.QuestsProgress.TotalProgress() / 5;

                for (int i = 0; i < 5; i++)
                {
                    var needProgress = (i + 1) * stepProgress;
                    var taken = Core.Player.QuestsProgress.takenCases.Contains(i);

                    if (needProgress <= progress && !taken)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public void UpdateDailyQuests(QuestsProgress progress)
        {
            // Without an initialized clock the pack's age can't be judged, so nothing changes.
            if (!Core.Time.Initialized)
            {
                Debug.LogWarning("time is not initialized");
                return;
            }

            var packAge = Core.Time.serverTime - new System.DateTime(progress.startTime, System.DateTimeKind.Utc);

            // daysComplete rises only when an existing pack is replaced, so the very first pack
            // leaves it at 0, which getRandomPack uses to pick the beginner set.
            if (progress.quests.Count == 0 || packAge.TotalHours >= QuestRefreshHours)
            {
                if (progress.quests.Count > 0)
                    progress.daysComplete++;

                if (progress.quests == null)
                    progress.quests = new List<QuestProgress>();
                else
                    progress.quests.Clear();

                if (progress.takenCases == null)
                    progress.takenCases = new List<int>();
                else
                    progress.takenCases.Clear();

                progress.startTime = Core.Time.serverTime.Ticks;

                var pack = getRandomPack(progress.daysComplete == 0);
    
                foreach (var questId in pack)
                {
                    QuestProgress quest = new QuestProgress();
                    quest.qid = questId;
                    quest.num = 0;
                    quest.tkn = 0;
                    progress.quests.Add(quest);
                }
            }

            // Type and target are looked up from game data on every call, not only when a new pack
            // is made.
            foreach (var quest in progress.quests)
            {
                int questId = quest.qid;
                quest.questType = Core.GameData.GetDailyQuest(questId).questType;
                quest.targetNumber = Core.GameData.GetDailyQuest(questId).targetNumber;
            }

            Core.Player.CallOnChanged();
        }

        private List<int> getRandomPack(bool firstPack)
        {
            int maxPoints = 200;
            int currentPoints = 0;
            List<int> pack = new List<int>();
            List<QuestType> typesInPack = new List<QuestType>();
            var level = (int)Core.Player.Balance.Level;

            // Random.Range's upper bound is exclusive: levels up to 3 choose among sets 0 and 1, 4
            // to 8 add set 2, and above 8 any of the four.
            var setCount = 2;

            if (level > 3) setCount = 3;
            if (level > 8) setCount = 4;

            Dictionary<int, int> setCounter = new Dictionary<int, int>() { { 50, 0 }, { 40, 0 }, { 30, 0 } };
            var setIndex = Random.Range(0, setCount);

            var set = setsTypes[setIndex];

            // Players on their first pack or at level 0 always get set 3 and are filtered as level
            // 0.
            if(Core.Player.QuestsProgress.daysComplete == 0 || level == 0)
            {
                set = setsTypes[3];
                level = 0;
            }

            List<DailyQuestData> availableQuests = new List<DailyQuestData>();

            // Since each set's caps total exactly 200, the loop ends only once every cap is
            // filled; set 3 yields one 50, three 40s and one 30.
            while (currentPoints < maxPoints)
            {
                getAvailableQuests(availableQuests, set, setCounter, typesInPack, level);
                var randomIndex = Random.Range(0, availableQuests.Count);
                var quest = availableQuests[randomIndex];
                pack.Add(quest.id);
                typesInPack.Add(quest.questType);
                setCounter[quest.progressPoints]++;
                currentPoints += quest.progressPoints;
            }

            return pack;
        }

        private void getAvailableQuests(List<DailyQuestData> quests, Dictionary<int, int> setType, Dictionary<int, int> setCounter, List<QuestType> typesInPack, int level)
        {
            quests.Clear();

            foreach (var dailyQuestData in Core.GameData.DailyQuestsData.QuestsDaily)
            {
                // Candidates must fit the level window, still have room under their point value's
                // cap, and have a type not yet in the pack, so no two quests in a pack share a
                // type.
                if (dailyQuestData.minLevel <= level)
                {
                    if (dailyQuestData.maxLevel == 1000 || dailyQuestData.maxLevel >= level)
                    {
                        // Point values index both dictionaries, so each quest's progressPoints
                        // must be 50, 40 or 30.
                        if (setCounter[dailyQuestData.progressPoints] < setType[dailyQuestData.progressPoints] && !typesInPack.Contains(dailyQuestData.questType))
                        {
                            quests.Add(dailyQuestData);
                        }
                    }
                }
            }

            // If nothing fits, the level window is dropped and any quest with minLevel up to 8 is
            // allowed, keeping the cap and type rules.
            if (quests.Count == 0)
            {
                foreach (var dailyQuestData in Core.GameData.DailyQuestsData.QuestsDaily)
                {
                    if (dailyQuestData.minLevel <= 8 && setCounter[dailyQuestData.progressPoints] < setType[dailyQuestData.progressPoints] && !typesInPack.Contains(dailyQuestData.questType))
                    {
                        quests.Add(dailyQuestData);
                    }
                }
            }
        }


        public void Trigger(QuestType type, int number)
        {
            foreach (var quest in Core.Player.QuestsProgress.quests)
            {
                if (quest.questType == type)
                {
                    // This type keeps the best, lowest value: 0 means unset, so the first report
                    // is taken and later ones only if smaller.
                    if (type == QuestType.q_kill_in_the_first_n_seconds)
                    {
                        if (quest.num == 0 || quest.num > number)
                        {
                            quest.num = number;
                        }
                    }
                    else
                    {
                        // Other types accumulate and clamp, e.g. 3 plus 5 with a target of 6 gives
                        // 6.
                        quest.num = Mathf.Clamp(quest.num + number, 0, quest.targetNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Counts distinct ids rather than adding number; a repeated id changes nothing.
        /// </summary>
        public void Trigger(QuestType type, int number, int id)
        {
            foreach (var quest in Core.Player.QuestsProgress.quests)
            {
                if (quest.questType == type)
                {
                    if (quest.vals == null)
                        quest.vals = new List<int>();

                    if (!quest.vals.Contains(id))
                    {
                        quest.vals.Add(id);
                        quest.num = Mathf.Clamp(quest.vals.Count, 0, quest.targetNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Quests that must be completed within one match lose partial progress here; finished ones
        /// keep their count.
        /// </summary>
        public void ResetOneGameQuests()
        {
            foreach (var quest in Core.Player.QuestsProgress.quests)
            {
                var type = quest.questType;

                if (type == QuestType.q_reach_level || type == QuestType.q_be_alive_n_seconds)
                {
                    if (!quest.IsDone())
                    {
                        quest.num = 0;
                    }
                }
            }
        }
    }
}
