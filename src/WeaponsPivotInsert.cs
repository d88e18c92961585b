/*
 * Editor helper: ticking go puts a copy of insertObject under every object named "Dummy Prop
 * Right" that has no children, placed at the parent's origin with identity rotation and unit
 * scale.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class WeaponsPivotInsert : MonoBehaviour {

    [SerializeField]
    private GameObject  insertObject;
    [SerializeField]
    private bool        go;

    void Update () {
        if (go) {
            go = false;
            // FindObjectsOfTypeAll also returns inactive objects and assets, and the childCount
            // test skips props that already hold a child, so repeated runs don't stack copies.
            GameObject[] templates = Resources.FindObjectsOfTypeAll<GameObject>().Where(obj => obj.name == "Dummy Prop Right" && obj.transform.childCount == 0).ToArray();
            foreach (GameObject templ in templates) {
                var instance = Instantiate(insertObject);
                // SetParent keeps world position by default, so the local values are reset
                // afterwards.
                instance.transform.SetParent(templ.transform);
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localRotation = Quaternion.identity;
                instance.transform.localScale = Vector3.one;
            }
        }
    }
}
