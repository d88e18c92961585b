/*
 * Runs the main lobby screen. Its buttons switch Core.UI states, some after a short delay. The
 * player's name, icon, current weapon and skin, and collection counts are rewritten on every
 * Core.Player.OnChanged; that subscription and the purchase subscription are made in Start and
 * removed in OnDestroy. Each Show refreshes the attention markers and achievement progress, may
 * trigger the rate-us, daily bonus and consent popups, and rotates a side panel whose position is
 * kept in PlayerPrefs. StartTheGame records the last online choice so the no-argument and silent
 * variants can repeat it.
 */
using PlayFab.ClientModels;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Newtonsoft.Json;

namespace ThrowIO
{
    public class UILobby : UIBase
    {
        [SerializeField] private Button btnPlay = null;
        [SerializeField] private Button btnWeapons = null;
        [SerializeField] private Button btnSkins = null;
        [SerializeField] private Button btnLeaderboards = null;
        [SerializeField] private Button btnSettings = null;
        [SerializeField] private Button btnQuests = null;
        [SerializeField] private Button btnPlayer = null;
        [SerializeField] private Button btnInfo = null;
        [SerializeField] private Button btnAchs = null;
        [SerializeField] private Text achsProgressField = null;

        [SerializeField] private Button btnBank = null;

        [SerializeField] private Image attentionClan = null;
        [SerializeField] private Image attentionQuests = null;
        [SerializeField] private Image attentionBank = null;
        [SerializeField] private Image attentionArsenal = null;

        [SerializeField] private Image playerIconImage = null;
        [SerializeField] private InputField playerNameField = null;

        [SerializeField] private Image currentWeaponImage = null;
        [SerializeField] private Image currentSkinImage = null;
        [SerializeField] private Text weaponsProgress = null;
        [SerializeField] private Text skinsProgress = null;

        [SerializeField] private FacebookShareButton facebookShareSkin = null;
        [SerializeField] private GameObject freeMoneyAds = null;
        [SerializeField] private GameObject noadsButton = null;

        protected override void Awake()
        {
            base.Awake();

            btnPlay.onClick.AddListener(onClickPlay);
            btnWeapons.onClick.AddListener(onClickWeapons);
            btnSkins.onClick.AddListener(onClickSkins);
            btnLeaderboards.onClick.AddListener(onClickLeaderboards);
            btnPlayer.onClick.AddListener(onClickPlayer);
            btnQuests.onClick.AddListener(onClickQuests);
            btnSettings.onClick.AddListener(onClickSettings);
            btnBank.onClick.AddListener(onClickBank);
            btnInfo.onClick.AddListener(onClickInfo);
            playerNameField.onEndEdit.AddListener(onNameEdited);

            btnAchs.onClick.AddListener(onClickAchs);
            // This platform check holds only until the first Update, which sets visibility from
            // achievement authentication every frame.
            btnAchs.gameObject.SetActive(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor);

            // Resetting the stored index means the first Show of each run starts with the
            // free-money panel.
            rightPanelIndex = 0;
        }

        private void Update()
        {
            btnAchs.gameObject.SetActive(Core.Achivements.Authenticated);
        }

        private void onClickInfo()
        {
            Core.UI.SetState(UIState.Info);
        }

        private void onNameEdited(string newName)
        {
            // Names shorter than 3 characters are rejected and the field is reset to the stored
            // name.
            if (string.IsNullOrEmpty(newName) || newName.Length < 3)
            {
                playerNameField.text = Core.Player.PlayerName;
                return;
            }

            // The name is stored, listeners are notified, and only then is the new name pushed
            // through Core.Auth.
            Core.Player.PlayerName = newName;
            Core.Player.CallOnChanged();
            Core.Auth.UpdatePlayerName();
        }

        protected override void Start()
        {
            base.Start();

            Core.Player.OnChanged += onPlayerDataChanged;
            Core.Store.onPurchased += onProductPurchased;

            // Fills the lobby fields at once rather than waiting for the first change event.
            onPlayerDataChanged();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Core.Player.OnChanged -= onPlayerDataChanged;
            Core.Store.onPurchased -= onProductPurchased;
        }

        private void onProductPurchased(AppStoreProduct product)
        {
            // Buying "noads" hides the no-ads button right away, without waiting for the next
            // panel refresh.
            if (product.id == "noads")
            {
                noadsButton.SetActive(false);
            }
        }

        public override void Show()
        {
            base.Show();

            updateAttentions();

            Core.Achivements.LoadAchProgress();
            updateRightPanel();

            // The rate-us prompt is considered only after 120 seconds since startup, for an
            // initialized player owning more than one weapon or skin.
            if (Time.time > 2*60f && Core.Player.Initialized)
            {
                if (Core.Player.Weapons.Count > 1 || Core.Player.Skins.Count > 1)
                {
                    Core.UI.rateUs.Trigger();
                }
            }

            Core.UI.dailyBonus.Trigger();
            Core.UI.gdpr.Show();
        }

        /// <summary>
        /// Kept in PlayerPrefs, so the panel rotation continues across sessions.
        /// </summary>
        private int rightPanelIndex { 
            get { return PlayerPrefs.GetInt("right_panel_index", 0); }
            set { PlayerPrefs.SetInt("right_panel_index", value); }
        }

        private void updateRightPanel()
        {
            freeMoneyAds.SetActive(false);
            noadsButton.SetActive(false);
            facebookShareSkin.gameObject.SetActive(false);

            bool canShareFb = false;

            // The stored last-share value is read as DateTime ticks and compared with server time.
            DateTime facebookShareDateTime = new DateTime(Core.Player.Timers.lastFacebookShare);

            TimeSpan diffFBShare = Core.Time.serverTime - facebookShareDateTime;

            // Index parity picks the panel: even shows free-money ads, odd tries the share button.
            int index = rightPanelIndex%2;

            switch(index)
            {
                case 0:
                    freeMoneyAds.SetActive(!Core.FirstLaunch);
                    break;

                case 1:
                    // When sharing can't be offered, the index moves on and the method runs again
                    // on the even case; for example, index 3 falls through to index 4, shows free
                    // money, and leaves 5 stored.
                    if (facebookShareSkin.AlreadyTaken || !canShareFb || diffFBShare.TotalHours < 6d || Application.platform != RuntimePlatform.Android)
                    {
                        rightPanelIndex++;
                        updateRightPanel();
                        return;
                    }
                    facebookShareSkin.gameObject.SetActive(true);
                    break;
            }

            // The no-ads button is set after the switch, whichever panel was picked.
            noadsButton.SetActive(!Core.FirstLaunch && !(bool)Core.Player.Balance.NoAds && Core.Store.IsInitialized());

            // Moving the index on makes the next Show try the other panel.
            rightPanelIndex++;
        }


        public void SetAchisProgress(int complete, int total)
        {
            // Shown as completed over total, for example "3/10".
            achsProgressField.text = string.Format("{0}/{1}", complete, total);
        }

        private void updateAttentions()
        {
            attentionArsenal.gameObject.SetActive(false);
            attentionClan.gameObject.SetActive(false);
            attentionBank.gameObject.SetActive(false);
            attentionQuests.gameObject.SetActive(false);

            // All markers are cleared first; only quests and bank are then turned back on from
            // current state, so arsenal and clan stay hidden.
            attentionQuests.gameObject.SetActive(Core.Quests.HasActions);
            attentionBank.gameObject.SetActive(Core.UI.bank.freeHardBtn.isActive || Core.UI.bank.freeSoftBtn.isActive);
        }

        private void onPlayerDataChanged()
        {
            playerNameField.text = Core.Player.PlayerName;

            playerIconImage.sprite = Core.GameData.GetIconBySkin(Core.Player.CurrentSkin);
            currentSkinImage.sprite = Core.GameData.GetSkin(Core.Player.CurrentSkin).icon;
            currentWeaponImage.sprite = Core.WeaponsData.GetView(Core.Player.CurrentWeapon).icon;
            weaponsProgress.text = string.Format("{0}/{1}", Core.Player.Weapons.Count, Core.WeaponsData.Weapons.Length);
            skinsProgress.text = string.Format("{0}/{1}", Core.Player.Skins.Count, Core.GameData.Skins.Length);
        }
        
        private void onClickAchs()
        {
            Core.Achivements.ShowAchsUI();
        }

        private void onClickSwitchMode()
        {
            Core.UI.SetState(UIState.SwitchGameMode);
        }

        private void onClickBank()
        {
            Core.UI.SetState(UIState.BankFreeItems);
        }

        private void onClickSettings()
        {
            Core.UI.SetState(UIState.Settings);
  
        }

        private void onClickQuests()
        {
            Core.UI.SetState(UIState.Quests);
        }

        private void onClickPlayer()
        {
            Core.UI.SetState(UIState.Player);
        }

        private void onClickLeaderboards()
        {
            Core.UI.SetState(UIState.Leaderboards);
        }

        private void onClickWeapons()
        {
            // The state change is delayed 0.1 seconds through Core.WaitBefore.
            Core.WaitBefore(0.1f, () =>
            {
                Core.UI.SetState(UIState.Weapons);
            });
        }

        private void onClickSkins()
        {
            Core.WaitBefore(0.1f, () =>
            {
                Core.UI.SetState(UIState.Skins);
            });
        }

        /// <summary>
        /// Remembered online choice reused by StartTheGame and StartTheGameSilent; defaults to
        /// online.
        /// </summary>
        bool lastIsOnline = true;

        private void onClickPlay()
        {
            Core.UI.SetState(UIState.SwitchGameMode);
        }

        public void StartTheGameSilent()
        {
            StartTheGame(lastIsOnline, true);
        }

        public void StartTheGame()
        {
            StartTheGame(lastIsOnline);
        }

        public void StartTheGame(bool isOnline, bool silent = false)
        {
            lastIsOnline = isOnline;

            // Starts the game 0.2 seconds later and then re-enables Play; the button is disabled
            // right away below so repeated taps can't queue extra starts.
            Core.WaitBefore(0.2f, () =>
            {
                Core.StartGame(isOnline);
                btnPlay.interactable = true;
            });

            // Silent starts skip the Play click sound.
            if (!silent) Core.Audio.PlayUI(AudioManager.UISoundType.ClickPlay);

            btnPlay.interactable = false;
        }

        public void OpenWeapons()
        {
            // Going through the button reuses its delayed state change.
            btnWeapons.onClick.Invoke();
        }

        public void OpenQuests()
        {
            btnQuests.onClick.Invoke();
        }
    }
}
