/*
 * Binds the settings screen's FPS and sound toggles and the sensitivity slider to the local
 * settings. Start loads the saved values into the controls, and each change handler writes the new
 * value back. The toggle handlers also recolor the on and off labels and show the on marker.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class UISettings : UIBase
    {
        [Header("General")] 
        [SerializeField] private Color toggleOnColor;
        [SerializeField] private Color toggleOffColor;
        
        [Header("FPS Toggle")] 
        [SerializeField] private Toggle fpsToggle;
        [SerializeField] private Text fpsOffField;
        [SerializeField] private Text fpsOnField;
        [SerializeField] private GameObject fpsOnToggle;

        [Header("Sounds Toggle")] 
        [SerializeField] private Toggle soundToggle;
        [SerializeField] private Text soundOffField;
        [SerializeField] private Text soundOnField;
        [SerializeField] private GameObject soundOnToggle;
        
        [Header("Sens")]
        [SerializeField] private Slider sensSlider;
        
         
        
        protected override void Start()
        {
            base.Start();
            // The listener is attached before isOn is set, so loading a saved value that differs
            // from the toggle's current state runs the handler and updates the labels.
            fpsToggle.onValueChanged.AddListener(onFpsValueChanged);
            fpsToggle.isOn = Core.LocalSettings.FPS60;
            
            soundToggle.onValueChanged.AddListener(onSoundValueChanged);
            soundToggle.isOn = Core.LocalSettings.Sound;

            // Sensitivity ranges from 0.05 to 1; the saved value is assigned before the listener
            // is attached, so loading it does not write it back.
            sensSlider.minValue = 0.05f;
            sensSlider.maxValue = 1f;
            sensSlider.value = Core.LocalSettings.Sens;
            sensSlider.onValueChanged.AddListener(onSensSliderChanged);
        }

        private void onSensSliderChanged(float val)
        {
            Core.LocalSettings.Sens = val;
        }

        private void onFpsValueChanged(bool value)
        {
            // When on, the on label gets the on color and the off label the off color, and the
            // reverse when off.
            fpsOffField.color = value ? toggleOffColor: toggleOnColor;
            fpsOnField.color = value ? toggleOnColor: toggleOffColor;
            fpsOnToggle.SetActive(value);
            Core.LocalSettings.FPS60 = value;
        }

        private void onSoundValueChanged(bool value)
        {
            soundOffField.color = value ? toggleOffColor: toggleOnColor;
            soundOnField.color = value ? toggleOnColor: toggleOffColor;
            soundOnToggle.SetActive(value);
            Core.LocalSettings.Sound = value;
        }
    }
}
