/*
 * Plain-int mirror of PlayerBalance, with the same short field names and the same property
 * mapping, so the same serialized data can be read without obscured types.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace ThrowIO
{
    [Serializable]
    public class PlayerBalanceMigration
    {
        public int sm;
        public int hm;
        public int na;
        public int lv;
        public int exp;
        public bool NoAds { get => na == 1; set => na = value ? 1 : 0; }
        public int SoftMoney { get => sm; set => sm = value; }
        public int HardMoney { get => hm; set => hm = value; }
        public int Level { get => lv; set => lv = value; }
        public int Exp { get => exp; set => exp = value; }
    }
}
