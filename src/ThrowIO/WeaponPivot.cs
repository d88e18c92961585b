/*
 * An empty MonoBehaviour that declares no fields or methods of its own.
 */
using UnityEngine;

namespace ThrowIO
{
    public class WeaponPivot : MonoBehaviour
    {
    }
}
