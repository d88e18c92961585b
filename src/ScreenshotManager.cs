using UnityEngine;

/// <summary>
/// The game's screenshot helper, used only by the WeaponsPhotographer dev tool. Capturing is the
/// renderer's work, so neither the prefix nor the shot does anything here.
/// </summary>
public class ScreenshotManager : MonoBehaviour
{
    public void SetPrefix(string prefix)
    {
    }

    public void Shot()
    {
    }
}
