/*
 * The two ad placements that every IAds method takes as its argument.
 */
namespace ThrowIO
{
    public enum AdsPlacement
    {
        rewarded,
        periodic
    }
}
