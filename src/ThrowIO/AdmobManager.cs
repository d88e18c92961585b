using System;
using UnityEngine;

#if !UNITY_WSA
using GoogleMobileAds.Api;
#endif


namespace ThrowIO
{
#if !UNITY_WSA
    public class AdmobManager : MonoBehaviour, IAds
    {
        private bool inited;

        private const string DoubleReward = "YOUR_REWARDED_AD_UNIT_ID";
        private const string SimpleAds = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        private RewardBasedVideoAd doubleRewardVideo;
        private InterstitialAd interstitial;

        private bool watchingVideo;

        bool _videoCompleted;
        bool _videoClosed;

        private float checkAdsTimer;

        private float reloadRewardedVideoTimer;
        private float reloadInstertitialTimer;

        private Action<bool> successCallback;

        public bool IsVideoReady(AdsPlacement placement)
        {
            switch (placement)
            {
                case AdsPlacement.periodic:
                    return SimpleVideoReady();

                case AdsPlacement.rewarded:
                    return DoubleRewardVideoReady();
            }
            return false;
        }
        public void ShowVideo(AdsPlacement placement)
        {
            switch (placement)
            {
                case AdsPlacement.periodic:
                    ShowSimpleAds();
                    break;
                case AdsPlacement.rewarded:
                    ShowDoubleRewardVideo(null);
                    break;
            }
        }
        public void ShowVideo(AdsPlacement placement, Action<bool> callback)
        {
            switch (placement)
            {
                case AdsPlacement.periodic:
                    bool shown = ShowSimpleAds();
                    if (callback != null)
                    {
                        callback(shown);
                    }
                    break;
                case AdsPlacement.rewarded:
                    ShowDoubleRewardVideo(callback);
                    break;
            }
        }

        public void Init()
        {
            MobileAds.Initialize("YOUR_ADMOB_APP_ID");
            doubleRewardVideo = RewardBasedVideoAd.Instance;
            doubleRewardVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            doubleRewardVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            doubleRewardVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            doubleRewardVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            doubleRewardVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            doubleRewardVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            doubleRewardVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
            RequestRewardBasedVideo();


            interstitial = new InterstitialAd(SimpleAds);
            interstitial.OnAdClosed += HandleInterstitialBasedVideoClosed;
            interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
            RequestInterstitialVideo();

            GlobalEvents.onUpdateDelta += onUpdate;
            inited = true;
        }

        private void onUpdate(float deltaTime)
        {
            if (watchingVideo)
            {
                if (_videoCompleted)
                {
                    if (successCallback != null)
                    {
                        successCallback(true);
                        
                    }
                    successCallback = null;

                    Core.Analytics.PlayerEvent("ads_shown");
                    watchingVideo = false;
                    RequestRewardBasedVideo();
                    Core.Analytics.WatchAds("admob", "rewarded", ++AdsManager.sessionWatchNumber, ++AdsManager.dayWatchNumber);
                }

                else if (_videoClosed)
                {
                    if (successCallback != null)
                    {
                        successCallback(false);
                    }
                    successCallback = null;
                    watchingVideo = false;
                    RequestRewardBasedVideo();
                    Core.Analytics.WatchAds("admob", "rewarded", ++AdsManager.sessionWatchNumber, ++AdsManager.dayWatchNumber); 
                }
            }


            checkAdsTimer += deltaTime;
            if (checkAdsTimer > 1f)
            {
                checkAdsTimer = 0;
                if (reloadInstertitialTimer > 0f)
                {
                    reloadInstertitialTimer--;
                    if (reloadInstertitialTimer <= 0)
                    {
                        RequestInterstitialVideo();
                    }

                }

                if (reloadRewardedVideoTimer > 0f)
                {
                    reloadRewardedVideoTimer--;
                    if (reloadRewardedVideoTimer <= 0)
                    {
                        RequestRewardBasedVideo();
                    }
                }
            }
               
        }

        public bool ShowDoubleRewardVideo(Action<bool> successCallback)
        {
            if (inited == false)
                return false;
            if (doubleRewardVideo.IsLoaded())
            {
                this.successCallback = successCallback;
                doubleRewardVideo.Show();
                watchingVideo = true;
                _videoClosed = false;
                _videoCompleted = false;
                return true;
            }
            return false;
        }

        public bool ShowSimpleAds()
        {
            if (inited == false)
                return false;
            if (interstitial.IsLoaded())
            {
                interstitial.Show();
                Core.Analytics.WatchAds("admob", "instertitial", ++  AdsManager.sessionWatchNumber , ++AdsManager.dayWatchNumber );
                return true;
            }
            return false;
        }

        public bool DoubleRewardVideoReady()
        {
            if (inited == false)
                return false;
            return doubleRewardVideo.IsLoaded();
        }
        public bool SimpleVideoReady()
        {
            if (inited == false)
                return false;
            return interstitial.IsLoaded();
        }

        private void RequestInterstitialVideo()
        {
            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);
        }

        private void HandleInterstitialBasedVideoClosed(object sender, EventArgs e)
        {
            RequestInterstitialVideo();
        }
        private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            reloadInstertitialTimer = 5;
        }

        //VIDEO-------------
        private void RequestRewardBasedVideo()
        {
            AdRequest request = new AdRequest.Builder().Build();
            doubleRewardVideo.LoadAd(request, DoubleReward);
        }

        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            print("HandleRewardBasedVideoLoaded event received");
        }

        public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
            reloadRewardedVideoTimer = 5;
        }

        public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            print("HandleRewardBasedVideoOpened event received");
        }

        public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            print("HandleRewardBasedVideoStarted event received");
        }

        public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            print("HandleRewardBasedVideoClosed event received");
            _videoClosed = true;
        }

        public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
        {
            _videoCompleted = true;

        }

        public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {
            print("HandleRewardBasedVideoLeftApplication event received");
        }

      



    }

#else
    public class AdmobManager : MonoBehaviour
    {
        public void Init()
        {

        }
    }
#endif
}
