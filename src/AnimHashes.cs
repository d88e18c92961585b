/*
 * Caches Animator parameter IDs, hashed once from their names, so callers pass ints to Animator
 * setters instead of hashing strings on each call.
 */
using UnityEngine;

public class AnimHashes {
    public static readonly int Dead_b           = Animator.StringToHash("Dead");
    public static readonly int Run_b            = Animator.StringToHash("Run");
    public static readonly int SpeedFactor_f    = Animator.StringToHash("SpeedFactor");
    /// <summary>
    /// Here the hashed name keeps its suffix, so the controller parameter must be named with it.
    /// </summary>
    public static readonly int WeaponType_n     = Animator.StringToHash("WeaponType_n");
    public static readonly int Throw_t          = Animator.StringToHash("Throw");
    public static readonly int Victory_t        = Animator.StringToHash("Victory");
    public static readonly int Lobby_b          = Animator.StringToHash("Lobby_b");
}
