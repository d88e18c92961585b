/*
 * Relays Unity's update, late-update and fixed-update callbacks to static events, so code can
 * subscribe without being a MonoBehaviour, and adds an event that fires about once per second.
 * Events fire only while an instance exists, and that instance persists across scene loads.
 */
using System;
using UnityEngine;

public class GlobalEvents : MonoBehaviour {
    public static event Action onUpdate;
    public static event Action<float> onUpdateDelta;
    public static event Action onSecondUpdate;
    public static event Action onLateUpdate;
    public static event Action<float> onLateUpdateDelta;
    public static event Action onFixedUpdate;

    private float secondCounter;

    void Awake() {
        DontDestroyOnLoad (this);
    }

    void Update() {
        if (onUpdate != null) {
            onUpdate ();
        }
        if (onUpdateDelta != null) {
            onUpdateDelta (Time.deltaTime);
        }

        // The counter is reset to zero rather than reduced by one, so the overshoot is dropped:
        // frames reaching 1.05 fire the event and start again from 0, so intervals run slightly
        // over a second.
        secondCounter += Time.deltaTime;
        if (secondCounter >= 1.0f) {
            if (onSecondUpdate != null) {
                onSecondUpdate ();
            }
            secondCounter = 0;
        }
    }

    void LateUpdate() {
        if (onLateUpdate != null) {
            onLateUpdate ();
        }
        if (onLateUpdateDelta != null) {
            onLateUpdateDelta (Time.deltaTime);
        }
    }
 
    void FixedUpdate() {
        if (onFixedUpdate != null) {
            onFixedUpdate ();
        }
    }
}
