/*
 * Declares a panel type that adds no behaviour beyond what UIBase supplies.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    public class UIHowToPlay : UIBase {
    }
}
