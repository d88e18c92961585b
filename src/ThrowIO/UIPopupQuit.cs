/*
 * Asks the player whether to quit: yes hides the popup and quits the application, no only hides
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class UIPopupQuit : UIBase
    {
        [SerializeField] private Button btnYes;
        [SerializeField] private Button btnNo;
        
        protected override void Awake()
        {
            base.Awake();
            btnYes.onClick.AddListener(onClickYes);
            btnNo.onClick.AddListener(onClickNo);
        }

        private void onClickYes()
        {
            Hide();
            Application.Quit();
        }

        private void onClickNo()
        {
            Hide();
        }
    }
}
