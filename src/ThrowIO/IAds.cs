using System;

namespace ThrowIO
{
    /// <summary>
    /// An ads network as AdsManager uses it (AdmobManager, UnityAdsManager).
    /// </summary>
    public interface IAds
    {
        bool IsVideoReady(AdsPlacement placement);
        void ShowVideo(AdsPlacement placement);
        void ShowVideo(AdsPlacement placement, Action<bool> callback);
    }
}
