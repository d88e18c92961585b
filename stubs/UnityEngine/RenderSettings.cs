// Stand-in for Unity's UnityEngine.RenderSettings: headless, keeps the fog flag.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }
}
