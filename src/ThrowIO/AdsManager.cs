/*
 * Decides which ad network shows each ad and keeps watch counters. Periodic ads try Unity Ads
 * before AdMob. Rewarded videos rotate: recreateOrder turns the remote config string into an order
 * of source ids and a target view count per id. Each rewarded request shows from the current
 * source and bumps a persisted count, and updateCurrentSource steps to the next id once that count
 * passes its target. The source and its count live in PlayerPrefs, so the rotation carries across
 * launches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace ThrowIO
{
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// The network that rewarded requests try first; set in Start from the persisted source and
        /// afterwards only by updateCurrentSource.
        /// </summary>
        private IAds currentRewarded;
        /// <summary>
        /// Maps a source id to the number of views it keeps before rotating; rebuilt only by
        /// recreateOrder.
        /// </summary>
        private Dictionary<int, int> sourcesTargetNumbers;
        /// <summary>
        /// Source ids in config order; the rotation wraps from the last id back to index 0.
        /// </summary>
        private List<int> sourcesOrder;

        /// <summary>
        /// Held in memory only, so it restarts at 0 each launch; the network managers pre-increment
        /// it on each reported watch.
        /// </summary>
        public static int sessionWatchNumber { get; set; }
        static int _lastSaveDayId
        {
            get { return PlayerPrefs.GetInt("exdxwq6drevxeeeee", 0); }
            set { PlayerPrefs.SetInt("exdxwq6drevxeeeee", value); }
        }

        static int _dayWatchNumber
        {
            get { return PlayerPrefs.GetInt("mvty34c87rtcb34sss343", 0); }
            set { PlayerPrefs.SetInt("mvty34c87rtcb34sss343", value); }
        }

        /// <summary>
        /// A read on a new day (stored id differs from Core.Time.DayUniqId) first writes 0 through
        /// the setter, and every write stamps today's id, so ++dayWatchNumber on a day's first
        /// watch yields 1.
        /// </summary>
        public static int dayWatchNumber
        {
            get
            {
                if (_lastSaveDayId != Core.Time.DayUniqId)
                {
                    dayWatchNumber = 0;
                }
                return _dayWatchNumber;

            }
            set
            {
                _dayWatchNumber = value;
                _lastSaveDayId = Core.Time.DayUniqId;
            }
        }

        /// <summary>
        /// Views of the current rewarded source since it became current; reset to 0 on each switch.
        /// </summary>
        private int currentRewardedShowsNumber
        {
            get { return PlayerPrefs.GetInt("metv8y3498ctyb3rt74cb3", 0); }
            set { PlayerPrefs.SetInt("metv8y3498ctyb3rt74cb3", value); }
        }

        /// <summary>
        /// Persisted rewarded source id, AdMob when nothing is stored.
        /// </summary>
        private int currentSource
        {
            get { return PlayerPrefs.GetInt("79un06798um98yb3rt74cb3", (int)AdsSource.admob); }
            set { PlayerPrefs.SetInt("79un06798um98yb3rt74cb3", value); }
        }

        private void Awake()
        {
            // This must run before any ShowVideo call, since updateCurrentSource reads
            // sourcesTargetNumbers.
            recreateOrder();

            // If the settings manager has not set its config yet, AdsConfigRaw is null, Split
            // throws and recreateOrder takes its fallback; a later assignment raises this event
            // and rebuilds the tables.
            Core.RemoteSettings.OnAdsConfigRawChanged += onSettingsChanged;
        }

        private void onSettingsChanged()
        {
            recreateOrder();
        }

        /// <summary>
        /// Reads the config as pairs, id then target: "2,2,1,1" gives order [2, 1], with id 2
        /// keeping 2 views and id 1 keeping 1. Any exception swaps both tables for the AdMob 2,
        /// Unity 1 fallback and drops pairs already added. Causes include a non-number, an odd
        /// count that sends i + 1 past the end, or a repeated id rejected by Dictionary.Add.
        /// </summary>
        private void recreateOrder()
        {
            sourcesOrder = new List<int>();
            try
            {   
                sourcesTargetNumbers = new Dictionary<int, int>();

                var sources = Core.RemoteSettings.AdsConfigRaw.Split(',');

                var sourcesInt = new int[sources.Length];
                for (int i = 0; i < sources.Length; i++)
                {
                    sourcesInt[i] = int.Parse(sources[i]);
                }

                for (int i = 0; i < sourcesInt.Length; i += 2)
                {
                    sourcesTargetNumbers.Add(sourcesInt[i], sourcesInt[i + 1]);
                    sourcesOrder.Add(sourcesInt[i]);
                }

            }
            catch (Exception)
            {
                sourcesTargetNumbers = new Dictionary<int, int>() { { (int)AdsSource.admob, 2 }, {(int)AdsSource.unity,1 } };

                sourcesOrder = new List<int>() { (int)AdsSource.admob, (int)AdsSource.unity };
            }
        }

        private void Start()
        {
            // Any stored id other than AdMob selects Unity Ads.
            if (currentSource == (int)AdsSource.admob)
            {
                currentRewarded = Core.Admob;
            }
            else
            {
                currentRewarded = Core.UnityAds;
            }


        }

        public void ShowVideo(AdsPlacement placement)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                return;
            }

            switch (placement)
            {
                case AdsPlacement.periodic:
                    if (Core.UnityAds.IsVideoReady(placement))
                    {
                        Core.UnityAds.ShowVideo(placement);
                    }
                    else if (Core.Admob.IsVideoReady(placement))
                    {
                        Core.Admob.ShowVideo(placement);
                    }
                    break;

                // Only a view from currentRewarded is counted; a fallback view is not, and
                // updateCurrentSource runs either way, even when no network was ready.
                case AdsPlacement.rewarded:
                    if (currentRewarded.IsVideoReady(placement))
                    {
                        currentRewarded.ShowVideo(placement);
                        currentRewardedShowsNumber += 1;
                    }
                    else
                    {
                        showVideoFromFirstReadySource(placement);
                    }
                    updateCurrentSource();
                    break;
            }
        }

        public void ShowVideo(AdsPlacement placement, Action<bool> callback)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                // Invoked without a null check, so callers must pass a callback; in the editor it
                // reports success with no ad shown.
                callback.Invoke(true);
                return;
            }

            switch (placement)
            {
                // If neither network is ready, no branch runs and the callback is never invoked.
                case AdsPlacement.periodic:
                    if (Core.UnityAds.IsVideoReady(placement))
                    {
                        Core.UnityAds.ShowVideo(placement, callback);
                    }
                    else if (Core.Admob.IsVideoReady(placement))
                    {
                        Core.Admob.ShowVideo(placement, callback);
                    }
                    break;

                case AdsPlacement.rewarded:
                    if (currentRewarded.IsVideoReady(placement))
                    {
                        currentRewarded.ShowVideo(placement, callback);
                        currentRewardedShowsNumber += 1;
                    }
                    else
                    {
                        showVideoFromFirstReadySource(placement, callback);
                    }
                    updateCurrentSource();
                    break;
            }
        }

        private void updateCurrentSource()
        {
            int sourceId = (int)AdsSource.unity;
            // The id comes from currentRewarded's runtime type; the Unity default covers any other
            // type.
            if (currentRewarded is AdmobManager)
            {
                sourceId = (int)AdsSource.admob;
            }
            else if (currentRewarded is UnityAdsManager)
            {
                sourceId = (int)AdsSource.unity;
            }

            // The count is compared with ">" rather than ">=", so a target of 2 gives three views
            // in a row before switching. For example, with "2,2,1,1" and AdMob current, the count
            // reaches 3 on the third view, and only then does Unity Ads take over and the count
            // reset to 0. A source that the config does not list hands over to its first id.
            int targetNumber;
            if (!sourcesTargetNumbers.TryGetValue(sourceId, out targetNumber) || currentRewardedShowsNumber > targetNumber)
            {
                var currentIndex = sourcesOrder.IndexOf(sourceId);
                currentIndex++;
                if (currentIndex >= sourcesOrder.Count)
                {
                    currentIndex = 0;
                }

                switch (sourcesOrder[currentIndex])
                {
                    case (int)AdsSource.unity: currentRewarded = Core.UnityAds; break;
                    case (int)AdsSource.admob: currentRewarded = Core.Admob; break;
                    // A configured id that is neither Unity nor AdMob selects AdMob.
                    default:
                        currentRewarded = Core.Admob; break;

                }
                // Persisted so Start resumes this source on the next launch.
                currentSource = currentRewarded is AdmobManager ? (int)AdsSource.admob : (int)AdsSource.unity;
                currentRewardedShowsNumber = 0;
            }
        }

        private void showVideoFromFirstReadySource(AdsPlacement placement)
        {
            if (Core.UnityAds.IsVideoReady(placement))
            {
                Core.UnityAds.ShowVideo(placement);
                return;
            }

            if (Core.Admob.IsVideoReady(placement))
            {
                Core.Admob.ShowVideo(placement);
                return;
            }
        }
        /// <summary>
        /// Same Unity-then-AdMob order as the overload above; if neither is ready the callback is
        /// dropped uninvoked.
        /// </summary>
        private void showVideoFromFirstReadySource(AdsPlacement placement, Action<bool> callback)
        {
            if (Core.UnityAds.IsVideoReady(placement))
            {
                Core.UnityAds.ShowVideo(placement, callback);
                return;
            }

            if (Core.Admob.IsVideoReady(placement))
            {
                Core.Admob.ShowVideo(placement, callback);
                return;
            }
        }


        /// <summary>
        /// Ignores the rotation: true when either network can show the placement.
        /// </summary>
        public bool IsVideoReady(AdsPlacement placement)
        {
            return Core.UnityAds.IsVideoReady(placement) || Core.Admob.IsVideoReady(placement);
        }

    }
}
