/*
 * Turns a touch into joystick input on each GlobalEvents.onUpdateDelta tick while enabled. It
 * takes the first touch inside the screen rectangle set by this RectTransform's anchors and turns
 * its offset from the center into a unit direction. That direction is written to the named
 * InputManager axis, and the handle moves to the direction times the radius. With no touch in the
 * zone, it writes zero and recenters the handle.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ThrowIO
{
    public class Joystick : MonoBehaviour
    {
        #region Private Data

        [SerializeField] private float senseFactor = 1;
        [SerializeField] private RectTransform handler;
        [SerializeField] private RectTransform center;
        [SerializeField] private float joystickRadius;
        [SerializeField] private string axisName;

        public Vector2 inputValue;

        private Vector2 zeroVector = Vector2.zero;
        private Vector2 centerPosition;

        #endregion

        #region Protected Data

        protected RectTransform rt;

        #endregion

        #region Private Methods

        private Vector2 minScreenCoords;
        private Vector2 maxScreenCoords;
        private float screenFactor;

        private Touch zoneTouch;

        private void OnEnable()
        {
            GlobalEvents.onUpdateDelta += updateDeltaTime;

            rt = transform as RectTransform;

            // Anchors are fractions of the parent, so multiplying them by the screen size gives
            // pixels when the parent fills the screen. Worked example: anchors (0,0) to (0.5,0.5)
            // on a 1920x1080 screen give a zone from 0 to 960 by 0 to 540. The values are cached
            // here, so a resolution change needs a re-enable.
            minScreenCoords = new Vector2(Screen.width, Screen.height) * rt.anchorMin;
            maxScreenCoords = new Vector2(Screen.width, Screen.height) * rt.anchorMax;
            screenFactor = 1f / Screen.height;

            // A null camera suits a Screen Space Overlay canvas. The center is cached once per
            // enable.
            centerPosition = RectTransformUtility.WorldToScreenPoint(null, center.position);
        }

        private void OnDisable()
        {
            GlobalEvents.onUpdateDelta -= updateDeltaTime;
        }

        private void updateDeltaTime(float deltaTime)
        {
            bool inZone = false;

            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                // Only the first touch inside the zone counts.
                if (touchInZone(touch.position))
                {
                    zoneTouch = touch;
                    inZone = true;

                    break;
                }
            }

            if (inZone)
            {
                Vector2 relativeTouch = relativeCoords(zoneTouch.position);

                // Normalizing gives length 1 whenever the touch is off center. Worked example: a
                // touch 30 px right and 40 px up gives (0.6, 0.8). Unity returns a zero vector
                // when the vector is too small to normalize.
                inputValue = relativeTouch.normalized;
            }
            else
            {
                inputValue = zeroVector;
            }

            InputManager.WriteAxis(axisName, inputValue);

            // The handle sits at the full radius whenever a touch is in the zone.
            handler.anchoredPosition = inputValue * joystickRadius;
        }

        private bool touchInZone(Vector2 pos)
        {
            return (pos.x >= minScreenCoords.x && pos.x <= maxScreenCoords.x &&
                    pos.y >= minScreenCoords.y && pos.y <= maxScreenCoords.y);
        }

        private Vector2 relativeCoords(Vector2 touchPosition)
        {
            return touchPosition - centerPosition;
        }

        #endregion
    }
}
