// Stand-in for Unity's UnityEngine.Input and Touch: no device; the host presses keys and holds touches through HostInput.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Touch
    {
        private readonly Vector2 m_Position;
        private readonly Vector2 m_DeltaPosition;

        internal Touch(Vector2 position, Vector2 deltaPosition)
        {
            m_Position = position;
            m_DeltaPosition = deltaPosition;
        }

        public Vector2 position
        {
            get { return m_Position; }
        }

        public Vector2 deltaPosition
        {
            get { return m_DeltaPosition; }
        }
    }

    public static class Input
    {
        // Key -> the frame in which it went down.
        private static readonly Dictionary<KeyCode, int> keyDownFrames = new Dictionary<KeyCode, int>();
        // Held touches by finger id, in finger order.
        private static readonly SortedDictionary<int, Touch> touches = new SortedDictionary<int, Touch>();

        static Input()
        {
            Engine.OnReset += Reset;
        }

        // True only during the frame in which the key went down.
        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return keyDownFrames.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        // As in Unity, mouse button n is KeyCode.Mouse0 + n.
        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        // The first touch stands for the mouse, as on a phone; no touch: the lower-left corner.
        public static Vector3 mousePosition
        {
            get
            {
                if (touches.Count == 0)
                {
                    return Vector3.zero;
                }
                Vector2 position = touches.Values.First().position;
                return new Vector3(position.x, position.y, 0f);
            }
        }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches.Values.ElementAt(index);
        }

        // The key goes down in the next frame and is down for that frame only.
        internal static void PressKey(KeyCode key)
        {
            Engine.Post(() => keyDownFrames[key] = Time.frameCount);
        }

        internal static void SetTouch(int fingerId, Vector2 position, Vector2 deltaPosition)
        {
            touches[fingerId] = new Touch(position, deltaPosition);
        }

        internal static void ReleaseTouch(int fingerId)
        {
            touches.Remove(fingerId);
        }

        // On Engine.Reset: no key down, no touch held.
        private static void Reset()
        {
            keyDownFrames.Clear();
            touches.Clear();
        }
    }

    // The host's hand on the device: keys, and touches on the screen (pixels from the lower-left corner).
    public static class HostInput
    {
        public static void PressKey(KeyCode key)
        {
            Input.PressKey(key);
        }

        // Puts a finger down, or moves it: held until ReleaseTouch; deltaPosition = its movement this frame.
        public static void SetTouch(int fingerId, Vector2 position, Vector2 deltaPosition)
        {
            Input.SetTouch(fingerId, position, deltaPosition);
        }

        public static void ReleaseTouch(int fingerId)
        {
            Input.ReleaseTouch(fingerId);
        }
    }
}
