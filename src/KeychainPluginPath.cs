/*
 * Declares an empty ScriptableObject type with no fields or behaviour of its own.
 */
using UnityEngine;

public class KeychainPluginPath : ScriptableObject {

}
