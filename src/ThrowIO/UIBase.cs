/*
 * Base for UI panels. Each panel's visibility is tracked in Active and mirrored by activating or
 * deactivating its GameObject. Setup runs in Awake, or lazily on the first Show or Hide; it
 * stretches the RectTransform to its anchors and may hide the panel at start. Show either makes
 * the CanvasGroup visible at once or plays a show animation picked by animType. Show and Hide
 * raise their events only when Active actually changes.
 */
using UnityEngine;

namespace ThrowIO {
    public delegate void OnShow();
    public delegate void OnHide();
	public class UIBase : MonoBehaviour {

		[SerializeField]
		private bool instaShow = false;

        [SerializeField]
        private bool hideOnStart = true;

        public event OnShow onShow;
        public event OnHide onHide;

        public bool Active { get; private set; }

        private void init() {
            this.inited = true;
            this.rt = this.transform as RectTransform;
            // Zeroing both offsets puts the panel's edges exactly on its anchors.
            this.rt.offsetMax = this.rt.offsetMin = Vector2.zero;
            // Active follows the object, so the Hide below deactivates an active one and a Show
            // before Awake activates an inactive one.
            this.Active = this.gameObject.activeSelf;
            this.cnvGroup = this.GetComponent<CanvasGroup>();
            if ( this.hideOnStart ) {
                Hide ();
            }
            this.anim = this.GetComponent<Animation>();
        }

        public RectTransform rt { get; private set; }

        protected virtual void Awake () {
			this.init ();
		}

		protected virtual void Start () {}

        protected virtual void OnEnable () {}

        protected virtual void OnDisable() {
            // Sets alpha to zero whenever the panel is disabled, so an instant Show has to set it
            // back to one.
            this.cnvGroup.alpha = 0f;
        }

		protected virtual void OnDestroy () {
		}

		public virtual void Show () {
            if ( !this.inited ) {
                this.init ();
            }
			if (!Active) {
				this.gameObject.SetActive (true);
				Active = true;
				if ( instaShow ) {
                    this.cnvGroup.alpha = 1;
                    this.cnvGroup.interactable = true;
					this.transform.localScale = Vector3.one;
				} else {
					switch ( animType ) {
                        case AnimationType.Simple:
                            // A non-instant show needs the Animation component to hold clips with
                            // exactly these names.
                            this.anim.Play ( "SimpleShow", PlayMode.StopAll );
                            break;
                        case AnimationType.Popup:
                            this.anim.Play ( "PopupShow", PlayMode.StopAll );
                            break;
                        default:
                            break;
                    }
				}
                if ( this.onShow != null ) {
                    this.onShow ();
                }
			}
		}

        public enum AnimationType {
			Simple = 0,
			Popup = 1
		};

		private Animation anim;
		public AnimationType animType = AnimationType.Simple;
        private CanvasGroup cnvGroup;

		public virtual void Hide () {
            if ( !this.inited ) {
                this.init ();
            }
			if (Active) {
				// Hiding is immediate, with no animation.
				this.gameObject.SetActive (false);
				Active = false;
                if ( this.onHide != null ) {
                    this.onHide ();
                }
			}
		}

        public void SetActive ( bool active ) {
			if ( active ) {
				Show ();
			} else {
				Hide ();
			}
        }

        /// <summary>
        /// Returns false unless a derived panel overrides it.
        /// </summary>
        virtual public bool BackAction () {
            return false;
        }

        private bool inited = false;
	}
}
