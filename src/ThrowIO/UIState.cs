/*
 * UI states passed to OnUIStateChanged handlers. Loading is 0, the value an unset UIState field
 * holds.
 */
namespace ThrowIO
{
    public enum UIState
    {
        Loading,
        Lobby,
        Game,
        GameMenu,
        GameSettings,
        GameRewards,
        ConnectingToGame,
        Disconnected,
        SwitchGameMode,
        Weapons,
        Skins,
        Info,
        Player,
        Quests,
        Leaderboards,
        Settings,
        BankHard,
        BankSoft,
        BankFreeItems
    }
}
