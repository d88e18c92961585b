/*
 * Keeps the player's frame-rate, sound, sensitivity and language choices in memory, backed by
 * PlayerPrefs. The constructor loads each stored value with a default and applies the frame rate.
 * Each setter writes the new value to PlayerPrefs, updates the field, and then raises
 * onSettingsChanged so listeners read the new state.
 */
using UnityEngine;
namespace ThrowIO {
    /// <summary>
    /// ローカルの設定値を取得とセット
    /// </summary>
    public class LocalSettings {

        /// <summary>
        /// PlayerPrefs keys. Changing one makes earlier saved values unreachable, so the
        /// constructor's defaults apply instead.
        /// </summary>
        private const string VALUE_FPS60        = "FPS60";
        private const string VALUE_SOUND        = "Sound";
        private const string VALUE_AIMASSIST    = "AIMASSIST";
        private const string VALUE_AUTOFIRE     = "AUTOFIRE";
        private const string VALUE_SENS         = "SENS";
        private const string VALUE_LANGUAGE     = "LANGUAGE";

        private bool _FPS60;
        private bool _Sound;
        private float _Sens;
        private int _Language;

        /// <summary>
        /// Raised after a setter has stored its value, even when that value is unchanged. It is
        /// null when nothing has subscribed.
        /// </summary>
        public event OnSettingsChanged onSettingsChanged;

        public bool FPS60 {
            get {
                return _FPS60;
            }
            set {
                PlayerPrefs.SetInt(VALUE_FPS60, value ? 1 : 0);
                _FPS60 = value;
                //FPS60=>60fps、zero=>30fps
                Application.targetFrameRate = value ? 60 : 30;

                //設定が変わった場合のイベント
                if ( onSettingsChanged != null ) {
                    onSettingsChanged();
                }
            }
        }

        public bool Sound {
            get {
                return _Sound;
            }
            set {
                PlayerPrefs.SetInt(VALUE_SOUND, value ? 1 : 0);
                _Sound = value;

                //設定が変わった場合のイベント
                if ( onSettingsChanged != null ) {
                    onSettingsChanged();
                }
            }
        }

        public float Sens {
            get {
                return _Sens;
            }
            set {
                // Both the stored and the in-memory value are clamped, so 2.0 becomes 1.0 and 0
                // becomes 0.05.
                PlayerPrefs.SetFloat(VALUE_SENS, Mathf.Clamp(value, 0.05f, 1.0f));
                _Sens = Mathf.Clamp(value, 0.05f, 1.0f);

                //設定が変わった場合のイベント
                if ( onSettingsChanged != null ) {
                    onSettingsChanged();
                }
            }
        }
        /// <summary>
        /// 言語
        /// </summary>
        public int Language {
            get {
                return _Language;
            }
            set {
                // There is no range check here, so any int is saved as given.
                PlayerPrefs.SetInt(VALUE_LANGUAGE, value);
                _Language = value;

                //設定が変わった場合のイベント
                if ( onSettingsChanged != null ) {
                    onSettingsChanged();
                }
            }
        }

        public LocalSettings() {

            // Booleans are stored as 1 or 0, and a missing key defaults to 1, so FPS60 and Sound
            // start on.
            _FPS60  = PlayerPrefs.GetInt(VALUE_FPS60, 1) == 1;
            _Sound  = PlayerPrefs.GetInt(VALUE_SOUND, 1) == 1;
            _Sens   = PlayerPrefs.GetFloat(VALUE_SENS, 0.5f);
            _Language = PlayerPrefs.GetInt(VALUE_LANGUAGE, 0);


            //FPS60 はtargetFrameRateをセット
            Application.targetFrameRate = FPS60 ? 60 : 30;
        }
    }
}
