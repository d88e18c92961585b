/*
 * Holds the player's two currencies, the no-ads flag, the level and the experience. The serialized
 * fields are anti-cheat obscured types with short names, and readable properties wrap them. The
 * no-ads flag is stored as an int, where 1 means true.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace ThrowIO
{
    [Serializable]
    public class PlayerBalance
    {
        public ObscuredLong sm;
        public ObscuredLong hm;
        public ObscuredInt na;
        public ObscuredInt lv;
        public ObscuredInt exp;

        /// <summary>
        /// Any stored value other than 1 reads as false.
        /// </summary>
        public ObscuredBool NoAds { get => (na == 1); set => na = value ? 1 : 0; }
        public ObscuredLong SoftMoney { get => sm; set => sm = value; }
        public ObscuredLong HardMoney { get => hm; set => hm = value; }
        public ObscuredInt Level { get => lv; set => lv = value; }
        public ObscuredInt Exp { get => exp; set => exp = value; }
    }
}
