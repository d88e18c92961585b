/*
 * Shows Unity Ads for the IAds placements and for several extra reward placement ids, and turns
 * each show's result into a callback and analytics. IsVideoReady and ShowVideo map periodic to the
 * "video" placement and rewarded to "rewardedVideo". Every rewarded show goes through showVideo,
 * which saves the caller's callback and has Unity Ads report back to HandleShowResult.
 * Interstitials go through ShowSimpleAd and HandleShowResultSimple, which only record analytics.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace ThrowIO
{
    public class UnityAdsManager : MonoBehaviour, IAds
    {
        const string AndroidGameID = "YOUR_ANDROID_GAME_ID";
        const string IOSGameID = "YOUR_IOS_GAME_ID";

        public event Action onShown;

        /// <summary>
        /// Placement values other than periodic and rewarded report not ready.
        /// </summary>
        public bool IsVideoReady(AdsPlacement placement)
        {
            switch (placement)
            {
                case AdsPlacement.periodic:
                    return IsSimpleReady;

                case AdsPlacement.rewarded:
                    return IsRewardedReady;
            }

            return false;
        }


        public void ShowVideo(AdsPlacement placement)
        {
            switch (placement)
            {
                case AdsPlacement.periodic:
                    ShowSimpleAd();
                    break;

                case AdsPlacement.rewarded:
                    ShowRewardedVideo(null);
                    break;
            }
        }

        public void ShowVideo(AdsPlacement placement, Action<bool> callback)
        {
            switch (placement)
            {
                case AdsPlacement.periodic:
                    // An interstitial answers the callback at once, with whether it was shown.
                    bool shown = IsSimpleReady;
                    ShowSimpleAd();
                    if (callback != null)
                    {
                        callback(shown);
                    }
                    break;

                case AdsPlacement.rewarded:
                    ShowRewardedVideo(callback);
                    break;
            }
        }

        /// <summary>
        /// These properties only query readiness; when one is false, the matching show call does
        /// nothing but write a log line.
        /// </summary>
        public bool IsRewardedReady { get { return Advertisement.IsReady("rewardedVideo"); } }
        public bool IsSimpleReady { get { return Advertisement.IsReady("video"); } }
        public bool IsDoubleChestReady { get { return Advertisement.IsReady("doublechestvideo"); } }
        public bool IsDailyBonusVideoReady { get { return Advertisement.IsReady("rewardedvideodailybonus"); } }

        private string adsType = string.Empty;

        /// <summary>
        /// Holds one pending reward callback; each showVideo call replaces it, so only the latest
        /// show's callback is answered.
        /// </summary>
        private Action<bool> callback;
        public void Init()
        {
            Advertisement.Initialize(AndroidGameID);
        }

        public bool DoubleRewardVideoReady()
        {
            return Advertisement.IsReady("rewardedVideo");
        }

        /// <summary>
        /// ShowRewardedVideo and ShowDoubleRewardVideo both use the "rewardedVideo" placement, the
        /// same one IsRewardedReady checks.
        /// </summary>
        public bool ShowRewardedVideo(Action<bool> successCallback)
        {
            return showVideo("rewardedVideo", successCallback);
        }

        public bool ShowDoubleRewardVideo(Action<bool> successCallback)
        {

            return showVideo("rewardedVideo", successCallback);
        }

        public bool ShowDoubleChestVideo(Action<bool> successCallback)
        {

            return showVideo("doublechestvideo", successCallback);
        }

        public bool ShowDailyRewardVideo(Action<bool> successCallback)
        {
            return showVideo("rewardedvideodailybonus", successCallback);
        }

        public bool FreeCoinsVideoReady()
        {
            return Advertisement.IsReady("rewardedvideofreecoins");
        }


        public bool ShowFreeCoinsVideo(Action<bool> successCallback)
        {
            return showVideo("rewardedvideofreecoins", successCallback);
        }

        /// <summary>
        /// Stores the callback and routes the result to HandleShowResult only when the placement is
        /// ready. Otherwise it returns false without storing or invoking the callback. The callback
        /// may be null.
        /// </summary>
        private bool showVideo(string placementId, Action<bool> successCallback)
        {
            if (Advertisement.IsReady(placementId))
            {
                this.callback = successCallback;
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResult;
                Advertisement.Show(placementId, options);
                return true;
            }
            Debug.Log("revard don't ready " + placementId);
            return false;
        }

        /// <summary>
        /// Unlike showVideo there is no callback: the result goes to HandleShowResultSimple, and
        /// when the placement is not ready only a log line is written.
        /// </summary>
        public void ShowSimpleAd()
        {
            if (Advertisement.IsReady("video"))
            {
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResultSimple;
                Advertisement.Show("video", options);
            }
            else
            {
                Debug.Log("ShowSimpleAd does not ready");
            }
        }

        /// <summary>
        /// Shared by every rewarded placement id, so the analytics label is "rewarded" whichever
        /// placement was shown. Finished and Skipped both count as a watch and pre-increment the
        /// session and day counters; Failed counts nothing. The player event at the end fires for
        /// every result, including Failed.
        /// </summary>
        private void HandleShowResult(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    Debug.Log("The ad was successfully shown.");
                    Core.Analytics.WatchAds("unity","rewarded", ++AdsManager.sessionWatchNumber, ++AdsManager.dayWatchNumber);
                    if (this.callback != null)
                    {
                        // The reward callback gets true only on Finished; a skip or failure gives
                        // false.
                        callback.Invoke(true);
                    }

                    // onShown fires only for a finished view, after the caller's callback.
                    if (onShown != null)
                    {
                        onShown();
                    }

                    break;
                case ShowResult.Skipped:
                    Debug.Log("The ad was skipped before reaching the end.");
                    Core.Analytics.WatchAds("unity", "rewarded", ++AdsManager.sessionWatchNumber, ++AdsManager.dayWatchNumber);
                    if (this.callback != null)
                    {
                        callback.Invoke(false);
                    }
                    break;
                case ShowResult.Failed:
                    Debug.LogError("The ad failed to be shown.");
                    if (this.callback != null)
                    {
                        callback.Invoke(false);
                    }
                    break;
                default:
                    break;
            }
            Core.Analytics.PlayerEvent("ads_shown_rewarded");
        }
        /// <summary>
        /// Same counting as HandleShowResult, for the interstitial placement, with no callback or
        /// onShown.
        /// </summary>
        private void HandleShowResultSimple(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    Debug.Log("The ad was successfully shown.");
                    Core.Analytics.WatchAds("unity","instertitial", ++AdsManager.sessionWatchNumber, ++AdsManager.dayWatchNumber);

                    break;
                case ShowResult.Skipped:
                    Debug.Log("The ad was skipped before reaching the end.");
                    Core.Analytics.WatchAds("unity", "instertitial", ++AdsManager.sessionWatchNumber, ++AdsManager.dayWatchNumber);
                    break;
                case ShowResult.Failed:
                    Debug.LogError("The ad failed to be shown.");

                    break;
                default:
                    
                    break;
            }
            // As in the rewarded handler, this player event is logged for every result, including
            // Failed.
            Core.Analytics.PlayerEvent("ads_shown_simple");
        }



    }
}
