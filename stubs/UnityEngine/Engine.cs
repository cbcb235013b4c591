// Stand-in for the Unity player loop: object life cycle and messages, coroutines, Invoke, destroy, scene loads,
// the registered assets behind Resources, and the calls the host and tests use to drive frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float FixedStep = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly HashSet<Component> woken = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float time, MonoBehaviour owner, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Action> later = new List<Action>();
        static string pendingScene;
        static double fixedTime;
        internal static int frameCount;
        internal static event Action TweenUpdate;
        internal static event Action Resetting;
        internal static event Action FixedStepDone;

        /// <summary>Game time that one frame advances.</summary>
        public static float FrameTime { get; set; } = 0.04f;

        /// <summary>The active scene's name.</summary>
        public static string SceneName { get; private set; } = "";

        /// <summary>Folder of PlayerPrefs and Application.persistentDataPath.</summary>
        public static string DataPath { get; private set; } = DefaultDataPath();

        /// <summary>For tests: the address UnityWebRequest asks instead of a URL (e.g. a local one), so no outside host is reached.</summary>
        public static Func<string, string> WebRoute { get; set; }

        /// <summary>Exceptions thrown by scripts' messages and coroutines, as Unity logs them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        static string DefaultDataPath()
        {
            // Unity derives persistentDataPath from the company and product names; here it comes
            // from GAME_DATA_PATH, or else a folder under the local application data folder.
            string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            return string.IsNullOrEmpty(env) ? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PartyBrawler") : env;
        }

        /// <summary>Destroys every object, forgets assets and scenes, and starts time, input and saves afresh.</summary>
        public static void Reset(string dataPath = null, int seed = 0)
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            live.Clear();
            woken.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            assets.Clear();
            scenes.Clear();
            later.Clear();
            Errors.Clear();
            pendingScene = null;
            SceneName = "";
            fixedTime = 0;
            frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = FrameTime;
            Input.Clear();
            Random.Source = new System.Random(seed);
            DataPath = dataPath ?? DefaultDataPath();
            PlayerPrefs.Unload();
            Physics.Clear();
            WebRoute = null;
            Resetting?.Invoke();
        }

        /// <summary>Registers a prefab or art at a Resources path; a GameObject becomes an asset that gets no messages.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                go.isAsset = true;
                go.active = true;
                foreach (Transform t in Subtree(go.transform))
                {
                    objects.Remove(t.gameObject);
                }
            }
            asset.name = path.Split('/').Last();
            assets[path] = asset;
        }

        /// <summary>Registers what a scene holds: run when SceneManager.LoadScene loads that scene.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Makes the scene's objects as a first scene opens.</summary>
        public static void OpenScene(string name)
        {
            SceneName = name;
            if (scenes.TryGetValue(name, out Action build))
            {
                build();
            }
        }

        /// <summary>Creates T on a new inactive object and gives its unset serialized references blank objects.</summary>
        public static T Placeholder<T>(string name = null) where T : Component
        {
            GameObject go = new GameObject(name ?? typeof(T).Name);
            go.active = false;
            T c = go.AddComponent<T>();
            Fill(c);
            return c;
        }

        /// <summary>Gives a component's unset serialized references blank objects, as a scene with blank art would.</summary>
        public static void Fill(Component component) => Cloner.Fill(component, 2);

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / FrameTime - 1e-4));

        public static void Frame()
        {
            frameCount++;
            // Each frame advances game time by the fixed FrameTime, where Unity measures real
            // elapsed time; with the defaults of 0.04 and 0.02, every frame runs exactly two fixed
            // steps.
            Time.time += FrameTime;
            RunStarts();
            while (fixedTime + FixedStep <= Time.time + 1e-5)
            {
                fixedTime += FixedStep;
                Time.deltaTime = FixedStep;
                ForLive(c => c is MonoBehaviour mb && mb.started, c => Send(c, "FixedUpdate"));
                Physics.Step();
                FixedStepDone?.Invoke();
            }
            Time.deltaTime = FrameTime;
            RunStarts();
            List<Action> now = later;
            later = new List<Action>();
            foreach (Action a in now)
            {
                Guard(a);
            }
            ForLive(c => !(c is MonoBehaviour mb) || mb.started, c =>
            {
                if (c is MonoBehaviour)
                {
                    Send(c, "Update");
                }
                else
                {
                    c.EngineFrame();
                }
            });
            RunInvokes();
            RunCoroutines(false);
            TweenUpdate?.Invoke();
            ForLive(c => c is MonoBehaviour mb && mb.started, c => Send(c, "LateUpdate"));
            RunCoroutines(true);
            Input.EndFrame();
            RunDestroys();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                // Roots are destroyed even when no scene is registered under the name; Unity
                // leaves the current scene in place when the requested scene cannot be loaded.
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.transform.parent == null && !go.keptOnLoad && !go.destroyed)
                    {
                        DestroyNow(go);
                    }
                }
                OpenScene(scene);
            }
        }

        internal static void Later(Action action) => later.Add(action);

        internal static void LoadScene(string name) => pendingScene = name;

        static void ForLive(Func<Component, bool> ready, Action<Component> act)
        {
            foreach (Component c in live.ToArray())
            {
                bool on = c is Behaviour b ? b.isActiveAndEnabled : Object.Alive(c) && c.gameObject.activeInHierarchy;
                if (on && ready(c))
                {
                    act(c);
                }
            }
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in live.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.started && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        any = true;
                        Send(mb, "Start");
                    }
                }
            }
        }

        // ---- messages ----

        static MethodInfo Find(Type type, string message)
        {
            if (methods.TryGetValue((type, message), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                if (found != null)
                {
                    break;
                }
            }
            methods[(type, message)] = found;
            return found;
        }

        internal static void Send(Component c, string message, object arg = null)
        {
            if (!(c is MonoBehaviour mb) || !Object.Alive(c))
            {
                return;
            }
            MethodInfo m = Find(c.GetType(), message);
            if (m == null)
            {
                return;
            }
            object[] args = TakesArgument(m) ? new[] { arg } : null;
            object result = null;
            Guard(() => result = m.Invoke(c, args));
            if (result is IEnumerator routine)
            {
                StartCoroutine(mb, routine);
            }
        }

        static readonly Dictionary<MethodInfo, bool> withArgument = new Dictionary<MethodInfo, bool>();

        static bool TakesArgument(MethodInfo m)
        {
            if (!withArgument.TryGetValue(m, out bool takes))
            {
                withArgument[m] = takes = m.GetParameters().Length == 1;
            }
            return takes;
        }

        internal static bool Handles(GameObject go, string[] messages)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour && messages.Any(m => Find(c.GetType(), m) != null))
                {
                    return true;
                }
            }
            return false;
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            if (!Object.Alive(go) || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                Send(c, message, arg);
            }
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Errors.Add(inner);
                Console.Error.WriteLine(inner);
            }
        }

        // ---- life cycle ----

        internal static void Woke(Component c)
        {
            if (woken.Add(c))
            {
                live.Add(c);
            }
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.enabled && mb.isActiveAndEnabled)
                {
                    Send(mb, "OnEnable");
                }
            }
            else
            {
                c.EngineEnable();
            }
        }

        static IEnumerable<Transform> Subtree(Transform t)
        {
            yield return t;
            foreach (Transform child in t.children.ToArray())
            {
                foreach (Transform d in Subtree(child))
                {
                    yield return d;
                }
            }
        }

        internal static void Activated(GameObject go)
        {
            foreach (Transform t in Subtree(go.transform))
            {
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (t.gameObject.activeInHierarchy && Object.Alive(c))
                    {
                        Woke(c);
                    }
                }
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Transform t in Subtree(go.transform))
            {
                if (!t.gameObject.active && t != go.transform)
                {
                    continue;
                }
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        StopCoroutines(mb);
                        if (mb.enabled)
                        {
                            Send(mb, "OnDisable");
                        }
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay) => doomed.Add((obj, Time.time + delay));

        static void RunDestroys()
        {
            foreach ((Object obj, float time) in doomed.ToArray())
            {
                if (time <= Time.time + 1e-5f)
                {
                    doomed.Remove((obj, time));
                    if (obj is GameObject go)
                    {
                        DestroyNow(go);
                    }
                    else if (obj is Component c)
                    {
                        DestroyComponent(c);
                    }
                    else if (obj != null)
                    {
                        // An object that is neither a GameObject nor a Component is only marked
                        // destroyed; Unity would also send OnDestroy to a destroyed
                        // ScriptableObject.
                        obj.destroyed = true;
                    }
                }
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.isActiveAndEnabled && mb.awoken)
                {
                    Send(mb, "OnDisable");
                }
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            c.gameObject?.components.Remove(c);
            live.Remove(c);
            woken.Remove(c);
            c.destroyed = true;
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                Deactivated(go);
            }
            List<Transform> all = Subtree(go.transform).ToList();
            foreach (Transform t in all)
            {
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
            }
            go.transform.parentTransform?.children.Remove(go.transform);
            go.transform.parentTransform = null;
            foreach (Transform t in all)
            {
                objects.Remove(t.gameObject);
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components)
                {
                    live.Remove(c);
                    woken.Remove(c);
                    c.destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb);
                    }
                }
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            if (co.waitFor is Coroutine child)
            {
                StopCoroutine(child);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner)
                {
                    StopCoroutine(co);
                }
            }
            invokes.RemoveAll(i => i.owner == (object)owner);
        }

        static void Advance(Coroutine co)
        {
            bool moved = false;
            Guard(() => moved = co.routine.MoveNext());
            if (!moved || co.done)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            object current = co.routine.Current;
            co.waitFor = null;
            co.endOfFrame = false;
            co.resumeTime = 0f;
            co.resumeFrame = frameCount + 1;
            switch (current)
            {
                case WaitForSeconds wait:
                    co.resumeTime = Time.time + wait.seconds;
                    co.resumeFrame = frameCount;
                    break;
                case WaitForEndOfFrame _:
                    co.endOfFrame = true;
                    co.resumeFrame = frameCount;
                    break;
                case IEnumerator nested:
                    co.waitFor = StartCoroutine(co.owner, nested);
                    co.resumeFrame = frameCount;
                    break;
                case Coroutine other:
                case AsyncOperation _:
                    co.waitFor = current;
                    co.resumeFrame = frameCount;
                    break;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.endOfFrame != endOfFrame || frameCount < co.resumeFrame || Time.time + 1e-5f < co.resumeTime)
                {
                    continue;
                }
                if (co.waitFor is Coroutine child && !child.done || co.waitFor is AsyncOperation op && !op.isDone)
                {
                    continue;
                }
                if (!co.owner.isActiveAndEnabled && !co.owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Advance(co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((Time.time + delay, owner, method));

        internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == (object)owner && i.method == method);

        static void RunInvokes()
        {
            foreach (var item in invokes.ToArray())
            {
                if (item.time <= Time.time + 1e-5f)
                {
                    invokes.Remove(item);
                    MethodInfo m = Find(item.owner.GetType(), item.method);
                    if (m != null && Object.Alive(item.owner))
                    {
                        Guard(() => m.Invoke(item.owner, null));
                    }
                }
            }
        }

        // ---- assets ----

        internal static Object Asset(string path) => assets.TryGetValue(path, out Object a) ? a : null;

        internal static IEnumerable<Object> AssetsUnder(string folder)
        {
            string prefix = folder.TrimEnd('/') + "/";
            return assets.Where(a => a.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Select(a => a.Value);
        }

        internal static void Art(string path, Object art) => assets[path] = art;

        internal static bool MatchesPath(Transform t, string path)
        {
            string[] parts = path.Trim('/').Split('/');
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.gameObject.name != parts[i])
                {
                    return false;
                }
                t = t.parentTransform;
            }
            return !path.StartsWith("/") || t == null;
        }
    }
}
