// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): scenes are
// the plain files Scenes/<name>.scene.json, loaded by Engine at the end of a frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal readonly Engine.SceneData m_data;

        internal Scene(Engine.SceneData data)
        {
            m_data = data;
        }

        public string name => m_data?.name;
        public int handle => m_data?.handle ?? 0;
        public override bool Equals(object other) => other is Scene s && s.m_data == m_data;
        public override int GetHashCode() => handle;
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneData);

        /// <summary>The load happens at the end of the current frame (of the next Engine.Step if called between frames).</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueSceneLoad(sceneName, mode, false);

        /// <summary>The load happens at the end of the next frame; the operation is done after sceneLoaded.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.QueueSceneLoad(sceneName, mode, true);

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (Delegate handler in handlers.GetInvocationList())
            {
                try { ((UnityAction<Scene, LoadSceneMode>)handler)(scene, mode); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
        }
    }
}
