namespace ThrowIO
{
    /// <summary>
    /// IO is 0, the default of GameCore.TargetGameMode. Only IO and BattleRoyale have a mode component;
    /// TDM is named only by Character.AddFakeKill.
    /// </summary>
    public enum GameMode
    {
        IO = 0,
        BattleRoyale,
        TDM
    }
}
