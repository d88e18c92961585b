/*
 * Holds a public remaining-lifetime value for an impact object; nothing here changes it.
 */
using UnityEngine;

public class Impact : MonoBehaviour {
    public float    liveTimeLeft;
}
