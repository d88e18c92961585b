/*
 * Replays the particle system on this object every period seconds. Each copy starts at a random
 * phase so several don't fire together.
 */
using UnityEngine;

public class RunParticle : MonoBehaviour {
    
    [SerializeField]
    private float               period;

    private float               timer;
    private ParticleSystem      sys;
    void Awake(){
        // Sets the app-wide frame-rate target each time any instance wakes.
        Application.targetFrameRate = 60;
        sys = GetComponent<ParticleSystem>();
        timer = Random.Range(0f, period);
    }	
    void Update () {
        timer += Time.deltaTime;
        if (timer > period) {
            timer = 0;
            if (sys != null) {
                sys.Play();    
            }
        }
    }
}
