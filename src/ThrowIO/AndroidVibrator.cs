/*
 * Vibration back ends behind IVibrator. AndroidVibrator reaches the Android vibrator service
 * through JNI. The iOS and other-platform versions have empty Vibrate bodies, so they do nothing.
 */
using UnityEngine;

namespace ThrowIO
{
    public class AndroidVibrator : IVibrator 
    {
        /// <summary>
        /// These static fields are set up when the type initializes: the UnityPlayer class, its
        /// currentActivity, then that activity's vibrator system service, which both methods reuse.
        /// </summary>
        public static AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        public static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        public static AndroidJavaObject vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator"); 

        public void Vibrate(long milliseconds)
        {
            vibrator.Call("vibrate", milliseconds);
        }

        public void Cancel()
        {
            vibrator.Call("cancel");
        }
    }

    public class IOSVibrator : IVibrator 
    {
        public void Vibrate(long milliseconds)
        {
        }
    }

    public class OtherPlatformsVibrator : IVibrator
    {
        public void Vibrate(long milliseconds)
        {
        }
    }
}
