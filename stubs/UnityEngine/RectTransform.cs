// Stand-in for Unity's UnityEngine.RectTransform and RectTransformUtility: a UI rectangle laid out within its parent's rectangle (the screen for a root).
namespace UnityEngine
{
    // A root RectTransform (no RectTransform parent) is the screen-space canvas: its rect is the
    // Screen's size around its pivot, so a scene places it at (Screen.width / 2, Screen.height / 2).
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        // The pivot's offset from the anchors' reference point; setting it moves localPosition.
        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set
            {
                m_AnchoredPosition = value;
                Vector2 reference = AnchorReference();
                Vector3 local = localPosition;
                local.x = reference.x + value.x;
                local.y = reference.y + value.y;
                localPosition = local;
            }
        }

        // The lower-left corner's offset from the lower-left anchor.
        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - m_SizeDelta * m_Pivot; }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta = m_SizeDelta - offset;
                anchoredPosition = m_AnchoredPosition + offset * (Vector2.one - m_Pivot);
            }
        }

        // The upper-right corner's offset from the upper-right anchor.
        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + m_SizeDelta * (Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta = m_SizeDelta + offset;
                anchoredPosition = m_AnchoredPosition + offset * m_Pivot;
            }
        }

        // In local space: the pivot is at (0, 0).
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private RectTransform ParentRect
        {
            get { return parent as RectTransform; }
        }

        private Vector2 Size()
        {
            RectTransform parentRect = ParentRect;
            if (parentRect == null)
            {
                return new Vector2(Screen.width, Screen.height);
            }
            Vector2 parentSize = parentRect.Size();
            return new Vector2(
                parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
                parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        // The anchors' point, weighted by the pivot, in the parent's local space.
        private Vector2 AnchorReference()
        {
            RectTransform parentRect = ParentRect;
            if (parentRect == null)
            {
                return Vector2.zero;
            }
            Rect parentBox = parentRect.rect;
            float x = parentBox.x + parentBox.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x);
            float y = parentBox.y + parentBox.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return new Vector2(x, y);
        }
    }

    public sealed class RectTransformUtility
    {
        // A null camera stands for a screen-space overlay canvas, where world units are pixels.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            Vector3 screen = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen.x, screen.y);
        }
    }
}
