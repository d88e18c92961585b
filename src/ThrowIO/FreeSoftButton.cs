/*
 * Drives a free soft-currency button that grants advSoftReawrd after a rewarded ad. Up to
 * advSoftNumber pickups are allowed, spaced by advSoftPeriod, and the counter resets once
 * advSoftBigPeriod passes. updateState derives Active or Timer from server time and the last
 * pickup stored in the player's timers, and setState switches the visuals. Update ticks the
 * countdown about once a second. The reward amount is rewritten on every state check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
	public class FreeSoftButton : MonoBehaviour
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
		private Text valueField;

		[SerializeField]
		private string place;

		private ButtonState state;

		private DateTime timeTarget;

		private float timeFromLastTimerUpdate;

		/// <summary>
		/// Re-checks the cooldown before answering, so callers get a current value even while the
		/// button is not enabled.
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
			// its previous state.
			if (Core.Player.Initialized)
			{
				updateState();
			}
		}

		private void updateState()
		{
			DateTime lastPickup = new DateTime(Core.Player.Timers.freeSoftPickup);
			TimeSpan sinceLastPickup = Core.Time.serverTime - lastPickup;
			bool bigPeriodPassed = sinceLastPickup.TotalSeconds > Core.GameData.CaseSettings.advSoftBigPeriod;
			int pickupsCount = Core.Player.Timers.numberOfSoftPickups;
			// Writing the amount on every check means a change in the reward's final number shows
			// without re-enabling the button.
			valueField.text = Utils.NumberWithSpacec(Core.GameData.CaseSettings.advSoftReawrd.FinalNumber);
			// Once the big period has passed since the last pickup, the pickup counter resets to
			// zero and the button becomes active regardless of count.
			if (bigPeriodPassed)
			{
				Core.Player.Timers.numberOfSoftPickups = 0;
				setState(ButtonState.Active);
				return;
			}
			bool periodPassed = sinceLastPickup.TotalSeconds > Core.GameData.CaseSettings.advSoftPeriod;
			bool hasPickupsLeft = pickupsCount < Core.GameData.CaseSettings.advSoftNumber;
			// For example, with advSoftPeriod 600, advSoftNumber 2 and one pickup, the button is
			// active 601 seconds later. After the second pickup it waits for the big period.
			if (periodPassed && hasPickupsLeft)
			{
				setState(ButtonState.Active);
				return;
			}
			// While pickups remain, the countdown ends at the short period after the last pickup;
			// otherwise it ends at the big period.
			timeTarget = ((!hasPickupsLeft) ? lastPickup.AddSeconds(Core.GameData.CaseSettings.advSoftBigPeriod) : lastPickup.AddSeconds(Core.GameData.CaseSettings.advSoftPeriod));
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
			// hours is the whole-hour total, so 90 minutes left gives hours 1, minutes 30, seconds
			// 0. Under an hour, the hours part is left out.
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
			// Reaching the target triggers a fresh state check, which can make the button Active
			// and stop the per-second ticking.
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
			// Clicks during the cooldown are ignored, and so are clicks while an ad is open, since
			// the button is Disabled until the ad's result comes.
			if (state == ButtonState.Timer)
			{
				return;
			}
			if (state == ButtonState.Active)
			{
				state = ButtonState.Disabled;
				Core.UI.loadingAds.ShowAds(AdsPlacement.rewarded, delegate (bool shown)
				{
					if (shown)
					{
						// The counter and timestamp are saved at once so the cooldown starts now.
						// The reward itself is granted half a second later through
						// Core.WaitBefore.
						Core.Player.Timers.numberOfSoftPickups++;
						Core.Player.Timers.freeSoftPickup = Core.Time.serverTime.Ticks;
						Core.WaitBefore(0.5f, delegate
						{
							Core.GameData.CaseSettings.advSoftReawrd.Take(true);
						});
					}
					// Runs whether or not the ad was shown, so a failed ad puts the button back to
					// Active or Timer instead of leaving it Disabled.
					updateState();
				});
			}
		}
	}
}
