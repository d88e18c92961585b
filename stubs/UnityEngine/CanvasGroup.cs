// Stand-in for Unity's UnityEngine.CanvasGroup: headless, keeps alpha and interactable.
namespace UnityEngine
{
    /// <summary>
    /// Unity's blocksRaycasts and ignoreParentGroups are absent here.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }
}
