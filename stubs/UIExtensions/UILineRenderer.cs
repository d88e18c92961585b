// Stand-in for the Unity UI Extensions' UnityEngine.UI.Extensions.UILineRenderer: headless, keeps its points.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];

        public Vector2[] Points
        {
            get { return m_points; }
            set { m_points = value; }
        }
    }
}
