/*
 * A Start coroutine shows each weapon alone in turn, one second apart, and takes a screenshot of
 * it through the ScreenshotManager on this object.
 */
using System.Collections;
using UnityEngine;

public class WeaponsPhotographer : MonoBehaviour {
    [SerializeField]
    private GameObject[] weapons;
	
    IEnumerator Start () {
        var screenshot = GetComponent<ScreenshotManager> ();
        
        foreach (var w in weapons) {
            yield return new WaitForSeconds(1f);
            disableAll ();
            w.SetActive(true);
            // Two frames pass after activation so the weapon is rendered before the shot.
            yield return null;
            yield return null;
            // The prefix uses the name's first two characters, so a shorter name throws here.
            screenshot.SetPrefix("weapon" + w.name.Substring(0, 2));
            screenshot.Shot ();
        }
    }

    void disableAll () {
        foreach (var weapon in weapons) {
            weapon.SetActive(false);
        }
    }
}
