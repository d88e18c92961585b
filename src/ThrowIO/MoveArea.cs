/*
 * Turns drags in a touch area into input for a named InputManager axis on each
 * GlobalEvents.onUpdateDelta tick. It takes the first touch inside its anchor rectangle and
 * divides that touch's per-frame delta by the screen height and multiplies it by senseFactor. The
 * result is clamped to length 1. With accumulate set, deltas add up across ticks; otherwise each
 * tick replaces the value. resetWhenZeroInput zeroes the value while the finger is still, and
 * leaving the zone always zeroes it.
 */
using UnityEngine;


namespace ThrowIO
{
    public class MoveArea : MonoBehaviour
    {
        #region Private Data

        [SerializeField] private float senseFactor = 1;
        [SerializeField] private string axisName;
        [SerializeField] private bool accumulate;
        [SerializeField] private bool resetWhenZeroInput;

        protected Vector2 inputValue;
        private Vector2 zeroVector = Vector2.zero;

        #endregion

        #region Protected Data

        protected RectTransform rt;

        #endregion

        #region Private Methods

        private Vector2 minScreenCoords;
        private Vector2 maxScreenCoords;
        private float screenFactor;

        private Touch zoneTouch;


        protected virtual void OnEnable()
        {
            rt = transform as RectTransform;

            minScreenCoords = new Vector2(Screen.width, Screen.height) * rt.anchorMin;
            maxScreenCoords = new Vector2(Screen.width, Screen.height) * rt.anchorMax;
            // Dividing by the screen height makes the same fraction of the screen give the same
            // input at any resolution. Worked example: a 54 px delta on a 1080 px screen with
            // senseFactor 2 gives 0.1.
            screenFactor = 1f / Screen.height;
            GlobalEvents.onUpdateDelta += updateDeltaTime;
        }

        protected virtual void OnDisable()
        {
            GlobalEvents.onUpdateDelta -= updateDeltaTime;
        }

        protected virtual void updateDeltaTime(float deltaTime)
        {
            bool inZone = false;

            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                if (touchInZone(touch.position))
                {
                    zoneTouch = touch;
                    inZone = true;

                    break;
                }
            }

            if (inZone)
            {
                Vector2 delta = zoneTouch.deltaPosition;

                // Approximately allows a small tolerance, so only a finger that is essentially
                // still resets the value.
                if (resetWhenZeroInput && Mathf.Approximately(delta.magnitude, 0))
                {
                    inputValue = zeroVector;
                }
                else
                {
                    Vector2 inputForce = zoneTouch.deltaPosition * screenFactor * senseFactor;

                    if (accumulate)
                    {
                        inputValue += inputForce;
                    }
                    else
                    {
                        inputValue = inputForce;
                    }

                    // With accumulation, the clamp keeps the summed value at most length 1. Worked
                    // example: (0.8,0) plus (0.5,0) becomes (1,0).
                    inputValue = Vector2.ClampMagnitude(inputValue, 1f);
                }
            }
            else
            {
                // Any accumulated value is discarded when no touch is in the zone.
                inputValue = zeroVector;
            }

            InputManager.WriteAxis(axisName, inputValue);
        }

        private bool touchInZone(Vector2 pos)
        {
            return (pos.x >= minScreenCoords.x && pos.x <= maxScreenCoords.x &&
                    pos.y >= minScreenCoords.y && pos.y <= maxScreenCoords.y);
        }

        #endregion
    }
}
