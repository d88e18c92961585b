/*
 * Vibrates for the given duration, taken as milliseconds in a long.
 */
namespace ThrowIO
{
    public interface IVibrator
    {
        void Vibrate(long milliseconds);
    }
}
