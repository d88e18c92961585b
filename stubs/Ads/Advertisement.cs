// Stand-in for Unity Ads' UnityEngine.Advertisements: placements are ready a frame after Initialize; a shown ad finishes on a later frame.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool loaded;

        static Advertisement()
        {
            Engine.OnReset += () => loaded = false;
        }

        public static void Initialize(string gameId)
        {
            Engine.Post(() => loaded = true);
        }

        // Every placement is ready once loaded.
        public static bool IsReady(string placementId)
        {
            return loaded;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var callback = showOptions != null ? showOptions.resultCallback : null;
            if (!IsReady(placementId))
            {
                Engine.Post(() => callback?.Invoke(ShowResult.Failed));
                return;
            }
            Engine.Post(() => callback?.Invoke(ShowResult.Finished));
        }
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
