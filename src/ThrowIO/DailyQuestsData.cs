/*
 * Serialized quest definitions: DailyQuestData adds a level range and progress points to the
 * shared QuestData fields, and DailyQuestsPack holds a set of quest ids.
 */
using System;

namespace ThrowIO
{
   [Serializable]
   public class DailyQuestsData
   {
      public DailyQuestData[] QuestsDaily;
   }

   [Serializable]
   public class QuestData
   {
      public int id;
      public QuestType questType;
      public int targetNumber;
      public Reward reward;
   }

   [Serializable]
   public class DailyQuestData : QuestData
   {
      public int minLevel;
      public int maxLevel;
      public int progressPoints;
   }

   [Serializable]
   public class DailyQuestsPack
   {
      public int[] questsIds;
   }
}
