/*
 * Makes a button switch the localization to one fixed language, and keeps the button disabled
 * while that language is already the current one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class LanguageButton : MonoBehaviour {

        [SerializeField]
        private Localization.PseudoLanguage lang;
        [SerializeField]
        private Button btn;

        // Use this for initialization
        IEnumerator Start() {
            // Waits frame by frame until the localization service exists, because both the
            // subscription and the click handler below dereference it.
            while (Core.Localization == null) {
                yield return null;
            }
            Core.Localization.OnLanguageChanged += onLanguageChanged;
            btn.onClick.AddListener(
                () => {
                    Core.Localization.SetLanguage(lang);
                }
            );
            onLanguageChanged();
        }

        private void onLanguageChanged() {
            btn.interactable = Core.Localization.CurrentLang != lang;
        }
    }
}
