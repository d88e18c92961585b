/*
 * End-of-game results panel that lists players by kills, highest first, on each Show; its Next
 * button moves to the rewards state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
	public class UIGameResults : UIBase {

		[SerializeField]
		private Button btnNext;

		[SerializeField]
		private GameResultPlayerItem[] playerItems;

		protected override void Awake () {
			base.Awake ();
			this.btnNext.onClick.AddListener ( this.onClickNext );
		}

		void onClickNext () {
            Core.UI.SetState ( UIState.GameRewards );
		}

		public override void Show () {
			base.Show ();
			this.fillPanel ();
		}

		private void fillPanel () {
			var playersStats = new List<CharacterStats> ( GameCore.PlayersStats.Values );
			playersStats.Sort ( ( CharacterStats x, CharacterStats y ) => {
				return y.Kills.CompareTo ( x.Kills );
			} );
			// Each fixed slot shows the player at its rank, and players beyond the slot count are
			// not shown. Example: 3 players and 5 slots fill slots 0 to 2 and hide slots 3 and 4.
			for ( int i = 0; i < this.playerItems.Length; i++ ) {
                var item = this.playerItems [ i ];
                if ( playersStats.Count > i ) {
					var stat = playersStats [ i ];
					var sprite = Core.GameData.GetIconBySkin(stat.SkinId);
					item.SetActive ( true );
					item.SetPlayerData ( stat.PlayerName, stat.Kills, stat.Deaths, sprite, stat.IsMine );
				} else {
					item.SetActive ( false );
				}
			}
		}
	}
}
