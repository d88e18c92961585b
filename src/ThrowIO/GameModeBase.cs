/*
 * Base component for the game modes. Its Awake fills the battle UI reload bar, and each subclass
 * reports its mode through Type.
 */
using UnityEngine;

namespace ThrowIO
{
    public class GameModeBase : MonoBehaviour
    {
        public virtual GameMode Type { get; }

        protected virtual void Awake()
        {
            Core.UI.battle.SetReloadProgress(1f);
        }
    }
}
