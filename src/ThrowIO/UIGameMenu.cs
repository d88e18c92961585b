/*
 * In-game pause menu. Settings and continue switch the UI state, and a click on the background
 * acts as continue. Quit asks for confirmation with a localized message; on yes the menu hides and
 * the local character, if any, gets Suicide called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
	public class UIGameMenu : UIBase {

		[SerializeField]
		private Button btnSettings;
		[SerializeField]
        private Button btnQuit;
        [SerializeField]
        private Button btnContinue;

        [SerializeField]
        private Button btnBackground;

		protected override void Awake () {
			base.Awake ();
			this.btnSettings.onClick.AddListener (this.onClickSettings);
			this.btnQuit.onClick.AddListener (this.onClickQuit);
			this.btnContinue.onClick.AddListener (this.onClickContinue);

            this.btnBackground.onClick.AddListener ( this.onClickContinue );
		}

		void onClickSettings () {
			Core.UI.SetState (UIState.GameSettings);
		}

		void onClickQuit () {
			Core.UI.confirm.Confirm (
				Core.Localization.Get ( "leave_game_confirm" ),
				onConfirmYes,
				onConfirmNo
			);
		}

		/// <summary>
		/// Declining leaves the menu as it is.
		/// </summary>
		private void onConfirmNo () {
		}

		void onConfirmYes () {
			Hide ();
			if ( GameCore.Me != null ) {
				GameCore.Me.Suicide ();
			}
		}

		void onClickContinue () {
			Core.UI.SetState( UIState.Game );
		}
	}
}
