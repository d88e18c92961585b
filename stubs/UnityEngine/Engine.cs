// The engine stand-in's own entry for the host (not a Unity type): Reset, LoadScene and Step run the
// frames; internally it keeps the objects, scenes, message dispatch, coroutines and deferred work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal enum SceneKind { Normal, DontDestroy, Hidden }

        internal sealed class SceneData
        {
            private static int s_nextHandle;
            internal readonly int handle = ++s_nextHandle;
            internal readonly string name;
            internal readonly SceneKind kind;
            internal bool isLoaded = true;

            internal SceneData(string name, SceneKind kind)
            {
                this.name = name;
                this.kind = kind;
            }
        }

        private sealed class PendingLoad
        {
            internal string name;
            internal LoadSceneMode mode;
            internal AsyncOperation operation;
            internal int readyFrame;
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();
        internal static readonly List<string> s_errors = new List<string>();
        internal static readonly List<string> s_openedUrls = new List<string>();
        private static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Action> s_posted = new List<Action>();
        private static readonly List<PendingLoad> s_pendingLoads = new List<PendingLoad>();
        private static readonly List<SceneData> s_loadedScenes = new List<SceneData>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_messageCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static SceneData s_activeScene;
        internal static SceneData s_dontDestroyScene;
        internal static SceneData s_hiddenScene;
        internal static GameObject s_constructingOwner;
        private static bool s_inStep;
        private static double s_fixedAccumulator;

        /// <summary>What Application.systemLanguage reports.</summary>
        public static SystemLanguage SystemLanguage = SystemLanguage.English;

        /// <summary>The folder holding Resources/ and Scenes/.</summary>
        public static string DataPath { get; private set; }

        /// <summary>Application.persistentDataPath; PlayerPrefs live there too.</summary>
        public static string PersistentDataPath { get; private set; }

        /// <summary>LogError and LogException messages since the last Reset.</summary>
        public static List<string> Errors => s_errors;

        /// <summary>URLs given to Application.OpenURL since the last Reset.</summary>
        public static IList<string> OpenedUrls => s_openedUrls.AsReadOnly();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Other stand-ins with static state subscribe (from their static constructor) to be reset too.</summary>
        internal static event Action OnReset;

        static Engine()
        {
            InitState(null, null);
        }

        private static void InitState(string dataPath, string persistentDataPath)
        {
            DataPath = Path.GetFullPath(dataPath ?? AppDomain.CurrentDomain.BaseDirectory);
            PersistentDataPath = Path.GetFullPath(persistentDataPath ?? Path.Combine(DataPath, "PersistentData"));
            Directory.CreateDirectory(PersistentDataPath);
            s_dontDestroyScene = new SceneData("DontDestroyOnLoad", SceneKind.DontDestroy);
            s_hiddenScene = new SceneData("HiddenPlaceholders", SceneKind.Hidden);
            s_loadedScenes.Clear();
            s_activeScene = new SceneData("Untitled", SceneKind.Normal);
            s_loadedScenes.Add(s_activeScene);
            PlayerPrefs.Load(PersistentDataPath);
        }

        // ================= host entry =================

        /// <summary>
        /// Destroys every object (OnDisable/OnDestroy are sent), forgets scenes, assets, coroutines and
        /// posted callbacks, sets time to 0 and re-reads PlayerPrefs from persistentDataPath.
        /// dataPath defaults to the running program's folder, persistentDataPath to dataPath/PersistentData.
        /// </summary>
        public static void Reset(string dataPath = null, string persistentDataPath = null)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingStart.Clear();
            s_coroutines.Clear();
            s_pendingDestroy.Clear();
            s_posted.Clear();
            s_pendingLoads.Clear();
            s_fixedAccumulator = 0;
            s_inStep = false;
            Resources.ClearCache();
            SceneManager.ClearHandlers();
            Time.Reset();
            Random.InitState(Environment.TickCount);
            s_errors.Clear();
            s_openedUrls.Clear();
            QuitRequested = false;
            InitState(dataPath, persistentDataPath);
            Action handlers = OnReset;
            if (handlers != null)
            {
                foreach (Action handler in handlers.GetInvocationList())
                {
                    try { ((Action)handler)(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        /// <summary>Loads Scenes/&lt;name&gt;.scene.json at once, in single mode.</summary>
        public static void LoadScene(string name)
        {
            LoadSceneNow(name, LoadSceneMode.Single, null);
            RunDestroys();
        }

        /// <summary>
        /// One frame: time advances; posted callbacks; Start of new behaviours; fixed steps
        /// (FixedUpdate, then PhysicsWorld.Step) every Time.fixedDeltaTime; Update; coroutines;
        /// LateUpdate; deferred destroys; pending scene loads.
        /// </summary>
        public static void Step(float seconds)
        {
            if (s_inStep) throw new InvalidOperationException("Engine.Step called from inside a frame.");
            s_inStep = true;
            try
            {
                Time.frameCount++;
                Time.s_unscaledDeltaTime = seconds;
                float dt = seconds * Time.timeScale;
                Time.s_deltaTime = dt;
                Time.s_time += dt;

                RunPosted();
                RunStarts();

                s_fixedAccumulator += dt;
                float fixedStep = Time.fixedDeltaTime;
                // Unlike Unity, this loop has no Time.maximumDeltaTime cap, so one long Step runs
                // every fixed step it owes. For example, Step(1) with fixedDeltaTime 0.02 and
                // timeScale 1 runs FixedUpdate and PhysicsWorld.Step 50 times in that frame.
                // Time.deltaTime is not capped either.
                while (s_fixedAccumulator >= fixedStep - 1e-6)
                {
                    s_fixedAccumulator -= fixedStep;
                    Time.s_fixedTime += fixedStep;
                    Time.s_inFixedStep = true;
                    try
                    {
                        RunStarts();
                        CallOnBehaviours("FixedUpdate");
                        try { PhysicsWorld.Step(fixedStep); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                    finally
                    {
                        Time.s_inFixedStep = false;
                    }
                }

                RunStarts();
                CallOnBehaviours("Update");
                RunCoroutines();
                CallOnBehaviours("LateUpdate");
                RunDestroys();
                RunPendingLoads();
            }
            finally
            {
                s_inStep = false;
            }
        }

        /// <summary>
        /// A GameObject by path from a root of any loaded scene ("Canvas/Lobby/PlayButton"), inactive ones
        /// included. Clones of one template share a name, so "Item#2" is the second child of that name.
        /// </summary>
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in RootObjects)
            {
                if (root.m_name != parts[0]) continue;
                Transform t = root.m_transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    if (parts[i].Length > 0) t = NthChild(t, parts[i]);
                }
                if (t != null) return t.m_gameObject;
            }
            return null;
        }

        private static Transform NthChild(Transform parent, string part)
        {
            int hash = part.LastIndexOf('#');
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int n)) part = part.Substring(0, hash);
            else n = 1;
            foreach (Transform child in parent.m_children)
            {
                if (!child.m_destroyed && child.m_gameObject.m_name == part && --n == 0) return child;
            }
            return null;
        }

        /// <summary>The root objects of the loaded scenes and of DontDestroyOnLoad, in creation order.</summary>
        public static GameObject[] RootObjects
        {
            get
            {
                var roots = new List<GameObject>();
                foreach (GameObject go in s_objects)
                {
                    if (go.m_destroyed || go.m_transform.m_parent != null) continue;
                    SceneData s = go.m_scene;
                    if (s != null && s.isLoaded && s.kind != SceneKind.Hidden) roots.Add(go);
                }
                return roots.ToArray();
            }
        }

        // ================= internal hooks for the other stand-ins =================

        internal static SceneData ActiveSceneData => s_activeScene;

        /// <summary>Runs the action at the start of the next frame (callbacks "from a server").</summary>
        internal static void Post(Action action)
        {
            if (action != null) s_posted.Add(action);
        }

        /// <summary>Clones original, calls beforeAwake on the clone, then sends Awake/OnEnable.</summary>
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake) =>
            (GameObject)CloneObject(original, null, false, position, rotation, beforeAwake);

        /// <summary>Calls methodName(arg) (or methodName()) on every MonoBehaviour of an active object, disabled ones too.</summary>
        internal static bool SendMessage(GameObject go, string methodName, object arg)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool found = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                Type t = mb.GetType();
                if (FindMessage(t, methodName, 1) != null) { found = true; CallMessage(mb, methodName, arg); }
                else if (FindMessage(t, methodName, 0) != null) { found = true; CallMessage(mb, methodName); }
            }
            return found;
        }

        /// <summary>Calls methodName(args) on every MonoBehaviour of the active objects of the loaded scenes that declares it.</summary>
        internal static void Broadcast(string methodName, params object[] args)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy) continue;
                SceneData s = mb.m_gameObject.RootScene;
                if (s == null || s.kind == SceneKind.Hidden) continue;
                if (FindMessage(mb.GetType(), methodName, args.Length) != null) CallMessage(mb, methodName, args);
            }
        }

        /// <summary>The active objects of the loaded scenes and DontDestroyOnLoad (placeholders and assets excluded).</summary>
        internal static IEnumerable<GameObject> LoadedActiveObjects()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                SceneData s = go.RootScene;
                if (s != null && s.kind != SceneKind.Hidden) yield return go;
            }
        }

        /// <summary>What FindObjectsOfType returns: active objects, and components (enabled or not) on them.</summary>
        internal static IEnumerable<Object> FindLoaded(Type type)
        {
            foreach (GameObject go in LoadedActiveObjects())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        // ================= messages =================

        internal static MethodInfo FindMessage(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_messageCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length == argc)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_messageCache[key] = found;
            return found;
        }

        /// <summary>Calls a message if the target declares it; exceptions are logged, never thrown.</summary>
        internal static object CallMessage(Object target, string name, params object[] args)
        {
            MethodInfo m = FindMessage(target.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        private static void CallOnBehaviours(string name)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_started || !mb.m_onEnableCalled || mb.m_destroyed) continue;
                if (FindMessage(mb.GetType(), name, 0) == null) continue;
                if (!mb.isActiveAndEnabled) continue;
                CallMessage(mb, name);
            }
        }

        private static void RunPosted()
        {
            if (s_posted.Count == 0) return;
            Action[] batch = s_posted.ToArray();
            s_posted.Clear();
            foreach (Action action in batch)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static void RunStarts()
        {
            while (s_pendingStart.Count > 0)
            {
                MonoBehaviour[] batch = s_pendingStart.ToArray();
                s_pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.m_destroyed || mb.m_started || !mb.isActiveAndEnabled) continue;
                    mb.m_started = true;
                    if (CallMessage(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
        }

        // ================= components and activation =================

        internal static Component CreateComponent(Type type, GameObject owner)
        {
            GameObject previous = s_constructingOwner;
            s_constructingOwner = owner;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_gameObject = owner;
                return c;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                s_constructingOwner = previous;
            }
        }

        /// <summary>AddComponent; with runLifecycle, Awake (and OnEnable) run at once on an active object.</summary>
        internal static Component AddComponent(GameObject go, Type type, bool runLifecycle)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: " + type + " is not a concrete Component type.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.m_transform)) return go.m_transform;
                if (go.m_transform.GetType() == typeof(Transform)) return ReplaceTransform(go, type);
                Debug.LogError("AddComponent: " + go.name + " already has a " + go.m_transform.GetType().Name + ".");
                return null;
            }
            Component c = CreateComponent(type, go);
            go.m_components.Add(c);
            if (runLifecycle && c is MonoBehaviour mb && go.activeInHierarchy) ActivateBehaviour(mb);
            return c;
        }

        // A Transform becomes a RectTransform (or another subclass), keeping its place and values.
        private static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_transform;
            var t = (Transform)CreateComponent(type, go);
            t.m_parent = old.m_parent;
            t.m_localPosition = old.m_localPosition;
            t.m_localRotation = old.m_localRotation;
            t.m_localScale = old.m_localScale;
            t.m_children.AddRange(old.m_children);
            foreach (Transform child in t.m_children) child.m_parent = t;
            if (old.m_parent != null)
            {
                int index = old.m_parent.m_children.IndexOf(old);
                old.m_parent.m_children[index] = t;
            }
            go.m_components[go.m_components.IndexOf(old)] = t;
            go.m_transform = t;
            old.m_destroyed = true;
            return t;
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        // Awake (first time) and OnEnable for each behaviour, object by object, depth first.
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.m_destroyed) ActivateBehaviour(mb);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                if (child.m_gameObject.activeInHierarchy) Activate(child.m_gameObject);
            }
        }

        private static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                s_behaviours.Add(mb);
                CallMessage(mb, "Awake");
            }
            // An object switched off in its own Awake gets no OnEnable (and so no Start).
            if (mb.m_enabled && !mb.m_onEnableCalled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
            {
                mb.m_onEnableCalled = true;
                if (!mb.m_started) s_pendingStart.Add(mb);
                CallMessage(mb, "OnEnable");
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopAllCoroutines(mb);
                if (mb.m_onEnableCalled)
                {
                    mb.m_onEnableCalled = false;
                    CallMessage(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray()) Deactivate(child.m_gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_enabled)
            {
                if (mb.m_awoken && !mb.m_onEnableCalled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
                {
                    mb.m_onEnableCalled = true;
                    if (!mb.m_started) s_pendingStart.Add(mb);
                    CallMessage(mb, "OnEnable");
                }
            }
            else if (mb.m_onEnableCalled)
            {
                mb.m_onEnableCalled = false;
                CallMessage(mb, "OnDisable");
            }
        }

        // ================= destroy =================

        internal static void RunDestroys()
        {
            for (int guard = 0; s_pendingDestroy.Count > 0 && guard < 100; guard++)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
            s_coroutines.RemoveAll(co => co.m_done);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_destroyed) return;
            o.m_destroyPending = false;
            switch (o)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t when t.m_gameObject != null && t.m_gameObject.m_transform == t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    if (o is ScriptableObject)
                    {
                        CallMessage(o, "OnDisable");
                        CallMessage(o, "OnDestroy");
                    }
                    o.m_destroyed = true;
                    Resources.Forget(o);
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            CollectSubtree(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_onEnableCalled)
                    {
                        mb.m_onEnableCalled = false;
                        CallMessage(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) CallMessage(mb, "OnDestroy");
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_components)
                {
                    if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                    c.m_destroyed = true;
                }
                g.m_destroyed = true;
            }
            Transform parent = go.m_transform.m_parent;
            if (parent != null) parent.m_children.Remove(go.m_transform);
        }

        private static void CollectSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_transform.m_children.ToArray()) CollectSubtree(child.m_gameObject, list);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_onEnableCalled)
                {
                    mb.m_onEnableCalled = false;
                    CallMessage(mb, "OnDisable");
                }
                if (mb.m_awoken) CallMessage(mb, "OnDestroy");
                StopAllCoroutines(mb);
            }
            c.m_destroyed = true;
            c.m_gameObject?.m_components.Remove(c);
        }

        // ================= coroutines =================

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines)
            {
                if (co.m_owner == owner) co.m_done = true;
            }
        }

        // Runs the coroutine until it waits for something (or ends); nested enumerators run at once.
        private static void Advance(Coroutine co)
        {
            co.m_waitCoroutine = null;
            co.m_waitOperation = null;
            co.m_resumeTime = 0;
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0)
                {
                    co.m_done = true;
                    return;
                }
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_done = true;
                    return;
                }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                co.m_resumeFrame = Time.frameCount + 1;
                switch (yielded)
                {
                    case IEnumerator nested:
                        co.m_stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        co.m_resumeTime = Time.s_time + wait.m_Seconds;
                        return;
                    case Coroutine other:
                        co.m_waitCoroutine = other;
                        return;
                    case AsyncOperation operation:
                        co.m_waitOperation = operation;
                        return;
                    // Any other yielded value, null included, resumes the coroutine after Update
                    // on the next frame. This also holds for values Unity gives other timing: in
                    // Unity, WaitForFixedUpdate resumes after FixedUpdate, and WaitForEndOfFrame
                    // resumes at the end of the frame.
                    default:
                        return;
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy)
                {
                    co.m_done = true;
                    continue;
                }
                if (Time.frameCount < co.m_resumeFrame) continue;
                if (co.m_waitCoroutine != null && !co.m_waitCoroutine.m_done) continue;
                if (co.m_waitOperation != null && !co.m_waitOperation.isDone) continue;
                if (Time.s_time < co.m_resumeTime - 1e-5) continue;
                Advance(co);
            }
            s_coroutines.RemoveAll(co => co.m_done);
        }

        // ================= scenes =================

        internal static AsyncOperation QueueSceneLoad(string name, LoadSceneMode mode, bool async)
        {
            var operation = new AsyncOperation();
            s_pendingLoads.Add(new PendingLoad
            {
                name = name,
                mode = mode,
                operation = operation,
                readyFrame = Time.frameCount + (async ? 1 : 0),
            });
            return operation;
        }

        private static void RunPendingLoads()
        {
            while (s_pendingLoads.Count > 0)
            {
                PendingLoad load = s_pendingLoads[0];
                if (load.readyFrame > Time.frameCount || !load.operation.allowSceneActivation) break;
                s_pendingLoads.RemoveAt(0);
                LoadSceneNow(load.name, load.mode, load.operation);
                RunDestroys();
            }
        }

        private static void LoadSceneNow(string name, LoadSceneMode mode, AsyncOperation operation)
        {
            string file = Path.Combine(Path.Combine(DataPath, "Scenes"), name + ".scene.json");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no file " + file);
                operation?.Complete();
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_loadedScenes.ToArray()) UnloadScene(old);
            }
            var scene = new SceneData(name, SceneKind.Normal);
            s_loadedScenes.Add(scene);
            if (mode == LoadSceneMode.Single || s_activeScene == null || !s_activeScene.isLoaded) s_activeScene = scene;

            List<GameObject> roots;
            try
            {
                roots = SceneFiles.LoadSceneObjects(file, scene);
            }
            catch (Exception e)
            {
                Debug.LogException(new Exception("Scene file " + file + ": " + e.Message, e));
                roots = new List<GameObject>();
            }
            foreach (GameObject root in roots)
            {
                if (!root.m_destroyed && root.activeInHierarchy) Activate(root);
            }
            SceneManager.RaiseSceneLoaded(new Scene(scene), mode);
            operation?.Complete();
        }

        private static void UnloadScene(SceneData scene)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.m_transform.m_parent == null && go.m_scene == scene) DestroyNow(go);
            }
            scene.isLoaded = false;
            s_loadedScenes.Remove(scene);
            if (s_activeScene == scene) s_activeScene = s_loadedScenes.Count > 0 ? s_loadedScenes[0] : null;
        }

        // ================= instantiate =================

        internal static Object CloneObject(Object original, Transform parent, bool worldPositionStays,
            Vector3? position, Quaternion? rotation, Action<GameObject> beforeAwake)
        {
            if (original is null || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_gameObject;
            if (source == null) return SceneFiles.CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject clone = SceneFiles.CloneHierarchy(source, map);
            clone.m_name = source.m_name + "(Clone)";
            Transform ct = clone.m_transform;
            Transform st = source.m_transform;
            if (parent != null)
            {
                ct.m_parent = parent;
                parent.m_children.Add(ct);
                if (worldPositionStays)
                {
                    ct.position = st.position;
                    ct.rotation = st.rotation;
                }
            }
            else
            {
                ct.m_localPosition = st.position;
                ct.m_localRotation = st.rotation;
            }
            if (position.HasValue) ct.position = position.Value;
            if (rotation.HasValue) ct.rotation = rotation.Value;
            if (beforeAwake != null)
            {
                try { beforeAwake(clone); }
                catch (Exception e) { Debug.LogException(e); }
            }
            if (parent == null) clone.m_scene = s_activeScene;
            HierarchyChanged(clone, false);
            return original is GameObject ? clone : map[original];
        }
    }
}
