/*
 * Daily bonus panel that gives one reward per day, then an optional second copy of the same reward
 * after a rewarded ad. Trigger opens the panel only when the time service is ready and today's
 * reward has not been taken. updateUI picks the day from the count of taken rewards. Init must run
 * first to wire both buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ThrowIO {
	public class UIDailyBonus : UIBase {

		[SerializeField]
		private GameObject[] takenObjects;
		[SerializeField]
		private GameObject[] currentObjects;
		[SerializeField]
		private Button collectBtn;
		[SerializeField]
		private Button collectNextDayBtn;
		[SerializeField]
		private Button closeBtn;

		private int currentDayIndex;

		private bool firstRewardTaken;
		private bool secondRewardRequested;

		public void Init () {
			this.collectBtn.onClick.AddListener ( () => {
				if ( this.firstRewardTaken ) {
					return;
				}
				Core.GameData.DailyBonusRewards[ this.currentDayIndex ].Take ( true );
				this.firstRewardTaken = true;
				this.collectBtn.interactable = false;
				Core.Player.Timers.OnDailyRewardTaken ();
                Core.Analytics.DailyBonusEvent ( this.currentDayIndex, Core.Player.Timers.takenDailyRewards.Count );
				// After one second, switches to the ad offer if the time service is ready and
				// closes the panel otherwise; the day check is skipped because the reward was just
				// taken.
				Core.WaitBefore ( 1f, () => {
					if ( this.check ( false ) ) {
						this.showNextDayUI ();
					} else {
						this.Hide ();
					}
				} );
			});
			this.collectNextDayBtn.onClick.AddListener ( () => {
				if ( this.secondRewardRequested ) {
					return;
				}
                Core.UI.loadingAds.ShowAds ( AdsPlacement.rewarded, this.onAdsShown );
				// The flag is set even if the ad never plays, so further clicks are ignored until
				// updateUI resets it.
				this.secondRewardRequested = true;
			});
		}

        void onAdsShown ( bool shown ) {
			if ( shown ) {
				this.collectNextDayBtn.interactable = false;
				// Takes the same day's reward a second time, because currentDayIndex is not
				// recomputed after updateUI.
				Core.GameData.DailyBonusRewards [ this.currentDayIndex ].Take ( true );
				Core.Player.Timers.OnSecondDailyRewardTaken ();

                Core.Analytics.DailyBonusAdvEvent ( this.currentDayIndex, Core.Player.Timers.takenDailyRewards.Count );
				Core.WaitBefore ( 2f, () => {
					if ( this.Active ) {
						this.Hide ();
					}
				} );
			}
        }

		public void Trigger () {
			if ( this.check ( true ) ) {
				this.updateUI ();
				this.Show ();
			}
		}

		private bool check ( bool withDay ) {
			if ( !Core.Time.Initialized ) {
				return false;
			}
			return !withDay || !Core.Player.Timers.IsDailyRewardTakenToday ();
		}

		private void showNextDayUI () {
			this.updateUI ();
			this.closeBtn.gameObject.SetActive ( true );
			this.collectBtn.gameObject.SetActive ( false );
			this.collectNextDayBtn.gameObject.SetActive ( true );
			this.collectNextDayBtn.interactable = true;
		}

		private void updateUI () {
			int length = Core.GameData.DailyBonusRewards.Length;
			// Example: 9 taken rewards with 7 configured days gives index 2, so days 0 and 1 show
			// as taken and day 2 as current.
			this.currentDayIndex = Core.Player.Timers.takenDailyRewards == null ? 0 : Core.Player.Timers.takenDailyRewards.Count % length;
			this.firstRewardTaken = false;
			this.secondRewardRequested = false;
			this.closeBtn.gameObject.SetActive ( false );
			this.collectBtn.gameObject.SetActive ( true );
			this.collectNextDayBtn.gameObject.SetActive ( false );
			this.collectBtn.interactable = true;
			for ( int i = 0; i < length; i++ ) {
				this.takenObjects [ i ].SetActive ( i < this.currentDayIndex );
				this.currentObjects [ i ].SetActive ( i == this.currentDayIndex );
			}
		}
	}
}
