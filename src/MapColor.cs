/*
 * On Awake, picks one listed texture at random and sets it as the shared material's main texture.
 */
using UnityEngine;

public class MapColor : MonoBehaviour {

    [SerializeField]
    private Material    mapColorMaterial;
    [SerializeField]
    private Texture[]   textures;
    // Use this for initialization
    void Awake () {
        Texture texture = textures[Random.Range(0, textures.Length)];
        mapColorMaterial.SetTexture("_MainTex", texture);
	}
}
