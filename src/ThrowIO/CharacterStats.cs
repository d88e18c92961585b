/*
 * Holds one player's counters for a match. Score gives 100 points for each kill and each level,
 * and 10 points for each hit and each bottle taken.
 */
namespace ThrowIO
{
    public class CharacterStats
    {
        public float GameTime;
        public string PlayerName;
        public int SkinId;
        public int Kills;
        public int Deaths;
        public int Hits;
        public int Damage;
        public int Level;
        public bool IsMine;
        public float TimeOfLastKill;
        public int TakenBottles;
        public float MetersRun;
        public int BattleRoyalePlace;

        /// <summary>
        /// Worked example: 2 kills, 5 hits, level 3 and 4 bottles give 200 + 50 + 300 + 40 = 590.
        /// </summary>
        public int Score { get { return Kills * 100 + Hits * 10 + Level * 100 + TakenBottles * 10; } }
    }
}
