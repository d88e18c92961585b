/*
 * Mode selection panel that starts an IO or battle royale game, online or offline, through the
 * lobby. The online choice is stored in player preferences under a fixed key and defaults to
 * online when unset; the toggle both shows it and writes it back. A started flag lets only the
 * first mode click after each Show through. Showing the panel hides the lobby character, and
 * hiding it shows the character again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
	public class UIGameModes : UIBase {

		[SerializeField]
		private Button btnIO;
		[SerializeField]
		private Button btnBattleRoyale;
        [SerializeField]
        private Toggle onlineToggle;

		[SerializeField]
		private Color toggleOnColor;
		[SerializeField]
		private Color toggleOffColor;

		[SerializeField]
		private Text onlineField;
		[SerializeField]
		private Text offlineField;

		[SerializeField]
		private GameObject onlineOnToggle;

		private bool started;

		private bool isOnline {
			get {
				return PlayerPrefs.GetInt ( "wuryebxew7t285b674rtvctew", 1 ) == 1;
			}
			set {
				PlayerPrefs.SetInt ( "wuryebxew7t285b674rtvctew", value ? 1 : 0 );
			}
		}

        public void SetOnline ( bool online ) {
			isOnline = online;
		}

		protected override void Awake () {
			base.Awake ();

            this.onlineToggle.onValueChanged.AddListener ( this.onOnlineValueChanged );

			// Setting isOn after the listener is added fires the listener when the value changes,
			// so the labels and the indicator match the stored choice.
			this.onlineToggle.isOn = isOnline;

			this.btnIO.onClick.AddListener ( () => {
				if ( !started ) {
					this.started = true;
					GameCore.TargetGameMode = GameMode.IO;
					// The target mode is set before StartTheGame is called with the stored online
					// flag.
					Core.UI.lobby.StartTheGame ( this.isOnline, false );
					Core.FirstLaunch = false;
				}
			});
			this.btnBattleRoyale.onClick.AddListener ( () => {
				if ( !this.started ) {
					this.started = true;
					GameCore.TargetGameMode = GameMode.BattleRoyale;
					Core.UI.lobby.StartTheGame ( this.isOnline, false );
					Core.FirstLaunch = false;
				}
			});
		}

		private void onOnlineValueChanged( bool value ) {
			this.offlineField.color = value ? this.toggleOffColor : this.toggleOnColor;
			this.onlineField.color = value ? this.toggleOnColor : this.toggleOffColor;
            this.onlineOnToggle.SetActive ( value );
			isOnline = value;
		}

		public override void Show () {
			base.Show ();
			this.onlineToggle.isOn = isOnline;
			this.started = false;

            LobbyCharacterManager.SetActiveLobbyCharacter (false);
		}

		public override void Hide () {
            base.Hide();
            LobbyCharacterManager.SetActiveLobbyCharacter ( true );
		}
	}
}
