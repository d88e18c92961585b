/*
 * Central UI controller that survives scene loads. Init finds every panel among its children,
 * inactive ones included, and initializes some of them. SetState is the entry point for screen
 * changes: it stores the state, lets updateUI switch each panel on or off to match, then raises
 * onStateChanged. The Escape key goes through BackAction, which gives the current screen's panel
 * the first chance to handle back and otherwise picks the screen to return to.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class UICore : MonoBehaviour
    {
        /// <summary>
        /// Raised by SetState after the panels are updated, so listeners see the new screen already
        /// in place.
        /// </summary>
        public event OnUIStateChanged onStateChanged;

        /// <summary>
        /// Read by PUNConnection.OnDisconnectedFromPhoton to decide how a lost connection is
        /// handled.
        /// </summary>
        public UIState state { get; private set; }

        public UILoader loader { get; private set; }
        public UIGame battle { get; private set; }

        public UILobby lobby { get; private set; }
        public UIBank bank { get; private set; }
        public UILeaderboards leaderboards { get; private set; }
        public UIQuests quests { get; private set; }
        public UISettings settings { get; private set; }
        public UIArsenal arsenal { get; private set; }
        public UIMoneyButtons moneyButtons { get; private set; }
        public UIBack back { get; private set; }
        public UIDisconnected disconnected { get; private set; }
        public UIConnectingToGame connectingToGame { get; private set; }
        public UIPopupConfirm confirm { get; private set; }

        public UIGameMenu gameMenu { get; private set; }
        public UIGameRewardsIO gameRewardsIO { get; private set; }
        public UIGameRewardsBR gameRewardsBR { get; private set; }
        public UIRewardPopup rewardPopup { get; private set; }

        public UIGameModes gameModes { get; private set; }
        public UIPlayerLevel playerLevel { get; private set; }
        public UIWeapons weapons { get; private set; }
        public UISkins skins { get; private set; }
        public UIHowToPlay info { get; private set; }
        public UINoMoney noMoney { get; private set; }
        public UIRateUs rateUs { get; private set; }
        public UIDailyBonus dailyBonus { get; private set; }
        public UIUpdateRequired updateRequired { get; private set; }
        public UIOpenCase openCase { get; private set; }
        public UIOffer offer { get; private set; }
        public UIPopupQuit quit { get; private set; }
        public UIGDPR gdpr { get; private set; }
        public UIAdsLoading loadingAds { get; private set; }
        public UIPlayer player { get; private set; }

        /// <summary>
        /// Filled by CachePlayerNames with each distinct character used in bot names.
        /// </summary>
        [SerializeField] private Text playerNamesCache;

        public void Init()
        {
            // Keeps this object, and so every panel reference below, alive across scene loads.
            DontDestroyOnLoad(gameObject);
            
            // The true argument also searches inactive children, so hidden panels are still found.
            loader = GetComponentInChildren<UILoader>(true);

            battle = GetComponentInChildren<UIGame>(true);

            lobby = GetComponentInChildren<UILobby>(true);
            bank = GetComponentInChildren<UIBank>(true);
            leaderboards = GetComponentInChildren<UILeaderboards>(true);
            quests = GetComponentInChildren<UIQuests>(true);
            settings = GetComponentInChildren<UISettings>(true);
            arsenal = GetComponentInChildren<UIArsenal>(true);
            back = GetComponentInChildren<UIBack>(true);
            moneyButtons = GetComponentInChildren<UIMoneyButtons>(true);
            disconnected = GetComponentInChildren<UIDisconnected>(true);
            connectingToGame = GetComponentInChildren<UIConnectingToGame>(true);
            confirm = GetComponentInChildren<UIPopupConfirm>(true);

            gameMenu = GetComponentInChildren<UIGameMenu>(true);
            gameRewardsIO = GetComponentInChildren<UIGameRewardsIO>(true);
            gameRewardsBR = GetComponentInChildren<UIGameRewardsBR>(true);
            rewardPopup = GetComponentInChildren<UIRewardPopup>(true);

            gameModes = GetComponentInChildren<UIGameModes>(true);
            playerLevel = GetComponentInChildren<UIPlayerLevel>(true);
            skins = GetComponentInChildren<UISkins>(true);
            weapons = GetComponentInChildren<UIWeapons>(true);
            info = GetComponentInChildren<UIHowToPlay>(true);
            noMoney = GetComponentInChildren<UINoMoney>(true);
            rateUs = GetComponentInChildren<UIRateUs>(true);
            dailyBonus = GetComponentInChildren<UIDailyBonus>(true);
            updateRequired = GetComponentInChildren<UIUpdateRequired>(true);
            openCase = GetComponentInChildren<UIOpenCase>(true);
            offer = GetComponentInChildren<UIOffer>(true);
            quit = GetComponentInChildren<UIPopupQuit>(true);
            gdpr = GetComponentInChildren<UIGDPR>(true);
            loadingAds = GetComponentInChildren<UIAdsLoading>(true);
            player = GetComponentInChildren<UIPlayer>(true);

            // Only these panels get an Init call here; the rest are used as found.
            battle.Init();
            rewardPopup.Init();
            bank.Init();
            weapons.Init();
            skins.Init();
            rateUs.Init();
            dailyBonus.Init();
            offer.Init();
        }

        public void CachePlayerNames()
        {
            // Only the keys matter: the dictionary records characters already seen, and
            // resultString keeps first-seen order, e.g. names Ann and Bob give AnBob.
            var caches = new Dictionary<char, char>();

            var resultString = string.Empty;

            foreach(var name in Core.GameData.BotNames.names)
            {
                for (int i = 0; i < name.Length; i++)
                {
                    var c = name[i];

                    if (!caches.ContainsKey(c))
                    {
                        caches.Add(c, c);
                        resultString += c.ToString();
                    }
                }
            }

            playerNamesCache.text = resultString;
        }

        public void PreLobbyInit()
        {
            Core.Leaderboards.UpdatePlayerData();
        }

        public void SetState(UIState state)
        {
            // Stored before updateUI, which reads it for every panel.
            this.state = state;
            updateUI();

            if (state == UIState.Game || state == UIState.Lobby)
            {
                // A full collection is forced only on entering the match or the lobby.
                System.GC.Collect();
            }

            if(onStateChanged != null)
            {
                onStateChanged(state);
            }
        }

        /// <summary>
        /// Each panel is active only for its own states, so one call leaves just the current
        /// screen's panels shown; popups such as confirm, rewardPopup, offer and quit are not
        /// touched here.
        /// </summary>
        public void updateUI()
        {
            loader.SetActive(state == UIState.Loading);

            // The battle panel stays up under the in-game menu; GameSettings shares the settings
            // panel with Settings.
            battle.SetActive(state == UIState.Game || state == UIState.GameMenu);

            lobby.SetActive(state == UIState.Lobby);
            bank.SetActive(state == UIState.BankHard || state == UIState.BankSoft || state == UIState.BankFreeItems);
            leaderboards.SetActive(state == UIState.Leaderboards);
            quests.SetActive(state == UIState.Quests);
            settings.SetActive(state == UIState.Settings || state == UIState.GameSettings);
            disconnected.SetActive(state == UIState.Disconnected);
            connectingToGame.SetActive(state == UIState.ConnectingToGame);
            gameMenu.SetActive(state == UIState.GameMenu);
            // Rewards show the IO or the battle royale panel by current game mode; any other mode
            // type shows neither.
            gameRewardsIO.SetActive(state == UIState.GameRewards && GameCore.GameMode.Type == GameMode.IO);
            gameRewardsBR.SetActive(state == UIState.GameRewards && GameCore.GameMode.Type == GameMode.BattleRoyale);
            gameModes.SetActive(state == UIState.SwitchGameMode);
            weapons.SetActive(state == UIState.Weapons);
            skins.SetActive(state == UIState.Skins);
            info.SetActive(state == UIState.Info);
            // The money buttons overlay several lobby-side screens as well as rewards.
            moneyButtons.SetActive(state == UIState.Lobby || state == UIState.BankSoft || state == UIState.BankHard || state == UIState.BankFreeItems || state == UIState.Weapons || state == UIState.Skins || state == UIState.GameRewards || state == UIState.Quests);
            playerLevel.SetActive(state == UIState.Lobby);
            player.SetActive(state == UIState.Player);

            back.SetActive(showBack());
        }
    
        private bool showBack()
        {
            // Screens listed here show the back control; ConnectingToGame is among them, and
            // backing out of it cancels the connection in BackAction.
            return state == UIState.BankHard ||
                state == UIState.BankSoft ||
                state == UIState.Leaderboards ||
                state == UIState.Player ||
                state == UIState.Quests ||
                state == UIState.Settings ||
                state == UIState.GameSettings ||
                state == UIState.BankFreeItems ||
                state == UIState.SwitchGameMode ||
                state == UIState.Weapons ||
                state == UIState.Skins ||
                state == UIState.Info ||
                state == UIState.ConnectingToGame;
        }

        void Update()
        {
            // Escape, which Unity also reports for the Android back button, runs BackAction.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                BackAction();
            }
        }

        /// <summary>
        /// On sub-screens the panel's own BackAction goes first; true means it handled back itself,
        /// and only false leaves the screen.
        /// </summary>
        public void BackAction()
        {
            switch(state)
            {
                case (UIState.BankSoft):
                    if (!bank.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.BankHard):
                    if (!bank.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.BankFreeItems):
                    if (!bank.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.Quests):
                    if (!quests.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.Settings):
                    if(!settings.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.Leaderboards):
                    if(!leaderboards.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.GameSettings):
                    // Settings opened from the in-game menu return to that menu, not the lobby.
                    if(!settings.BackAction())
                        SetState(UIState.GameMenu);
                    break;

                case (UIState.SwitchGameMode):
                    if(!gameModes.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.Weapons):
                    if(!weapons.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.Skins):
                    if(!skins.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.Info):
                    if(!info.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.Player):
                    if (!player.BackAction())
                        SetState(UIState.Lobby);
                    break;

                case (UIState.ConnectingToGame):
                    // ForceDisconnect makes a late OnJoinedRoom do nothing, so no character spawns
                    // after the player has backed out.
                    PUNConnection.ForceDisconnect = true;
                    PhotonNetwork.Disconnect();

                    // With the state on Loading, a disconnect callback arriving in that state
                    // matches neither branch of OnDisconnectedFromPhoton.
                    SetState(UIState.Loading);
                    Core.LoadLobbyScene(() =>
                    {
                        SetState(UIState.Lobby);
                    });
                    break;

                case (UIState.Lobby):
                    // Escape in the lobby first closes the offer, then the quit popup, and only
                    // with neither open asks to quit.
                    if(offer.Active)
                    {
                        offer.Hide();
                        return;
                    }

                    if(quit.Active)
                    {
                        quit.Hide();
                        return;
                    }

                    quit.Show();
                    break;

                // In-match, rewards and disconnected screens ignore Escape.
                case (UIState.GameRewards):
                    break;

                case (UIState.GameMenu):
                    break;

                case (UIState.Game):
                    break;

                case (UIState.Disconnected):
                    break;
            }
        }
    }
}
