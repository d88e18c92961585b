using UnityEngine;

/// <summary>
/// Used only by the WeaponsPhotographer dev tool. SetPrefix keeps the file name prefix; Shot does
/// nothing, as there is no screen to capture headless.
/// </summary>
public class ScreenshotManager : MonoBehaviour
{
    private string prefix;

    public void SetPrefix(string prefix)
    {
        this.prefix = prefix;
    }

    public void Shot()
    {
        // Does nothing: no screen to capture headless.
    }
}
