/*
 * Update-required screen whose single button opens the app's store page. It uses the Google Play
 * link on Android and in the Windows editor and the App Store link on iPhone and macOS players,
 * and does nothing on any other platform.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ThrowIO
{
  public class UIUpdateRequired : UIBase
  {
    [SerializeField]
    private Button btnUpdate;

    private long prevAutoReconnectTime;

    protected override void Awake()
    {
      base.Awake();
      btnUpdate.onClick.AddListener(onClickUpdate);
    }

    private void onClickUpdate()
    {
      if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
      {
        Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID");
      }
      else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
      {
        Application.OpenURL("https://itunes.apple.com/app/idYOUR_APPLE_APP_ID");
      }
    }
  }
}
