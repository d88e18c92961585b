/*
 * Signs the player in to PlayFab with the device identifier, downloads the player's saved user
 * data and the title-wide settings, and uploads local player data and the display name. On login
 * success the PlayFab id is stored and both downloads start. Only the user-data download, a login
 * error or a user-data error reports back through OnAuthComplete, so subscribers hear true or
 * false once per attempt, while title data is applied separately. SavePlayerData and its callbacks
 * set the save flags on Core.Instance, and Core's update loop reads them to retry a failed or
 * premature upload after two seconds.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace ThrowIO
{
    public class AuthManager : MonoBehaviour
    {
        /// <summary>
        /// Called with true once user data has been downloaded and applied, or with false on a
        /// login error, a user-data download error or a null result. Core subscribes to it before
        /// calling Authenticate.
        /// </summary>
        public OnAuthComplete OnAuthComplete;

        public string PlayFabUserId;

        public CountryCode PlayFabUserCounryCode;

        /// <summary>
        /// Logs in with CreateAccount set, so a device with no PlayFab account gets one on its
        /// first login. The Android device-id login is used on every platform, with whatever
        /// GetDeviceId returns.
        /// </summary>
        public void Authenticate()
        {
            var deviceId = GetDeviceId();

            PlayFabClientAPI.LoginWithAndroidDeviceID(
                new LoginWithAndroidDeviceIDRequest()
                {
                    CreateAccount = true,
                    AndroidDeviceId = deviceId
                },
                result =>
                {
                    // The id must be stored before onLoginSuccess runs, because getUserData sends
                    // it as the PlayFabId of its request.
                    PlayFabUserId = result.PlayFabId;
                    onLoginSuccess();
                },
                error =>
                {
                    onLoginError(error);
                });
        }

        /// <summary>
        /// A string kept in PlayerPrefs, which reads back as empty when the key has never been
        /// written.
        /// </summary>
        private string cachedIOSId
        {
            get { return PlayerPrefs.GetString("notifications", string.Empty); }
            set { PlayerPrefs.SetString("notifications", value); }
        }

        public string GetDeviceId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>
        /// The local copy is always written first, so data survives even when the upload cannot
        /// happen. Both failure paths leave savePlayerDataRequest set with a 2 second timer, which
        /// Core.onUpdateDelta counts down before calling this method again. While the client is not
        /// logged in, the upload is therefore retried about every 2 seconds.
        /// </summary>
        public void SavePlayerData()
        {
            Core.Player.SaveLocal();

            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                var playerData = Core.Player.GetDict();

                PlayFabClientAPI.UpdateUserData(
                    new UpdateUserDataRequest {Data = playerData},
                    result =>
                    {
                        Debug.Log("Successfully updated user data");
                        // Clearing both flags ends the save cycle, and Core.onUpdateDelta does
                        // nothing until a new player change sets the request again.
                        Core.Instance.savePlayerDataRequest = false;
                        Core.Instance.savePlayerDataInProgress = false;
                    },
                    error =>
                    {
                        Debug.Log("Got error setting user data Ancestor to Arthur");
                        Debug.Log(error.GenerateErrorReport());
                        Core.Instance.savePlayerDataRequest = true;
                        Core.Instance.savePlayerDataInProgress = false;
                        Core.Instance.savePlayerDataTimer = 2f;
                    });
            }
            else
            {
                Debug.LogWarning($"You are trying to save user data without user login");
                Core.Instance.savePlayerDataRequest = true;
                Core.Instance.savePlayerDataInProgress = false;
                Core.Instance.savePlayerDataTimer = 2f;
            }
        }

        /// <summary>
        /// Starts the user-data and title-data requests side by side. They complete independently,
        /// and only the user-data request decides the OnAuthComplete result.
        /// </summary>
        private void onLoginSuccess()
        {
            Debug.Log("login success");

            getUserData();
            getTitleData();

            Core.Analytics.LoginEvent();
        }


        /// <summary>
        /// Also used for a failed user-data download, so either failure reaches subscribers as
        /// OnAuthComplete(false).
        /// </summary>
        private void onLoginError(PlayFabError error)
        {
            Debug.LogError(error.GenerateErrorReport());

            if (OnAuthComplete != null) OnAuthComplete(false);
        }

        /// <summary>
        /// Applies the title-data keys it knows and ignores any others. A value that fails to parse
        /// is swallowed by its catch block and leaves the current setting alone. A request error is
        /// only logged.
        /// </summary>
        private void getTitleData()
        {
            PlayFabClientAPI.GetTitleData(
                new GetTitleDataRequest(),
                result =>
                {
                    Debug.Log("Got title data success");
                    
                    foreach (var pair in result.Data)
                    {
                        switch (pair.Key)
                        {
                            case "forced_ads_period":
                            {
                                try
                                {
                                    // Only a positive whole number changes the ad period: "90"
                                    // sets 90, while "0", "-5" or "abc" leave it as it was.
                                    var time = int.Parse(pair.Value);

                                    if (time > 0)
                                    {
                                        Core.PeriodicAds.SetPeriod(time);
                                    }
                                }
                                catch (Exception e)
                                {
                                
                                }

                                break;
                            }
                            case "android_version":
                            {
                                // The Windows editor also takes this branch, so the Android
                                // version check runs in the editor too.
                                if (Application.platform == RuntimePlatform.Android ||
                            Application.platform == RuntimePlatform.WindowsEditor)
                                {
                                    try
                                    {
                                        var newVersion = new Version(pair.Value);
                                        var currentVersion = new Version(Application.version);
                                    
                                        // System.Version compares one component at a time, and a
                                        // missing component counts as lower. Server "1.4.0"
                                        // against app "1.3.9" shows the update prompt, and so does
                                        // server "1.3.0" against app "1.3".
                                        if (newVersion > currentVersion)
                                        {
                                            Core.UI.updateRequired.Show();
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                
                                    }
                                }

                                break;
                            }
                            case "ios_version":
                            {
                                if (Application.platform == RuntimePlatform.IPhonePlayer ||
                                    Application.platform == RuntimePlatform.OSXPlayer)
                                {
                                    try
                                    {
                                        var newVersion = new Version(pair.Value);
                                        var currentVersion = new Version(Application.version);

                                        if (newVersion > currentVersion)
                                        {
                                            Core.UI.updateRequired.Show();
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                
                                    }
                                }

                                break;
                            }
                        }
                    }
                },
                error =>
                {
                    Debug.Log("Got error retrieving title data:");
                });
        }

        /// <summary>
        /// Keys is null, so every user-data key is requested. The OnAuthComplete result raised here
        /// is the one Core waits for before it loads the lobby.
        /// </summary>
        private void getUserData()
        {
            PlayFabClientAPI.GetUserData(
                new GetUserDataRequest()
                {
                    PlayFabId = PlayFabUserId,
                    Keys = null
                },
                result =>
                {
                    Debug.Log("Got user data success");

                    if (processUserData(result))
                    {
                        if (OnAuthComplete != null) OnAuthComplete(true);
                    }
                    else
                    {
                        Debug.LogError("Process user data error");
                        if (OnAuthComplete != null) OnAuthComplete(false);
                    }
                },
                error =>
                {
                    Debug.Log("Got error retrieving user data:");
                    onLoginError(error);
                });
        }

        /// <summary>
        /// Returns false only when the result or its data is null. Otherwise the player is always
        /// re-initialized and notified of a change, even when the server data was older and nothing
        /// was copied.
        /// </summary>
        private bool processUserData(GetUserDataResult result)
        {
            if (result == null || result.Data == null)
            {
                return false;
            }

            var player = Core.Player;

            long version = 0;

            if (result.Data.ContainsKey("Version"))
            {
                version = long.Parse(result.Data["Version"].Value);
            }

            // Server data overwrites local data when its Version is newer, or when it is 0 or
            // absent. With a local Version of 5, a server Version of 7 or 0 is applied and a
            // server Version of 3 is skipped.
            if (version > player.Version || version == 0)
            {
                player.Version = version;

                // Each field is copied only when its key is present, so a key missing on the
                // server keeps its local value.
                if (result.Data.ContainsKey("PlayerName"))
                {
                    player.PlayerName = result.Data["PlayerName"].Value;
                }

                if (result.Data.ContainsKey("CurrentSkin"))
                {
                    player.CurrentSkin = int.Parse(result.Data["CurrentSkin"].Value);
                }

                if (result.Data.ContainsKey("CurrentWeapon"))
                {
                    player.CurrentWeapon = int.Parse(result.Data["CurrentWeapon"].Value);
                }

                if (result.Data.ContainsKey("Balance"))
                {
                    // The balance JSON is first read as the migration type. If any of the checked
                    // fields is set, the listed values are copied onto the existing balance
                    // object. Otherwise the same JSON is parsed again as PlayerBalance and
                    // replaces the whole object.
                    var pbm = JsonUtility.FromJson<PlayerBalanceMigration>(result.Data["Balance"].Value);

                    if (pbm.SoftMoney > 0 || pbm.NoAds ||
                        pbm.lv > 0 || pbm.exp > 0)
                    {
                        player.Balance.SoftMoney = pbm.SoftMoney;
                        player.Balance.HardMoney = pbm.HardMoney;
                        player.Balance.Exp = pbm.Exp;
                        player.Balance.Level = pbm.Level;
                        player.Balance.NoAds = pbm.NoAds;
                    }
                    else
                    {
                        player.Balance = JsonUtility.FromJson<PlayerBalance>(result.Data["Balance"].Value);
                    }
                }

                if (result.Data.ContainsKey("Timers"))
                {
                    player.Timers = JsonUtility.FromJson<PlayerTimers>(result.Data["Timers"].Value);
                }

                if (result.Data.ContainsKey("Stats"))
                {
                    player.Stats = JsonUtility.FromJson<PlayerStats>(result.Data["Stats"].Value);
                }

                if (result.Data.ContainsKey("WeaponUpgrades"))
                {
                    player.WeaponUpgrades = JsonUtility.FromJson<PlayerWeaponUpgrades>(result.Data["WeaponUpgrades"].Value);
                }

                if (result.Data.ContainsKey("QuestsProgress"))
                {
                    player.QuestsProgress = JsonUtility.FromJson<QuestsProgress>(result.Data["QuestsProgress"].Value);
                }

                if (result.Data.ContainsKey("Skins"))
                {
                    // Ids are stored as one comma-separated string. For example, "1,4,7" splits
                    // into three strings that Utils.StringsToObscuredInts converts.
                    var skinsArr = result.Data["Skins"].Value.Split(',');

                    player.Skins = new List<ObscuredInt>(Utils.StringsToObscuredInts(skinsArr));
                }

                if (result.Data.ContainsKey("Weapons"))
                {
                    var weaponsArr = result.Data["Weapons"].Value.Split(',');

                    player.Weapons = new List<ObscuredInt>(Utils.StringsToObscuredInts(weaponsArr));
                }
            }
            
            player.Init();
            player.CallOnChanged();

            return true;
        }

        /// <summary>
        /// Brings the local name to between 3 and 24 characters, then sends it as the PlayFab
        /// display name. The local name changes even when the client is not logged in and nothing
        /// is sent.
        /// </summary>
        public void UpdatePlayerName()
        {
            if (string.IsNullOrEmpty(Core.Player.PlayerName))
            {
                var rnd = new System.Random();
                // System.Random.Next excludes its upper bound, so the suffix runs from 1000 to
                // 9999998, giving names such as "Player#48213".
                Core.Player.PlayerName = "Player#" + rnd.Next(1000, 9999999);
            }

            if (Core.Player.PlayerName.Length < 3)
            {
                // A short name is padded rather than replaced: "Al" becomes "Alxxx".
                Core.Player.PlayerName += "xxx";
            }

            if (Core.Player.PlayerName.Length > 24)
            {
                // Keeps the first 24 characters, so a 30-character name loses its last 6.
                Core.Player.PlayerName = Core.Player.PlayerName.Substring(0, 24);
            }

            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                PlayFabClientAPI.UpdateUserTitleDisplayName(
                    new UpdateUserTitleDisplayNameRequest()
                    {
                        DisplayName = Core.Player.PlayerName
                    },
                    result => { Debug.Log("User name updated"); },
                    error => { Debug.LogError(error.GenerateErrorReport()); });
            }
        }
    }
}
