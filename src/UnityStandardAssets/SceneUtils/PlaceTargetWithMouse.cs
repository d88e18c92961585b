/*
 * On each left click, moves this object to the surface point under the mouse and passes its
 * transform to a target object.
 */
using UnityEngine;

namespace UnityStandardAssets.SceneUtils
{
    public class PlaceTargetWithMouse : MonoBehaviour
    {
        public float surfaceOffset = 1.5f;
        public GameObject setTargetOn;

        // Update is called once per frame
        private void Update ()
        {
            if (Input.GetMouseButtonDown (0)) {
                RaycastHit hitInfo;

                // Nothing happens if the ray from the main camera hits no collider.
                if (Physics.Raycast (Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo))
                {
                    // Moving along the surface normal keeps the object off the surface, for
                    // example 1.5 units above a flat floor.
                    transform.position = hitInfo.point + hitInfo.normal * surfaceOffset;
                    if (setTargetOn != null)
                    {
                        // SendMessage calls SetTarget on every component of that object that
                        // defines it.
                        setTargetOn.SendMessage("SetTarget", transform);
                    }
                }
            }
        }
    }
}
