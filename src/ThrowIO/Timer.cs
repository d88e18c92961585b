/*
 * Counts down to a target time measured against the server clock and redraws the text about once a
 * second. Init stores the target and the end callback and turns redrawing on; before that,
 * OnEnable and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ThrowIO {
	public class Timer : MonoBehaviour {

        [SerializeField]
        private Text timerField;

        private float timeFromLastTimerUpdate = 0f;
        private bool initialized = false;
        private DateTime targetTime;

        private Action endCallback;

        public void Init ( DateTime targetTime, Action endCallback ) {
            this.targetTime = targetTime;
            this.endCallback = endCallback;
            this.initialized = true;
            updateTimer ();
        }

        void OnEnable() {
            updateTimer ();
        }

        private void Update () {
            if ( !this.initialized ) {
                return;
            }
            this.timeFromLastTimerUpdate += Time.deltaTime;
            // Redraws once a second of frame time has built up; any excess over one second is
            // discarded by resetting to zero.
            if ( this.timeFromLastTimerUpdate >= 1f ) {
                this.timeFromLastTimerUpdate = 0f;
                updateTimer ();
            }
        }

        private void updateTimer () {
            if ( !this.initialized ) {
                return;
            }
            TimeSpan timeLeft = this.targetTime - Core.Time.serverTime;
			int hour = (int)timeLeft.TotalHours;
            // Example: 3725 seconds left gives hour 1, min 2 and sec 5; under an hour, the hours
            // part is left out.
            int min = (int)( timeLeft.TotalMinutes % 60f );
            int sec = (int)( timeLeft.TotalSeconds % 60f );


			if (hour > 0) {

                timerField.text = string.Format ("{0}h {1}m {2}s", StringsCache.GetNumberWithZero(hour), StringsCache.GetNumberWithZero (min), StringsCache.GetNumberWithZero (sec));
			} else {
                timerField.text = string.Format("{0}m {1}s", StringsCache.GetNumberWithZero(min), StringsCache.GetNumberWithZero(sec));
			}

            // Once time is up, the callback runs on this redraw and on every later one.
            if ( timeLeft.TotalSeconds <= 0 && this.endCallback != null ) {
                this.endCallback.Invoke ();
            }
        }
    }
}
