/*
 * Turns this object to face the main camera after all Update calls each frame, by listening to the
 * shared late-update event only while enabled.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
    private Transform   cam;
    private Transform   t;

    void Awake () {
        t = transform;
    }

    private void OnEnable () {
        GlobalEvents.onLateUpdate += innerUpdate;
    }

    private void OnDisable () {
        GlobalEvents.onLateUpdate -= innerUpdate;
    }

    void innerUpdate () {
        look ();
    }

    void look () {
        // Looked up lazily and cached, so a main camera that appears later is still found.
        if (cam == null && Camera.main != null) {
            cam = Camera.main.transform;
        }

        if (cam != null) {
            // Uses the reversed camera direction, not its position, so all such objects share one
            // rotation.
            t.rotation = Quaternion.LookRotation (cam.forward * -1);
        }
    }
}
