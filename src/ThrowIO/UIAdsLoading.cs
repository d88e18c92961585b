/*
 * Plays a video ad for a placement and shows this loading panel while the video is not ready. A
 * request is dropped while the panel is up or within half a second of the previous one. Otherwise
 * a ready video plays at once, and an unready one opens the panel so that Update can poll until
 * the video is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ThrowIO {
    public class UIAdsLoading : UIBase {

        private AdsPlacement placement;
        private Action<bool> callback;
        private const float REQUEST_TIMEOUT = 0.5f;
        private float timeOfPrevRequest;

        public void ShowAds(AdsPlacement placement) {
            this.ShowAds ( placement, null );
        }

        public void ShowAds( AdsPlacement placement, Action<bool> callback ) {
            if ( Active ) {
                return;
            }
            if ( Time.time - timeOfPrevRequest < REQUEST_TIMEOUT ) {
                return;
            }
            this.callback = callback;
            this.placement = placement;
            timeOfPrevRequest = Time.time;
            if ( Core.Ads.IsVideoReady ( placement ) ) {
                Core.Ads.ShowVideo ( placement, callback );
                return;
            }
            waitTime = 0f;
            checkPeriod = 0f;
            Show ();
        }

        private float waitTime;
        private float checkPeriod;

        void Update () {
            waitTime += Time.deltaTime;
            checkPeriod += Time.deltaTime;
            // Polls readiness every half second; when the video is ready, the panel hides before
            // the video starts with the stored callback.
            if ( checkPeriod > REQUEST_TIMEOUT ) {
                checkPeriod = 0f;

                if ( Core.Ads.IsVideoReady ( placement ) ) {
                    Hide ();
                    Core.Ads.ShowVideo ( placement, callback );
                    return;
                }
            }
        }
    }
}
