/*
 * Turns global fog off only while this object's camera renders, then restores the earlier setting
 * so other cameras still draw fog.
 */
using UnityEngine;

public class DisableFogPerCamera : MonoBehaviour {

    private bool    revertFogState;

    private void OnPreRender () {
        revertFogState = RenderSettings.fog;
        RenderSettings.fog = false;
    }

    private void OnPostRender () {
        RenderSettings.fog = revertFogState;
    }
}
