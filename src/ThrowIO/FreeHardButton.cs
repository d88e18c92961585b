/*
 * Drives a free hard-currency button that pays out after a rewarded ad and is limited by
 * cooldowns. updateState compares server time with the last pickup stored in the player's timers
 * and the case settings, then setState shows either the active look or a countdown. While counting
 * down, Update refreshes the timer text about once a second and re-checks the state when it
 * reaches zero. A click shows the ad and, if the ad was shown, records the pickup and grants the
 * reward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class FreeHardButton : MonoBehaviour
	{
		private enum ButtonState
		{
			Disabled,
			Active,
			Timer
		}

		[SerializeField]
		private Button btn;

		[SerializeField]
		private CanvasGroup cnvGroup;

		[SerializeField]
		private Image attentionImage;

		[SerializeField]
		private Text timerField;

		[SerializeField]
		private Text freeField;

		[SerializeField]
		private string place;

		private ButtonState state;

		private DateTime timeTarget;

		private float timeFromLastTimerUpdate;

		private bool adsIsRequested;

		/// <summary>
		/// Re-checks the cooldown before answering, so the result is current even while the button
		/// is not enabled.
		/// </summary>
		public bool isActive
		{
			get
			{
				updateState();
				return state == ButtonState.Active;
			}
		}

		private void Awake()
		{
			btn.onClick.AddListener(onClick);
		}

		private void OnEnable()
		{
			// The state is computed only once player data is loaded. Before that, the button keeps
			// whatever state it had.
			if (Core.Player.Initialized)
			{
				updateState();
				adsIsRequested = false;
			}
		}

		private void updateState()
		{
			DateTime lastPickup = new DateTime(Core.Player.Timers.freeHardPickup);
			TimeSpan sinceLastPickup = Core.Time.serverTime - lastPickup;
			bool bigPeriodPassed = sinceLastPickup.TotalSeconds > Core.GameData.CaseSettings.advHardBigPeriod;
			int pickupsCount = Core.Player.Timers.numberOfHardPickups;
			// Once the big period has passed since the last pickup, the counter resets and the
			// button becomes active whatever the count was.
			if (bigPeriodPassed)
			{
				Core.Player.Timers.numberOfHardPickups = 0;
				setState(ButtonState.Active);
				return;
			}
			bool periodPassed = sinceLastPickup.TotalSeconds > Core.GameData.CaseSettings.advHardPeriod;
			bool hasPickupsLeft = pickupsCount < Core.GameData.CaseSettings.advHardNumber;
			// For example, with advHardPeriod 300, advHardNumber 3 and 2 pickups made, the button
			// is active 301 seconds after the last pickup. After the third pickup it waits for the
			// big period instead.
			if (periodPassed && hasPickupsLeft)
			{
				setState(ButtonState.Active);
				return;
			}
			// While pickups remain, the countdown targets the short period after the last pickup;
			// otherwise it targets the big period.
			timeTarget = ((!hasPickupsLeft) ? lastPickup.AddSeconds(Core.GameData.CaseSettings.advHardBigPeriod) : lastPickup.AddSeconds(Core.GameData.CaseSettings.advHardPeriod));
			setState(ButtonState.Timer);
			updateTimer();
		}

		private void setState(ButtonState state)
		{
			this.state = state;
			freeField.gameObject.SetActive(state == ButtonState.Active);
			timerField.gameObject.SetActive(state == ButtonState.Timer);
			attentionImage.gameObject.SetActive(state == ButtonState.Active);
			// Every state except Active, Disabled included, is drawn at 0.6 opacity.
			cnvGroup.alpha = ((state == ButtonState.Active) ? 1f : 0.6f);
		}

		private void updateTimer()
		{
			TimeSpan timeLeft = timeTarget - Core.Time.serverTime;
			// hours is the whole-hour total, so 90 minutes left shows as hours 1, minutes 30,
			// seconds 0. Under an hour, only minutes and seconds are shown.
			int hours = (int)timeLeft.TotalHours;
			int minutes = (int)(timeLeft.TotalMinutes % 60.0);
			int seconds = (int)(timeLeft.TotalSeconds % 60.0);
			if (hours > 0)
			{
				timerField.text = $"{StringsCache.GetNumberWithZero(hours)}h {StringsCache.GetNumberWithZero(minutes)}m {StringsCache.GetNumberWithZero(seconds)}s";
			}
			else
			{
				timerField.text = $"{StringsCache.GetNumberWithZero(minutes)}m {StringsCache.GetNumberWithZero(seconds)}s";
			}
			// When the target time is reached, the state is worked out again, which can switch the
			// button to Active and stop the ticking.
			if (timeLeft.TotalSeconds <= 0.0)
			{
				updateState();
			}
		}

		private void Update()
		{
			if (state == ButtonState.Timer)
			{
				timeFromLastTimerUpdate += Time.deltaTime;
				if (timeFromLastTimerUpdate >= 1f)
				{
					timeFromLastTimerUpdate = 0f;
					updateTimer();
				}
			}
		}

		private void onClick()
		{
			// Setting Disabled and adsIsRequested keeps repeated clicks from opening a second ad
			// before the callback runs.
			if (state == ButtonState.Active && !adsIsRequested)
			{
				state = ButtonState.Disabled;
				adsIsRequested = true;
				Core.UI.loadingAds.ShowAds(AdsPlacement.rewarded, delegate (bool shown)
				{
					if (shown)
					{
						// The counter and timestamp are stored before the reward is taken, so the
						// updateState that follows starts the new cooldown.
						Core.Player.Timers.numberOfHardPickups++;
						Core.Player.Timers.freeHardPickup = Core.Time.serverTime.Ticks;
						Core.GameData.CaseSettings.advHardReward.Take(true);
					}
					updateState();
					adsIsRequested = false;
				});
			}
		}
	}
}
