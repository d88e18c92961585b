/*
 * Spins this object about its own Y axis at 110 degrees per second, scaled by frame time.
 */
using UnityEngine;

public class WeaponShopRotation : MonoBehaviour {
    private float rotationSpeed = 110;
    
    private Transform t;
    void Awake(){
        t = transform;
    }
	
    void Update () {
        t.Rotate(new Vector3(0, rotationSpeed * Time.deltaTime, 0), Space.Self);
    }
}
