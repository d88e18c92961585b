/*
 * Holds input as static state that the rest of the game reads. Named axes are written through
 * WriteAxis and exposed as Move and Rotation. Fire is refreshed from the cross-platform Fire1
 * button on each GlobalEvents update tick, so a live instance is needed to keep it current.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace ThrowIO
{
	public class InputManager : MonoBehaviour
	{
        /// <summary>
        /// Starts both axis names at zero so Move and Rotation can be read before any WriteAxis
        /// call. The names are compile-time constants, so they can be used above their
        /// declarations.
        /// </summary>
        private static Dictionary<string, Vector2> axises = new Dictionary<string, Vector2>() {
            { MoveAxisName, Vector2.zero },
            { RotationAxisName, Vector2.zero },
        };

        public const string MoveAxisName = "move";
        public const string RotationAxisName = "rotation";

        public static bool Fire = false;
        public static Vector2 Move { get { return axises[MoveAxisName]; } }
        public static Vector2 Rotation { get { return axises[RotationAxisName]; } }

        private static Vector2 targetRotation = new Vector2();
        private static float inputMoveClamp;

        /// <summary>
        /// Subscribed here and removed in OnDestroy, so a destroyed instance stops writing Fire.
        /// </summary>
        private void Awake()
        {
            GlobalEvents.onUpdateDelta += onUpdateDelta;
        }

        private void Start()
        {
            inputMoveClamp = Core.GameSettings.Control.inputMoveClamp;
        }

        private void OnDestroy()
        {
            GlobalEvents.onUpdateDelta -= onUpdateDelta;
        }

        /// <summary>
        /// Accepts any name and adds an entry for an unknown one; only the two preset names are
        /// read back through Move and Rotation.
        /// </summary>
        public static void WriteAxis(string axis, Vector2 val)
        {
            axises[axis] = val;
        }

        private void onUpdateDelta(float deltaTime)
        {
            Fire = CrossPlatformInputManager.GetButton("Fire1");
        }
        

        private static float clampInputValue(float val)
        {
            if (val > 0 && val <= inputMoveClamp)
                return inputMoveClamp;
            if (val > inputMoveClamp)
                return 1;
            if (val < 0 && val >= -inputMoveClamp)
                return -inputMoveClamp;
            if (val < -inputMoveClamp)
                return -1;
            return 0;
        }

    }
}
