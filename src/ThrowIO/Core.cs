/*
 * Bootstraps the game as one persistent object and exposes its services through static fields.
 * Awake creates the scene loader and loads the Preload scene. initPreload then builds and
 * initializes the services over several frames and calls Connect, which starts the Photon
 * connection and the PlayFab login; the login result, success or not, leads to the Lobby scene.
 * Player changes are debounced into uploads through three save properties shared with AuthManager.
 * StartGame switches Photon between offline and online play and falls back to offline when
 * connecting or joining a room times out, and name-keyed object pools are kept here as well.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    public class Core : MonoBehaviour
    {
        /// <summary>
        /// Copied from firstStart in Awake before that flag is cleared, so it stays true for the
        /// whole of the first session only.
        /// </summary>
        public static bool FirstLaunch = false;

        /// <summary>
        /// Set in initFirst. CreateInstance, WaitBefore and StartGame all go through it, so none of
        /// them work before Awake has run.
        /// </summary>
        public static Core Instance;

        public static PlayerData Player = new PlayerData();

        public static ScenesLoader Loader;

        public static UICore UI;

        public static AuthManager Auth;

        public static PUNConnection Connection;

        public static AppStore Store;

        public static AudioManager Audio;

        public static LeaderboardsManager Leaderboards;

        public static QuestsManager Quests;

        public static TimeManager Time;

        public static AdmobManager Admob;

        public static UnityAdsManager UnityAds;

        public static AdsManager Ads;

        public static LobbyAutoActions LobbyAutoActions;

        public static Localization Localization;

        public static AchManager Achivements;

        public static PeriodicAds PeriodicAds;

        public static IVibrator Vibrator;

        public static Analytics Analytics;

        public static RemoteSettingsManager RemoteSettings;

        public static GameData GameData;

        public static WeaponsData WeaponsData;

        public static GameSettings GameSettings;

        public static LocalSettings LocalSettings;

        private static Dictionary<string, PoolController> pools;

        /// <summary>
        /// True while PlayerPrefs lacks the "fs" key. The setter ignores the assigned value and
        /// always writes 1, so any assignment marks the game as launched.
        /// </summary>
        private static bool firstStart
        {
            get { return !PlayerPrefs.HasKey("fs"); }
            set { PlayerPrefs.SetInt("fs", 1); }
        }

        private static bool connectedPlayfab;

        private int originalScreenWidth;

        private int originalScreenHeight;

        private bool prevConnected;

        /// <summary>
        /// True only when the PlayFab login succeeded and TimeManager reports that it is
        /// initialized. onAuthComplete sets the first and calls Time.Init.
        /// </summary>
        public static bool Connected
        {
            get { return connectedPlayfab && Time.Initialized; }
        }

        /// <summary>
        /// Player.SetDefaults runs first so player data exists before anything loads. initFirst
        /// must come before LoadScene because it creates Loader, and FirstLaunch must be read
        /// before firstStart is written.
        /// </summary>
        private void Awake()
        {
            Player.SetDefaults();
            ObscuredString.SetNewCryptoKey("CRYPTO_KEY_PLACEHOLDER");

            initFirst();

            Loader.LoadScene("Preload", onPreloadSceneLoaded);

            Physics.autoSyncTransforms = false;

            FirstLaunch = firstStart;
            firstStart = false;
        }

        private void Start()
        {
            initFacebook();
        }

        private IVibrator CreateVibrator()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return new IOSVibrator();
                case RuntimePlatform.Android:
                    return new AndroidVibrator();
                default:
                    return new OtherPlatformsVibrator();
            }
        }

        /// <summary>
        /// Runs the action after the delay on Core's coroutine. Core is kept across scene loads, so
        /// the wait survives scene changes. WaitForSeconds counts scaled time.
        /// </summary>
        public static void WaitBefore(float seconds, Action action)
        {
            Instance.StartCoroutine(waitBefore(seconds, action));
        }

        private static IEnumerator waitBefore(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);

            action();
        }

        private void initFacebook()
        {
        }

        private void OnApplicationPause(bool pauseStatus)
        {
        }

        private void InitCallback()
        {
        }

        /// <summary>
        /// Instance is set before CreateInstance is called, because CreateInstance parents each new
        /// object under Instance.transform.
        /// </summary>
        private void initFirst()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Loader = CreateInstance<ScenesLoader>();
        }

        /// <summary>
        /// The paired yield return null lines let frames pass between steps, spreading the work
        /// out. Order matters here: LocalSettings must exist before Localization.Init reads its
        /// Language, data assets load before their Init calls, and every manager is created before
        /// UI.Init and the other Init calls run.
        /// </summary>
        private IEnumerator initPreload(Action callback)
        {
            LocalSettings = new LocalSettings();

            Localization = CreateInstance<Localization>();
            Localization.Init();

            yield return null;
            yield return null;

            RemoteSettings = FindObjectOfType<RemoteSettingsManager>();

            GameData = Resources.Load<GameData>("Data/GameData");
            WeaponsData = Resources.Load<WeaponsData>("Data/WeaponsData");
            GameSettings = Resources.Load<GameSettings>("Data/GameSettings");

            yield return null;
            yield return null;

            GameData.Init();
            WeaponsData.Init();
            GameSettings.Init();

            yield return null;
            yield return null;

            // Local player data loads before Player.Init, and OnChanged is hooked only afterwards,
            // so no change raised during loading reaches onPlayerDataChanged.
            yield return Player.LoadLocal();
            Player.Init();
            Player.OnChanged += onPlayerDataChanged;

            yield return null;
            yield return null;

            UnityAds = CreateInstance<UnityAdsManager>();
            Admob = CreateInstance<AdmobManager>();
            Ads = CreateInstance<AdsManager>();
            UI = FindObjectOfType<UICore>();

            Auth = CreateInstance<AuthManager>();
            CreateInstance<InputManager>();
            CreateInstance<GlobalEvents>();
            Connection = CreateInstance<PUNConnection>();
            Store = CreateInstance<AppStore>();
            Audio = CreateInstance<AudioManager>();
            Leaderboards = CreateInstance<LeaderboardsManager>();
            Quests = CreateInstance<QuestsManager>();
            Time = CreateInstance<TimeManager>();

            LobbyAutoActions = CreateInstance<LobbyAutoActions>();

            Achivements = CreateInstance<AchManager>();

            Vibrator = CreateVibrator();

            PeriodicAds = CreateInstance<PeriodicAds>();

            Analytics = CreateInstance<Analytics>();
            
            yield return null;
            yield return null;

            UI.Init();

            yield return null;

            Store.Init();

            yield return null;

            Audio.Init();

            yield return null;

            LobbyAutoActions.Init();

            yield return null;

            Achivements.Init();

            yield return null;
            
            // Both ad services start one second later on Core's coroutine, while the rest of the
            // preload carries on.
            WaitBefore(1.0f, () => { UnityAds.Init(); Admob.Init(); });

            UI.CachePlayerNames();

            // From here on, each update tick drives the save countdown in onUpdateDelta.
            GlobalEvents.onUpdateDelta += onUpdateDelta;

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// These three properties form the save cycle shared with AuthManager.SavePlayerData. A
        /// request waits for the timer, in-progress blocks new uploads until the PlayFab callback
        /// returns, and a failure sets the request again with a 2 second timer.
        /// </summary>
        public bool savePlayerDataInProgress { get; set; }

        public bool savePlayerDataRequest { get; set; }

        public float savePlayerDataTimer { get; set; }

        /// <summary>
        /// Counts down only while a save is requested and none is running. A player change sets the
        /// timer to 0.25 s, and the upload starts once the ticks add up to more than that. A change
        /// arriving inside that window resets the timer to 0.25, so a burst of edits becomes one
        /// upload about a quarter second after the last one.
        /// </summary>
        private void onUpdateDelta(float deltaTime)
        {
            if (savePlayerDataRequest && !savePlayerDataInProgress)
            {
                savePlayerDataTimer -= deltaTime;

                if (savePlayerDataTimer < 0)
                {
                    savePlayerDataInProgress = true;
                    savePlayerDataRequest = false;
                    Auth.SavePlayerData();
                }
            }
        }

        private void onPlayerDataChanged()
        {
            savePlayerDataRequest = true;
            savePlayerDataTimer = 0.25f;
        }

        private void onPreloadSceneLoaded()
        {
            // initPreload's callback is Connect, so networking starts only after every service
            // exists.
            StartCoroutine(initPreload(() => { Connect(); }));
        }

        /// <summary>
        /// Resets both connection flags, then starts the Photon connection coroutine and the
        /// PlayFab login side by side while the loading screen is shown.
        /// </summary>
        public void Connect()
        {
            connectedPlayfab = false;
            prevConnected = false;

            StartCoroutine(Connection.Init());

            authPlayfab();

            UI.SetState(UIState.Loading);
        }

        //connect to Playfab.com
        private void authPlayfab()
        {
            // Subscribing before Authenticate means even an immediate result reaches
            // onAuthComplete.
            Auth.OnAuthComplete += onAuthComplete;
            Auth.Authenticate();
        }

        private void onAuthComplete(bool success)
        {
            // Unsubscribes first, so a later Connect, which subscribes again, gets exactly one
            // call per login. The lobby loads whether the login succeeded or failed;
            // connectedPlayfab only records which.
            Auth.OnAuthComplete -= onAuthComplete;

            connectedPlayfab = success;

            Time.Init();

            UI.PreLobbyInit();

            GoToLobby();
        }

        public static void GoToLobby()
        {
            Loader.LoadScene("Lobby", () =>
            {
                // Daily quests are updated from the player's stored quest progress before the
                // lobby UI is shown.
                Quests.UpdateDailyQuests(Player.QuestsProgress);
                Instance.onLobbySceneLoaded();
            });
        }

        /// <summary>
        /// An instance field that is never saved, so the offer appears at most once per run of the
        /// app.
        /// </summary>
        private bool offerIsShown = false;

        private void onLobbySceneLoaded()
        {
            UI.SetState(UIState.Lobby);
            Audio.PlayLobbyTheme();

            // Skipped on the first launch and whenever the store has not initialized.
            if (!offerIsShown && !FirstLaunch && Store.IsInitialized())
            {
                UI.offer.Show(1);
                offerIsShown = true;
            }
        }

        /// <summary>
        /// The caller's callback runs after the scene has loaded, before the lobby theme is paused.
        /// The loading screen is set right after the load is requested.
        /// </summary>
        public static void LoadGameScene(OnSceneLoaded callback = null)
        {
            Loader.LoadScene(ScenesLoader.GetRandomLevel(), () =>
            {
                if (callback != null) callback();

                Audio.PauseLobbyTheme();
            });

            UI.SetState(UIState.Loading);
        }

        public static void LoadLobbyScene(OnSceneLoaded callback = null)
        {
            UI.SetState(UIState.Loading);

            Loader.LoadScene("Lobby", () =>
            {
                Instance.onLobbySceneLoaded();
                
                // Reports level 0 to analytics only in the first session, while the player is
                // still at level 0.
                if (Player.Balance.Level == 0 && FirstLaunch)
                {
                    Analytics.GetLevel(0);
                }

                if (callback != null) callback();
            });
        }

        public static void StartGame(bool isOnline)
        {
            Instance.StartCoroutine(waitAndStartGame(isOnline));
        }

        /// <summary>
        /// Offline mode counts as ready, so the offline path never waits for a network connection.
        /// </summary>
        public static bool CanStartTheGame
        {
            get { return PhotonNetwork.offlineMode || Connection.Connected; }
        }

        /// <summary>
        /// First brings Photon's mode in line with the request, then waits for a connection, loads
        /// a random level and joins a room. It falls back to offline play if either the connection
        /// or the room join times out.
        /// </summary>
        private static IEnumerator waitAndStartGame(bool isOnline)
        {
            Debug.Log("Enter waitAndStartGame isOnline=" + isOnline);

            // For offline play the online session is closed first, and offlineMode is set only
            // once the state reads Disconnected. For online play offlineMode is cleared before
            // disconnecting.
            if (isOnline == false && PhotonNetwork.offlineMode == false)
            {
                Connection.Disconnect();

                while (PhotonNetwork.connectionState != ConnectionState.Disconnected)
                {
                    yield return null;
                }

                PhotonNetwork.offlineMode = true;
            }
            else if (isOnline == true && PhotonNetwork.offlineMode == true)
            {
                PhotonNetwork.offlineMode = false;
                Connection.Disconnect();

                while (PhotonNetwork.connectionState != ConnectionState.Disconnected)
                {
                    yield return null;
                }
            }

            UI.SetState(UIState.Loading);

            if (CanStartTheGame == false)
            {
                Debug.Log("Not connected on enter waitAndStartGame");
                Instance.StartCoroutine(Connection.Init());
            }

            var timer = 0.0f;

            var ConnectedToNameServerDetected = false;

            // Polls every 0.5 s. The timer first goes above 5.0 when it reaches 5.5 after the
            // eleventh wait, so the loop gives up after about 5.5 s.
            while (CanStartTheGame == false)
            {
                Debug.Log("Wait for connected waitAndStartGame " + timer + " " + PhotonNetwork.connectionStateDetailed);

                yield return new WaitForSeconds(0.5f);

                timer += 0.5f;

                // A client stuck at the name server gets Connection.Init started once more, at
                // most once per attempt.
                if (ConnectedToNameServerDetected == false &&
                    PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToNameServer)
                {
                    ConnectedToNameServerDetected = true;
                    Debug.Log("ConnectedToNameServer detected. Connect again");
                    Instance.StartCoroutine(Connection.Init());
                }

                if (timer > 5.0f)
                {
                    break;
                }
            }

            if (CanStartTheGame == true)
            {
                Debug.Log("Connected waitAndStartGame");
                yield return new WaitForSeconds(0.5f);
                Quests.ResetOneGameQuests();
                PUNConnection.ForceDisconnect = false;
                LoadGameScene(() =>
                {
                    UI.SetState(UIState.ConnectingToGame);
                    Connection.JoinRoom();
                });

                // This timer starts when the game scene load is requested, so scene loading time
                // counts toward the 4 second room-join limit.
                var joinRoomTimer = 0f;

                // Back on the connecting screen sets ForceDisconnect and loads the lobby itself.
                while (!PhotonNetwork.inRoom && !PUNConnection.ForceDisconnect)
                {
                    yield return null;
                    joinRoomTimer += UnityEngine.Time.deltaTime;

                    if (joinRoomTimer > 4f)
                    {
                        UI.SetState(UIState.Loading);
                        // After a timeout the lobby is loaded. Once it is shown, the failure is
                        // reported and the game restarts offline.
                        LoadLobbyScene(() =>
                        {
                            Debug.Log("Not connected on finish waitAndStartGame");
                            Analytics.GameFailed(Analytics.ConnectFailureReason.JoinRoundTimeout);
                            Instance.forceOfflineMode();
                        });
                        break;
                    }
                }
            }
            else
            {
                Debug.Log("Not connected on finish waitAndStartGame");
                Analytics.GameFailed(Analytics.ConnectFailureReason.ConnectionTimeout);
                Instance.forceOfflineMode();
            }
        }

        /// <summary>
        /// Switches the mode UI to offline and restarts the flow with isOnline false. That path
        /// sets offlineMode, which makes CanStartTheGame true, so the level loads without waiting.
        /// </summary>
        private void forceOfflineMode()
        {
            UI.gameModes.SetOnline(false);
            StartGame(false);
        }

        /// <summary>
        /// Each service gets its own GameObject, named after its type and parented under Core, so
        /// it is kept across scene loads along with Core.
        /// </summary>
        public static T CreateInstance<T>() where T : MonoBehaviour
        {
            var holder = new GameObject(typeof(T).Name);

            holder.transform.SetParent(Instance.transform);

            return holder.AddComponent<T>();
        }

        /// <summary>
        /// Pools are keyed by prefab name. A second call with the same name is ignored, including
        /// its number. The holder object is not parented under Core.
        /// </summary>
        public static void CreatePool(GameObject prefab, int number)
        {
            if (pools == null)
            {
                pools = new Dictionary<string, PoolController>();
            }

            if (pools.ContainsKey(prefab.name))
            {
                return;
            }

            GameObject holder = new GameObject("pool___" + prefab.name);

            var pool = holder.AddComponent<PoolController>();
            pool.Init(prefab, number);
            pools.Add(prefab.name, pool);
        }

        /// <summary>
        /// CreatePool must have run at least once, since pools stays null until then. An unknown
        /// name logs an error and returns null.
        /// </summary>
        public static T GetFromPool<T>(string name) where T : MonoBehaviour
        {
            if (!pools.ContainsKey(name))
            {
                Debug.LogError($"there is no pool with the name {name}");
                return null;
            }

            return pools[name].Get<T>();
        }

        public static GameObject GetFromPool(string name)
        {
            if (!pools.ContainsKey(name))
            {
                Debug.LogError($"there is no pool with the name {name}");
                return null;
            }

            return pools[name].Get();
        }

        /// <summary>
        /// The pool is found by the object's current name, so a pooled object must still carry its
        /// prefab's name when it is returned.
        /// </summary>
        public static void ReturnToPool(GameObject obj)
        {
            if (!pools.ContainsKey(obj.name))
            {
                Debug.LogError($"there is no pool with the name {obj.name}");
                return;
            }

            pools[obj.name].Return(obj);
        }
    }
}
