namespace ThrowIO
{
    /// <summary>
    /// The "type" of the game_failed analytics event, an int. Kept apart from
    /// Analytics.ConnectFailureReason (2, 3) and the 5 that Character sends.
    /// </summary>
    public static class GameFailType
    {
        public const int not_connected = 1;
    }
}
