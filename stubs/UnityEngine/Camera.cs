// Stand-in for Unity's UnityEngine.Camera: renders nothing; projects between world and screen (Screen size, full viewport).
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;

        // The first enabled camera on an active object tagged "MainCamera", or null.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        // Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
        private float HalfHeight(float depth)
        {
            if (m_Orthographic)
            {
                return m_OrthographicSize;
            }
            return depth * (float)Math.Tan(m_FieldOfView * Math.PI / 360.0);
        }

        private static float Aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        // Screen pixels from the bottom-left corner; z = distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformDirection(position - transform.position);
            float halfHeight = HalfHeight(local.z);
            if (halfHeight == 0f)
            {
                return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, local.z);
            }
            float x = (local.x / (halfHeight * Aspect) + 1f) * 0.5f * Screen.width;
            float y = (local.y / halfHeight + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / Screen.width * 2f - 1f;
            float ny = pos.y / Screen.height * 2f - 1f;
            if (m_Orthographic)
            {
                Vector3 offset = new Vector3(nx * m_OrthographicSize * Aspect, ny * m_OrthographicSize, 0f);
                return new Ray(transform.position + transform.TransformDirection(offset), transform.forward);
            }
            float halfHeight = HalfHeight(1f);
            Vector3 direction = new Vector3(nx * halfHeight * Aspect, ny * halfHeight, 1f);
            return new Ray(transform.position, transform.TransformDirection(direction).normalized);
        }
    }
}
