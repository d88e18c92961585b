/*
 * Screen with no behaviour beyond what UIBase provides.
 */
using UnityEngine;

namespace ThrowIO
{
    public class UINoMoney : UIBase
    {
    }
}
