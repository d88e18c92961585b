/*
 * Editor helper that logs the object name of each active Text using one font and can swap that
 * font for another. Ticking check or replace in the inspector runs one pass.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FontFinder : MonoBehaviour {
    [SerializeField]
    private Font    font;
    [SerializeField]
    private Font    newFont;
    [SerializeField]
    private bool    check;
    [SerializeField]
    private bool    replace;

    void Update () {
        if (check || replace) {
            // check is cleared before the scan and replace after it, so replace is still set
            // inside the loop to drive the swap, and each tick runs exactly one pass.
            check = false;
            
            Text[] texts = FindObjectsOfType<Text>();
            foreach (var text in texts) {
                if (text.font == font) {
                    Debug.Log(text.gameObject.name);
                    if (replace) {
                        text.font = newFont;
                    }
                }
            }

            replace = false;
        }
    }
}                        
