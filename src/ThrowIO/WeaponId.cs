namespace ThrowIO
{
    /// <summary>
    /// Weapon ids the leaderboard statistics skip. Plain ints, since they are compared with
    /// ObscuredInt ids.
    /// </summary>
    public static class WeaponId
    {
        public const int Claw = 41;
        public const int Spicy = 42;
    }
}
