/*
 * Game mode for IO matches. It only reports its Type and keeps the base behaviour.
 */
namespace ThrowIO
{
    public class GameModeIO : GameModeBase
    {
        public override GameMode Type { get { return GameMode.IO; } }


    }
}
