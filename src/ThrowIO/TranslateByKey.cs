/*
 * Sets a UI Text to the localized string for key and keeps it updated on language changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class TranslateByKey : MonoBehaviour
    {
        [SerializeField] private string key;
        
        private IEnumerator Start()
        {
            // Start runs as a coroutine and waits frame by frame until the localization service
            // exists.
            while(Core.Localization == null)
            {
                yield return null;
            }

            GetComponent<Text>().text = Core.Localization.Get(key);
            // Subscribes so the label changes when the language switches, until it is destroyed.
            Core.Localization.OnLanguageChanged += onLanguageChanged;
        }

        private void OnDestroy()
        {
            // The guard avoids touching the service once it is already gone.
            if (Core.Localization != null)
            {
                Core.Localization.OnLanguageChanged -= onLanguageChanged;
            }
        }

        private void onLanguageChanged()
        {
            GetComponent<Text>().text = Core.Localization.Get(key);
        }
    }
}
