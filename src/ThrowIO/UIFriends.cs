/*
 * Plain UIBase panel with no behaviour beyond the base show and hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIFriends : UIBase {
    }
}
