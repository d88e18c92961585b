// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredLong: a long kept XOR-masked with a crypto key in memory.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Each value keeps the key it was masked with, so default(ObscuredLong) reads 0 and a value
    /// written by JsonUtility (both fields) reads back the same number.
    /// </summary>
    [Serializable]
    public struct ObscuredLong
    {
        private static readonly long cryptoKey = new System.Random().Next(1, int.MaxValue);

        [SerializeField] private long currentCryptoKey;
        [SerializeField] private long hiddenValue;

        private ObscuredLong(long value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = value ^ cryptoKey;
        }

        private long Decrypt()
        {
            return hiddenValue ^ currentCryptoKey;
        }

        public static implicit operator ObscuredLong(long value)
        {
            return new ObscuredLong(value);
        }

        public static implicit operator long(ObscuredLong value)
        {
            return value.Decrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredLong other && Decrypt() == other.Decrypt();
        }

        public override int GetHashCode()
        {
            return Decrypt().GetHashCode();
        }

        public override string ToString()
        {
            return Decrypt().ToString();
        }
    }
}
