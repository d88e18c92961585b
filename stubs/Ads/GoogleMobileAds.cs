// Stand-in for AdMob's GoogleMobileAds.Api: ads load a frame after LoadAd; a shown ad opens, rewards and closes on later frames.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        /// <summary>
        /// Does nothing here, unlike the real call, which initializes the SDK.
        /// </summary>
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class RewardBasedVideoAd
    {
        // A new one after Engine.Reset, so handlers of an earlier run are dropped.
        static RewardBasedVideoAd instance = new RewardBasedVideoAd();

        bool loaded;

        static RewardBasedVideoAd()
        {
            Engine.OnReset += () => instance = new RewardBasedVideoAd();
        }

        RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance { get { return instance; } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Loading always succeeds a frame later in this stub, so OnAdFailedToLoad is never raised.
        /// The real ad can fail to load and raise it.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            Engine.Post(() =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // The video plays to its end: opening and started, then rewarded, then closed, each on a later frame.
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Engine.Post(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                Engine.Post(() =>
                {
                    OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                    Engine.Post(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
                });
            });
        }
    }

    public class InterstitialAd
    {
        bool loaded;

        /// <summary>
        /// The ad unit id is ignored here.
        /// </summary>
        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request)
        {
            Engine.Post(() =>
            {
                loaded = true;
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // The ad is shown and closed on a later frame.
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Engine.Post(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
