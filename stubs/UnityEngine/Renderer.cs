// Stand-in for Unity's UnityEngine.Renderer and TrailRenderer: draws nothing; "visible" while enabled on an active object.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // Every camera is taken to see the whole world, so a renderer shows while it draws at all.
        public bool isVisible
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }

        // No mesh here: a zero-size box at the object's position.
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        public void Clear()
        {
        }
    }
}
