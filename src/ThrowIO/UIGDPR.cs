/*
 * Shows a consent panel until the player accepts it. Show returns early once the "pp" key exists
 * in PlayerPrefs, and the accept button hides the panel and writes that key, so later Show calls
 * do nothing. The other two buttons open external pages through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIGDPR : UIBase {

        [SerializeField] private Button btnAccept;
        [SerializeField] private Button btnPP;
        [SerializeField] private Button btnTU;

        /// <summary>
        /// Only the key's presence counts: the setter stores 1 whatever value is assigned, so this
        /// flag cannot be cleared here.
        /// </summary>
        private bool alreadyShown {
            get {
                return PlayerPrefs.HasKey("pp");
            }
            set {
                PlayerPrefs.SetInt("pp", 1);
            }
        }
        
        protected override void Awake() {
            base.Awake();

            btnAccept.onClick.AddListener(onClickYes);
            btnPP.onClick.AddListener(onClickPP);
            btnTU.onClick.AddListener(onClickTU);
        }

        public override void Show() {
            if (alreadyShown) {
                return;
            }
            
            base.Show();
        }

        private void onClickYes() {
            Hide();
            alreadyShown = true;
        }

        private void onClickPP() {
            Application.OpenURL("https://policies.example/privacy");

        }
        
        private void onClickTU() {
            Application.OpenURL("https://policies.example/terms");

        }
    }
}
