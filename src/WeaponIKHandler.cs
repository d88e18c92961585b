/*
 * SetIks fetches the Animator on this object and stores the two given transforms.
 */
using UnityEngine;

public class WeaponIKHandler : MonoBehaviour {
	private Transform	weaponIk1;
	private Transform	weaponIk2;
	private Animator	animator;

	public void SetIks (Transform ik1, Transform ik2) {
		animator = GetComponent<Animator> ();
		weaponIk1 = ik1;
		weaponIk2 = ik2;
	}
}
