namespace ThrowIO
{
    /// <summary>
    /// None is 0, the state before the first sync. Sent over the network as a short.
    /// </summary>
    public enum GameState
    {
        None = 0,
        Waiting,
        Game
    }
}
