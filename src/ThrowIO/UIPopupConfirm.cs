/*
 * Shows a yes/no popup with a message set through Confirm, which stores both callbacks before
 * showing. Each button hides the popup first and then runs its callback, and tapping the
 * background counts as no.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class UIPopupConfirm : UIBase
    {
        [SerializeField] private Text messageField;
        [SerializeField] private Button btnYes;
        [SerializeField] private Button btnNo;
        [SerializeField] private Button btnBackground;
        private OnConfirm callbackYes;
        private OnConfirm callbackNo;

        protected override void Awake()
        {
            base.Awake();
            btnBackground.onClick.AddListener(onClickNo);
            btnYes.onClick.AddListener(onClickYes);
            btnNo.onClick.AddListener(onClickNo);
        }

        private void onClickYes()
        {
            Hide();
            callbackYes();
        }

        private void onClickNo()
        {
            Hide();
            callbackNo();
        }

        public void Confirm(string message, OnConfirm yes, OnConfirm no)
        {
            messageField.text = message;
            this.callbackNo = no;
            this.callbackYes = yes;
            Show();
        }
    }
}
