/*
 * Logs the link name whenever a link in the TextPic component on this object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;
namespace UnityEngine.UI.Extensions.Examples
{
    public class testHref : MonoBehaviour
    {
        public TextPic textPic;

        void Awake()
        {
            textPic = GetComponent<TextPic>();
        }

        void OnEnable()
        {
            // Adding the listener here and removing it in OnDisable keeps it from being added
            // twice when the object is re-enabled.
            textPic.onHrefClick.AddListener(OnHrefClick);
        }
        void OnDisable()
        {
            textPic.onHrefClick.RemoveListener(OnHrefClick);
        }

        void OnHrefClick(string hrefName)
        {
            Debug.Log("Click on the " + hrefName);
        }
    }
}
