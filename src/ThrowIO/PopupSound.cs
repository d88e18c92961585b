/*
 * Plays the popup show and hide UI sounds by hooking the show and hide events of a UIBase on the
 * same object.
 */
using UnityEngine;

namespace ThrowIO {
    public class PopupSound : MonoBehaviour {

        void Awake() {
            var ui = this.GetComponent<UIBase>();
            if (ui == null) {
                Debug.LogError("no ui component");
                return;
            }
            ui.onShow += () => {
                // If the audio service does not exist yet, the sound is skipped without an error.
                if (Core.Audio != null) {
                    Core.Audio.PlayUI(
                        AudioManager.UISoundType.PopupShow
                    );
                }
            };
            ui.onHide += () => {
                if (Core.Audio != null) {
                    Core.Audio.PlayUI(
                        AudioManager.UISoundType.PopupHide
                    );
                }
            };
        }
    }
}
