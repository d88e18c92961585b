using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO {
    /// <summary>
    /// Screen with no logic of its own beyond UIBase show and hide.
    /// </summary>
    public class UIConnectingToGame : UIBase {
    }
}
