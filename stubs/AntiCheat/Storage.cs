// Stand-in for CodeStage Anti-Cheat Toolkit's CodeStage.AntiCheat.Storage namespace: imported by the game, nothing in it used.
namespace CodeStage.AntiCheat.Storage
{
    /// <summary>
    /// Placeholder: a namespace exists only when a type is declared in it, and QuestsManager.cs
    /// imports this one without using anything from it.
    /// </summary>
    internal static class StoragePlaceholder
    {
    }
}
