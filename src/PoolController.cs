/*
 * Keeps inactive copies of one template under this object, handing them out with Get and taking
 * them back with Return instead of creating and destroying them. Two parallel lists share each
 * index: instanses holds the copies and isFree marks which may be handed out. When no copy is free
 * the pool grows by one. A pool with no parent persists across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolController : MonoBehaviour {
    [SerializeField]
    private GameObject      template;
    [SerializeField]
    private int             objectsNumber;
    
    private List<GameObject>    instanses = new List<GameObject> ();
    private List<bool>          isFree = new List<bool> ();
    
    void Awake() {
        if (transform.parent == null) {
            DontDestroyOnLoad (gameObject);
        }
        prespawnObjects ();
    }

    /// <summary>
    /// Can raise the count but never shrinks the pool, and copies already made from an earlier
    /// template stay.
    /// </summary>
    public void Init (GameObject prefab, int number) {
        template = prefab;
        objectsNumber = number;
        prespawnObjects ();
    }

    private void prespawnObjects () {
        if (template == null) {
            return;
        }
        
        // Adds copies only until the list reaches objectsNumber, so repeated calls don't duplicate
        // existing ones.
        while (instanses.Count < objectsNumber) {
            GameObject newInstance = Instantiate(template, transform);
            newInstance.SetActive (false);
            newInstance.name = template.name;
            instanses.Add(newInstance);
            isFree.Add (true);
        }
    }

    public T Get<T>(Transform parent = null) where T : MonoBehaviour {
        return Get(parent).GetComponent<T>();
    }

    public GameObject Get(Transform parent = null) {
        GameObject instance = null;
        
        // Scans every slot and keeps the last free one, not the first.
        for (var i = 0; i < objectsNumber; i++) {
            if (isFree[i]) {
                instance = instanses[i].gameObject;
            }
        }

        if (instance == null) {
            // After growing by one, the rescan finds the new slot, which is free and last.
            objectsNumber += 1;
            prespawnObjects();
            
            for (var i = 0; i < objectsNumber; i++) {
                if (isFree[i]) {
                    instance = instanses[i].gameObject;
                }
            }
        }
        
        instance.transform.SetParent (parent);
        instance.gameObject.SetActive (true);
        // Marks the chosen slot as taken so the next Get skips it.
        int index = instanses.IndexOf (instance.gameObject);
        isFree [index] = false;
        return instance;
    }

    public void Return (GameObject obj) {
        try {
            // If obj isn't in the pool, IndexOf gives -1 and the indexer throws, which the catch
            // reports as a warning.
            int index = instanses.IndexOf (obj);
            isFree [index] = true;
            // Reparenting under this pool keeps returned copies grouped and lets them persist with
            // it.
            if (obj != null && gameObject != null) {
                obj.transform.SetParent (transform);
                obj.gameObject.SetActive (false);
            }
        } catch (System.Exception) {
            Debug.LogWarning ("GAME OBJECT IS DESTROYED ALREADY");
        }
    }
}
