/*
 * Daily quest state: the quests, the ids of taken cases, a start time and completion counters.
 * TotalProgress sums the progress points of all quests from the game data. Progress counts only
 * quests that are done and marked taken. Init replaces null lists with empty ones, and the sums
 * iterate quests directly.
 */
using System.Collections.Generic;

namespace ThrowIO
{
    [System.Serializable]
    public class QuestsProgress
    {
        public List<int> takenCases;
        public List<QuestProgress> quests;

        public long startTime;

        public int questsComplete;
        public int daysComplete;

        public int TotalProgress()
        {
            int total = 0;
            foreach (var quest in quests)
            {
                var data = Core.GameData.GetDailyQuest(quest.qid);
                total += data.progressPoints;
            }

            return total;
        }

        public int Progress()
        {
            int total = 0;

            foreach (QuestProgress progress in quests)
            {
                // A done quest with tkn other than 1 adds nothing. With quests worth 10 and 20
                // where only the first is done and taken, the result is 10.
                if (progress.IsDone() && progress.tkn==1)
                {
                    var data = Core.GameData.GetDailyQuest(progress.qid);
                    total += data.progressPoints;
                }
            }

            return total;
        }

        public void Init()
        {
            if (quests == null)
                quests = new List<QuestProgress>();
            if (takenCases == null)
                takenCases = new List<int>();
        }
    }
}
