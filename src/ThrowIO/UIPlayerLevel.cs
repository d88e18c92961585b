/*
 * Keeps the lobby's level badge in sync with the player's level and experience, and routes its two
 * buttons to the player profile and leaderboard screens. It subscribes to the player-changed event
 * in Start, refreshes once immediately, and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class UIPlayerLevel : UIBase
    {
        [SerializeField] private Image levelImage;
        [SerializeField] private Text levelField;
        [SerializeField] private Text expField;
        [SerializeField] private Button btnPlayerLevel;
        [SerializeField] private Button btnPlayerRank;
        
        protected override void Awake()
        {
            base.Awake();
            btnPlayerLevel.onClick.AddListener(onClickPlayerLevel);
            btnPlayerRank.onClick.AddListener(onClickPlayerRank);
        }

        private void onClickPlayerLevel()
        {
            Core.UI.SetState(UIState.Player);
        }

        private void onClickPlayerRank()
        {
            Core.UI.SetState(UIState.Leaderboards);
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

        private void onPlayerDataChanged()
        {
            // Level shows one higher than stored; with 40 of 100 experience the text reads 40/100
            // and the fill is 0.4.
            levelField.text = string.Format("Lv {0}", StringsCache.GetNumber((int)Core.Player.Balance.Level + 1));
            expField.text = string.Format("{0}/{1}", Core.Player.Balance.Exp, Core.GameData.Levels.GetExpForLevel((int)Core.Player.Balance.Level +1));
            levelImage.fillAmount = (float)(int)Core.Player.Balance.Exp / Core.GameData.Levels.GetExpForLevel((int)Core.Player.Balance.Level + 1);
        }
    }
}
