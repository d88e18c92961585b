/*
 * Shows reward popups, either for a single reward, a hero, a weapon, or a list of rewards shown
 * one after another. Init must be called to wire the OK button to Hide. For a list, Hide is
 * overridden to show the next reward instead of closing until the list runs out, and the
 * single-reward entry points clear the list so Hide closes at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIRewardPopup : UIBase
    {
        [SerializeField] private Image rewardImage;
        [SerializeField] private Text numberField;
        [SerializeField] private Image moneyIconImage;
        [SerializeField] private Button okBtn;
        
        private Reward[] multipleRewards;
        private int multipleRewardsIndex;

        public void Init()
        {
            okBtn.onClick.AddListener((() => { Hide(); }));
        }
        
        public void Show(Reward reward)
        {
            multipleRewards = null;
            showReward(reward);
            Show();
            Core.Audio.PlayUI(AudioManager.UISoundType.ChestShow);
        }

        /// <summary>
        /// The array must hold at least one reward, since the first one is read at once.
        /// </summary>
        public void Show(Reward[] rewards)
        {
            multipleRewardsIndex = 0;
            multipleRewards = rewards;
            showMultipleRewards();
            Show();
        }

        /// <summary>
        /// Skin and weapon unlocks show their item icon, and anything else goes through showReward;
        /// the index then moves past the reward just shown.
        /// </summary>
        private void showMultipleRewards()
        {
            var reward = multipleRewards[multipleRewardsIndex];
            switch (reward.type)
            {
                case RewardType.SkinUnlock:
                    showHero(reward.valueInt);
                    break;
                case RewardType.WeaponUnlock:
                    showWeapon(reward.valueInt);
                    break;
                default:
                    showReward(reward);
                    break;
            }
            multipleRewardsIndex++;
            Core.Audio.PlayUI(AudioManager.UISoundType.ChestShow);
        }

        /// <summary>
        /// With three rewards, Show draws the first; the first two OK presses show the second and
        /// third; the third press finally closes the popup.
        /// </summary>
        public override void Hide()
        {
            if (multipleRewards != null &&  multipleRewardsIndex < multipleRewards.Length)
            {
                showMultipleRewards();
                return;
            }
            base.Hide();
        }

        public void ShowHeroReward(int hero)
        {
            multipleRewards = null;
            showHero(hero);
            Show();
        }

        private void showHero(int hero)
        {
            rewardImage.sprite = Core.GameData.GetIconBySkin(hero);
            numberField.gameObject.SetActive(false);
        }

        public void ShowWeaponReward(int weapon)
        {
            multipleRewards = null;
            showWeapon(weapon);
            Show();
        }

        private void showWeapon(int weapon)
        {
            rewardImage.sprite = Core.WeaponsData.GetView(weapon).icon;
            numberField.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only money rewards show a number and coin icon; MoneySoftByLevel uses FinalNumber, and
        /// every other type hides the number.
        /// </summary>
        private void showReward(Reward reward)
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

                default:
                    numberField.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
