/*
 * Runs the daily case popup: each Show rolls a fresh reward from the daily case settings and
 * resets the opened and taken flags. The open button plays the opening animation once per showing
 * and displays the reward. The reward is granted once, either by the OK button or by the open-more
 * button, and the open-more button asks for a rewarded ad and, if it plays, shows the popup again
 * with a new reward. The doubleChestShown flag, cleared only in Hide, hides the open-more button
 * on that second showing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIOpenCase : UIBase
    {
        [SerializeField] private Button openBtn;
        [SerializeField] private Button okBtn;
        [SerializeField] private Button openMoreBtn;
        [SerializeField] private Animator caseAnim;
        [SerializeField] private Image rewardImage;
        [SerializeField] private Text numberField;
        [SerializeField] private Image moneyIconImage;

        private bool opened;
        private bool rewardTaken;
        private bool adsRequested;
        private bool doubleChestShown;

        private CaseReward reward;

        protected override void Awake()
        {
            base.Awake();
            // Opening happens at most once per Show; the player-changed call lets listeners
            // refresh after the case is opened.
            openBtn.onClick.AddListener(() =>
            {
                if(opened) return;
                opened = true;
                caseAnim.SetBool("Open", true);
                showReward(reward);
                Core.Player.CallOnChanged();
                Core.Audio.PlayUI(AudioManager.UISoundType.ChestOpen);
            });
            // The reward is taken only if the open-more button has not already taken it, so one
            // reward is granted once per showing.
            okBtn.onClick.AddListener(() =>
            {
               if(!rewardTaken)
                   reward.Take(false);
               Hide();
               rewardTaken = true;
            });
            // The reward is taken in this same click whatever the ad's outcome; only a successful
            // ad marks the extra chest and calls Show again.
            openMoreBtn.onClick.AddListener(() =>
            {
                Core.UI.loadingAds.ShowAds(AdsPlacement.rewarded, (shown =>
                {
                    if (shown)
                    {
                        doubleChestShown = true;
                        Show();
                    }
                }));

                if (!rewardTaken)
                {
                    reward.Take(false);
                    rewardTaken = true;
                }
            });
        }

        /// <summary>
        /// Clearing doubleChestShown here means the next Show of a new popup offers the open-more
        /// button again.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            doubleChestShown = false;
        }

        /// <summary>
        /// Each call rolls a new reward and rearms both flags, so the open and OK buttons work
        /// again for that reward.
        /// </summary>
        public override void Show()
        {
            base.Show();
            reward = Core.GameData.CaseSettings.GetDailyCaseReward().InitializeReward();
            opened = false;
            rewardTaken = false;
            caseAnim.SetBool("Open", false);
            Core.Audio.PlayUI(AudioManager.UISoundType.ChestShow);
            adsRequested = false;
            openMoreBtn.gameObject.SetActive(!doubleChestShown);
        }

        /// <summary>
        /// Money types show a count with the matching coin icon, and MoneySoftByLevel shows
        /// FinalNumber instead of number. Random hero and weapon rewards call InitRandomReward
        /// first, so valueInt holds the picked item before its icon replaces the default one.
        /// </summary>
        private void showReward(CaseReward reward)
        {
            rewardImage.sprite = reward.icon;
            switch (reward.type)
            {
                
                case RewardType.MoneySoft:
                    numberField.gameObject.SetActive(true);
                    numberField.text = Utils.NumberWithSpacec(reward.number);
                    moneyIconImage.sprite = Core.GameSettings.Icons.SoftMoneySmall;
                    break;
                case RewardType.MoneySoftByLevel:
                    numberField.gameObject.SetActive(true);
                    numberField.text = Utils.NumberWithSpacec(reward.FinalNumber);
                    moneyIconImage.sprite = Core.GameSettings.Icons.SoftMoneySmall;
                    break;
                case RewardType.MoneyHard:
                    numberField.gameObject.SetActive(true);
                    numberField.text = Utils.NumberWithSpacec(reward.number);
                    moneyIconImage.sprite = Core.GameSettings.Icons.HardMoneySmall;
                    break;
                case RewardType.RandomHero:
                    reward.InitRandomReward();
                    rewardImage.sprite = Core.GameData.GetIconBySkin(reward.valueInt);
                    numberField.gameObject.SetActive(false);
                    break;
                case RewardType.RandomWeapon:
                    reward.InitRandomReward();
                    rewardImage.sprite = Core.WeaponsData.GetView(reward.valueInt).icon;
                    numberField.gameObject.SetActive(false);
                    break;
                    default:
                        numberField.gameObject.SetActive(false);
                        break;
            }
        }
    }
}
