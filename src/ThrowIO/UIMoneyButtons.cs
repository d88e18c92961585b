/*
 * Shows the soft and hard money balances and opens the matching bank screen when tapped, unless
 * the rewards screen is showing. The balance fields update on Core.Player.OnChanged, which is
 * subscribed in Start and removed in OnDestroy; a change in soft money after the first update also
 * plays particles, an animation and a sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class UIMoneyButtons : UIBase
    {
        [SerializeField] private Button btnBankSoft = null;
        [SerializeField] private Button btnBankHard = null;
        [SerializeField] private Text softField = null;
        [SerializeField] private Text hardField = null;
        [SerializeField] private ParticleSystem softMoneyParticles = null;
		[SerializeField] private Animation softMoneyAnimation = null;

        protected override void Awake()
        {
            base.Awake();

            btnBankSoft.onClick.AddListener(onClickBankSoft);
            btnBankHard.onClick.AddListener(onClickBankHard);
        }

        protected override void Start()
        {
            base.Start();

            Core.Player.OnChanged += onPlayerDataChanged;
            onPlayerDataChanged();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Core.Player.OnChanged -= onPlayerDataChanged;
        }

        /// <summary>
        /// False during the first balance update from Start, so the starting balance is shown
        /// without effects.
        /// </summary>
        bool initialized = false;

        /// <summary>
        /// Starting at -1 makes the first comparison differ for any other balance, so the fields
        /// are written on the first call.
        /// </summary>
        long currentSoft = -1;
        long currentHard = -1;

        private void onPlayerDataChanged()
        {
            if (currentSoft != Core.Player.Balance.SoftMoney)
            {
                softField.text = Utils.NumberWithSpacec(Core.Player.Balance.SoftMoney);

                currentSoft = Core.Player.Balance.SoftMoney;

                // Any later soft-money change, up or down, emits 20 particles and plays the
                // "OnMoneyChanged" animation and the reward sound.
                if (initialized)
                {
                    softMoneyParticles.Emit(20);
					softMoneyAnimation.Play("OnMoneyChanged");
					Core.Audio.PlayUI(AudioManager.UISoundType.Reward);
                }
            }

            if (currentHard != Core.Player.Balance.HardMoney)
            {
                hardField.text = Utils.NumberWithSpacec(Core.Player.Balance.HardMoney);

                currentHard = Core.Player.Balance.HardMoney;
            }

            if (!initialized) initialized = true;
        }

        private void onClickBankHard()
        {
            // Bank taps are ignored while the game rewards screen is active.
            if (Core.UI.state == UIState.GameRewards) return;

            Core.UI.SetState(UIState.BankHard);
        }

        private void onClickBankSoft()
        {
			if (Core.UI.state == UIState.GameRewards) return;

            Core.UI.SetState(UIState.BankSoft);
        }
    }
}
