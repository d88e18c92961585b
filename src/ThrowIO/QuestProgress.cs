/*
 * Saved progress of one daily quest: the quest id, a current count, extra values and a taken flag.
 * IsDone compares the count with the quest's target from the game data.
 */
using System.Collections.Generic;

namespace ThrowIO
{
    [System.Serializable]
    public class QuestProgress
    {
        public int qid;
        public int num;
        public List<int> vals;
        public int tkn;

        public QuestType questType { get; set; }
        public int targetNumber { get; set; }

        public bool IsDone()
        {
            var questData = Core.GameData.GetDailyQuest(qid);

     
            // For this type the count must be positive and no more than the target. With target
            // 10, num 7 is done while 0 and 12 are not.
            if (questData.questType == QuestType.q_kill_in_the_first_n_seconds)
            {
                return questData.targetNumber >= num && num>0;
            }


            // Every other type is done once the count reaches the target.
            return questData.targetNumber <= num;
        }



    }
}
