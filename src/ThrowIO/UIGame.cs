/*
 * In-game HUD with an experience bar and level, reload progress, kill effects and battle royale
 * counters. Init subscribes to player and local-character events, wires the menu button and builds
 * a pool of player labels in advance. GetPlayerUI hands out free labels from that pool and grows
 * the pool when all are busy. onMeUpdated moves the experience subscription as the local character
 * appears or goes away, and OnDestroy removes the Init subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
	public class UIGame : UIBase {

		[SerializeField]
		private Button menuButton;
		[SerializeField]
		private Image expImageFill;
		[SerializeField]
        private Text levelField;

        [SerializeField]
        private Animation killVignette;

        [SerializeField]
        private Image reloadProgressImage;

        [SerializeField]
        private PlayerDataUI playerDataTemplate;

        [SerializeField]
        private KillStrickEffects effects;

        [SerializeField]
        public KillsActionsUI killsActions;

        [SerializeField]
        private InGameLeaderboard leaderboard;

        [SerializeField]
        private GameObject battleRoyaleCotainer;

        [SerializeField]
        private Text aliveField;
        [SerializeField]
        private Text killsField;

        [SerializeField]
        private Animation battleRoyaleCoundown;

        [SerializeField]
        private GameObject battleRoyleStat;

        private List<PlayerDataUI> playerDataUIs;

		public void Init () {
			Core.Player.OnChanged += this.onPlayerDataChanged;
			GameCore.onMeUpdated += this.onMeUpdated;

			this.menuButton.onClick.AddListener ( this.onClickMenu );

            this.initPlayerUIs ();

			this.onPlayerDataChanged ();
		}

        public void UpdateBattleRoyaleNumbers ( int alive, int kills ) {
            this.aliveField.text = alive.ToString ();
            this.killsField.text = kills.ToString ();
        }

		public override void Show () {
			base.Show ();
            // The game mode is read on each Show: the leaderboard appears only outside battle
            // royale, and the countdown and counters appear only inside it.
            this.leaderboard.gameObject.SetActive ( GameCore.GameMode.Type != GameMode.BattleRoyale );
            this.battleRoyaleCoundown.gameObject.SetActive ( GameCore.GameMode.Type == GameMode.BattleRoyale );
            this.battleRoyleStat.SetActive ( GameCore.GameMode.Type == GameMode.BattleRoyale );
		}

        public void BattleRoyaleCountDown () {
            this.battleRoyaleCoundown.Play ( "CountDown" );
        }

        public void BattleRoyaleWait () {
            this.battleRoyaleCoundown.Play ( "CountDownWait" );
        }

        void initPlayerUIs () {
            this.playerDataUIs = new List<PlayerDataUI> ();
            // Ten labels are created in advance, each an inactive copy of the template under the
            // same parent; the template itself is then hidden.
            for ( int i = 0; i < 10; i++ ) {
                PlayerDataUI playerUI = Instantiate<PlayerDataUI> ( this.playerDataTemplate, playerDataTemplate.transform.parent );
                playerUI.transform.localScale = Vector3.one;
                playerDataUIs.Add ( playerUI );
                playerUI.gameObject.SetActive ( false );
            }
            this.playerDataTemplate.gameObject.SetActive ( false );
        }

        public PlayerDataUI GetPlayerUI ( Character forChar ) {
            foreach ( var ui in playerDataUIs ) {
                // Reuses the first label in list order whose isBusy is false.
                if ( !ui.isBusy ) {
                    ui.SetCharacter ( forChar );
                    return ui;
                }
            }
            // When every pooled label is busy, a new copy is made and kept in the pool for later
            // reuse.
            PlayerDataUI newObj = Instantiate<PlayerDataUI> ( this.playerDataTemplate, playerDataTemplate.transform.parent );
            newObj.transform.localScale = Vector3.one;
            playerDataUIs.Add ( newObj );
            newObj.gameObject.SetActive ( false );
            newObj.SetCharacter ( forChar );
            return newObj;
        }

		private void onClickMenu () {
			// The menu opens through the UI manager's state change rather than by showing a panel
			// directly.
			Core.UI.SetState ( UIState.GameMenu );
		}

		protected override void OnDestroy () {
			base.OnDestroy ();
			GameCore.onMeUpdated -= this.onMeUpdated;
			Core.Player.OnChanged -= this.onPlayerDataChanged;
		}

		public void KillVignette () {
            killVignette.Play();
		}

		public void SetReloadProgress ( float val ) {
			reloadProgressImage.fillAmount = val;
		}

		private void onPlayerDataChanged () {
		}

		private void onMeUpdated () {
			if ( GameCore.Me == null ) {
				// When the local character goes away, its experience handler is detached and the
				// reference is cleared.
				if ( character != null ) {
					character.onChangeExp -= this.onExpChanged;
					character = null;
				}
			} else {
				character = GameCore.Me;
				character.onChangeExp += this.onExpChanged;
			}
		}

		private void onExpChanged ( int exp, int targetExp, int level ) {
			// Example: exp 30 of 120 fills a quarter of the bar; level is zero-based, so level 4
			// shows as Level 5.
			this.expImageFill.fillAmount = ( float ) exp / targetExp;
            this.levelField.text = string.Format ("Level {0}", level + 1);
        }

        public void ShowEffect ( EffectType type ) {
            this.effects.ShowEffect ( type );
        }

        private Character character;
	}
}
