// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt: an int kept XOR-masked with a crypto key in memory.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Each value keeps the key it was masked with, so default(ObscuredInt) reads 0 and a value
    /// written by JsonUtility (both fields) reads back the same number.
    /// </summary>
    [Serializable]
    public struct ObscuredInt
    {
        private static readonly int cryptoKey = new System.Random().Next(1, int.MaxValue);

        [SerializeField] private int currentCryptoKey;
        [SerializeField] private int hiddenValue;

        private ObscuredInt(int value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = value ^ cryptoKey;
        }

        private int Decrypt()
        {
            return hiddenValue ^ currentCryptoKey;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.Decrypt();
        }

        public static ObscuredInt operator ++(ObscuredInt input)
        {
            return new ObscuredInt(input.Decrypt() + 1);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt other && Decrypt() == other.Decrypt();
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
