/*
 * On Awake, shows "Version " plus the application version in this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ApplicationVersion : MonoBehaviour {
    void Awake() {
        GetComponent<Text>().text = string.Format("Version {0}", Application.version);
    }
}
