// Stand-in for Unity Standard Assets' UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager: virtual buttons the host holds down or lets go.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly HashSet<string> heldButtons = new HashSet<string>();

        static CrossPlatformInputManager()
        {
            Engine.OnReset += Reset;
        }

        // True while the named virtual button is held (between SetButtonDown and SetButtonUp).
        public static bool GetButton(string name)
        {
            return heldButtons.Contains(name);
        }

        // Host side: the on-screen button named is pressed and held.
        public static void SetButtonDown(string name)
        {
            heldButtons.Add(name);
        }

        // Host side: the on-screen button named is let go.
        public static void SetButtonUp(string name)
        {
            heldButtons.Remove(name);
        }

        // On Engine.Reset: no button held.
        private static void Reset()
        {
            heldButtons.Clear();
        }
    }
}
