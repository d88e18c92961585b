namespace ThrowIO
{
    /// <summary>
    /// Skin ids the leaderboard statistics skip. Plain ints, since they are compared with
    /// ObscuredInt ids.
    /// </summary>
    public static class SkinId
    {
        public const int Scorch = 25;
    }
}
