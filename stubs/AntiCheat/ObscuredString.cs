// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredString: only the crypto key setter the game calls at start.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// The game stores no ObscuredString values; it only sets the key (Core.Awake), which is kept.
    /// </summary>
    public sealed class ObscuredString
    {
        private static string cryptoKey = "";

        public static void SetNewCryptoKey(string newKey)
        {
            cryptoKey = newKey;
        }
    }
}
