/*
 * Panel whose back button forwards clicks to the UI manager's back action after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIBack : UIBase {

        [SerializeField]
        private Button btnBack;

        protected override void Awake () {
            base.Awake ();
            btnBack.onClick.AddListener ( this.onClickBack );
        }

        private bool blocked = false;

        void onClickBack () {
            if ( this.blocked ) {
                return;
            }
            // Blocks further clicks until the delayed back action has run, so a quick double tap
            // acts only once.
            this.blocked = true;
            Core.WaitBefore ( 0.1f, () => {
                Core.UI.BackAction ();
                this.blocked = false;
            });
        }
 	}
}
