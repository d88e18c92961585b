// Stand-in for the Unity UI Extensions' UnityEngine.UI.Extensions.TextPic: a Text whose link clicks raise onHrefClick.
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class TextPic : Text
    {
        public class HrefClickEvent : UnityEvent<string>
        {
        }

        private HrefClickEvent m_OnHrefClick = new HrefClickEvent();

        public HrefClickEvent onHrefClick
        {
            get { return m_OnHrefClick; }
            set { m_OnHrefClick = value; }
        }
    }
}
