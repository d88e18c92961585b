/*
 * Effect kinds; Bullseye is 0, the value an unset EffectType holds.
 */
namespace ThrowIO
{
    public enum EffectType
    {
        Bullseye,
        DoubleKill,
        TripleKill,
        MegaKill,
        Butcher
    }
}
