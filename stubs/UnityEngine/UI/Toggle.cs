// Stand-in for uGUI's UnityEngine.UI.Toggle: keeps isOn and raises onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike uGUI's Toggle, isOn here notifies no ToggleGroup.
    /// </summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [System.NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }
}
