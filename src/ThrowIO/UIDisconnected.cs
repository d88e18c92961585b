/*
 * Disconnected panel whose button asks the core to connect again; showing the panel also retries
 * on its own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIDisconnected : UIBase {

        [SerializeField]
        private Button btnReconnect;

        protected override void Awake () {
            base.Awake ();
            btnReconnect.onClick.AddListener ( this.onClickReconnect );
        }

        long prevAutoReconnectTime = 0L;

        public override void Show () {
            base.Show ();

            // Ticks start at zero, so the first Show always retries; a later Show retries only if
            // more than a minute has passed since the last automatic attempt.
            TimeSpan timeSpan = TimeSpan.FromTicks ( DateTime.Now.Ticks - this.prevAutoReconnectTime );
            if ( timeSpan.TotalMinutes > 1f ) {
                this.prevAutoReconnectTime = DateTime.Now.Ticks;
                this.onClickReconnect ();
            }
        }

        void onClickReconnect () {
            Core.Instance.Connect ();
        }
    }
}
