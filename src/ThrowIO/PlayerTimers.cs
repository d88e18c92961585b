/*
 * Saved timestamps and pickup counters stored under short field names with readable properties
 * over them, plus the day ids on which a daily reward was taken. The reward methods append to that
 * list and then raise the player's change event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    [Serializable]
    public class PlayerTimers
    {

        #region accessor
        public long t0;
        public long t1;
        public int h1;
        public long t2;
        public int h2;
        public long t3;
        public int h3;
        public long t4;
        public long t5;

        /// <summary>
        /// JSON stores the short fields. The properties only rename them.
        /// </summary>
        public long registrationTime { get => t0; set => t0 = value; }
        public long freeGeneralCasePickup { get => t1; set => t1 = value; }
        public int numberOfGeneralCasePickups { get => h1; set => h1 = value; }
        public long freeHardPickup { get => t2; set => t2 = value; }
        public int numberOfHardPickups { get => h2; set => h2 = value; }
        public long freeSoftPickup { get => t3; set => t3 = value; }
        public int numberOfSoftPickups { get => h3; set => h3 = value; }
        public long bankCardsUpdate { get => t4; set => t4 = value; }

        public long lastFacebookShare { get => t5; set => t5 = value; }
        public List<long> takenDailyRewards;
        #endregion

        /// <summary>
        /// Appends without checking for duplicates. The today check only needs the id to be
        /// present.
        /// </summary>
        public void OnDailyRewardTaken()
        {
            if (takenDailyRewards == null)
                takenDailyRewards = new List<long>();

            takenDailyRewards.Add(Core.Time.DayUniqId);
            Core.Player.CallOnChanged();
        }

        public void OnSecondDailyRewardTaken()
        {
            if (takenDailyRewards == null)
                takenDailyRewards = new List<long>();

            // Appends the constant 10 instead of the current day id.
            takenDailyRewards.Add(10L);
            Core.Player.CallOnChanged();
        }

        /// <summary>
        /// False when the list is missing or time is not initialized. Otherwise it checks whether
        /// today's DayUniqId is in the list.
        /// </summary>
        public bool IsDailyRewardTakenToday()
        {
            if (takenDailyRewards == null)
                return false;

            if (!Core.Time.Initialized)
                return false;

            return takenDailyRewards.Contains(Core.Time.DayUniqId);
        }
    }
}
