/*
 * Tracks whether a time source is ready and supplies serverTime and a per-day id. On resume from
 * pause it asks PlayFab for the time when logged in, marks itself initialized on success, stamps
 * the registration time once, and retries every second on failure.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System;

namespace ThrowIO
{
    public class TimeManager : MonoBehaviour
    {
        public bool Initialized;

        private DateTime serverResponseTime;
        private float secondsFromRequest;

        public DateTime serverTime {
            get
            {
                return DateTime.Now;
            }
        }

        public int DayUniqId
        {
            get
            {
                // Digits are joined without padding: year, then month, then day of year.
                return int.Parse(
                    Core.Time.serverTime.Year.ToString() + 
                    Core.Time.serverTime.Month.ToString() + 
                    Core.Time.serverTime.DayOfYear.ToString()
                );
            }
        }

        private void Awake()
        {
            Initialized = false;
        }

        public void Init()
        {
            Initialized = true;
        }

        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                requestTime();
            }
        }

        private void requestTime()
        {
            if (!PlayFabClientAPI.IsClientLoggedIn())
                return;

            PlayFabClientAPI.GetTime(new GetTimeRequest(),
                result =>
                {
                    serverResponseTime = result.Time;
                    secondsFromRequest = 0;

                    Initialized = true;

                    if(Core.Player.Timers.registrationTime == 0)
                    {
                        // Set only while still 0, so the first successful response fixes it.
                        Core.Player.Timers.registrationTime = Core.Time.serverTime.Ticks;
                    }
                },
                error =>
                {
                    Core.WaitBefore(1f, () => requestTime());
                });
        }

        void Update()
        {
            // Unscaled delta keeps counting real seconds even when timeScale is changed or zero.
            secondsFromRequest += UnityEngine.Time.unscaledDeltaTime;
        }
    }
}
