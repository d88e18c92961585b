// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredBool: a bool kept XOR-masked with a crypto key in memory.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Each value keeps the key it was masked with, so default(ObscuredBool) reads false and a
    /// value written by JsonUtility (both fields) reads back the same.
    /// </summary>
    [Serializable]
    public struct ObscuredBool
    {
        private static readonly int cryptoKey = new System.Random().Next(1, int.MaxValue);

        [SerializeField] private int currentCryptoKey;
        [SerializeField] private int hiddenValue;

        private ObscuredBool(bool value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = (value ? 1 : 0) ^ cryptoKey;
        }

        private bool Decrypt()
        {
            return (hiddenValue ^ currentCryptoKey) != 0;
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return value.Decrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredBool other && Decrypt() == other.Decrypt();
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
