// Stand-in for the Unity player loop: Engine.Tick advances one frame (physics, Start, Update,
// coroutines, Invoke timers, tweens, LateUpdate, then deferred Destroy). Also Time, Screen,
// Coroutine and the wait instructions, Debug, PlayerPrefs, Application and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>Runs once per frame after LateUpdate; DOTween's stand-in hooks in here.</summary>
        public static event Action<float, float> AfterFrame;
        /// <summary>Exceptions thrown by engine-dispatched messages, logged as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static int frameCount { get; private set; }
        public static IEnumerable<GameObject> AllObjects => objects.ToArray();

        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>Advances one frame of dt real seconds.</summary>
        public static void Tick(float dt = 1 / 60f)
        {
            frameCount++;
            Time.Advance(dt);
            // Physics advances once per frame by the scaled frame time, and no FixedUpdate is
            // sent. Unity steps physics in fixed increments of Time.fixedDeltaTime, zero or more
            // times a frame, each after FixedUpdate.
            Physics2D.Step(Time.deltaTime);
            var live = Behaviours();
            foreach (var b in live.Where(b => !b.started && b.awoken && b.isActiveAndEnabled)) { b.started = true; Call(b, "Start"); }
            foreach (var b in live.Where(b => b.started && b.isActiveAndEnabled && !b.destroyed)) Call(b, "Update");
            foreach (var b in live.Where(b => !b.destroyed))
                foreach (var co in b.coroutines.ToArray()) co.Tick();
            foreach (var b in live) b.coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.Where(i => Time.time >= i.due).ToArray())
            {
                invokes.Remove(inv);
                if (inv.target) Call(inv.target, inv.method);
            }
            AfterFrame?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (var b in live.Where(b => b.started && b.isActiveAndEnabled && !b.destroyed)) Call(b, "LateUpdate");
            foreach (var o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            foreach (var a in endOfFrame.ToArray()) { endOfFrame.Remove(a); a(); }
        }

        static readonly List<Action> endOfFrame = new List<Action>();
        internal static void AtEndOfFrame(Action a) => endOfFrame.Add(a);

        /// <summary>Advances frames until the given real seconds have passed.</summary>
        public static void Run(float seconds, float dt = 1 / 60f)
        {
            for (float t = 0; t < seconds - 1e-6f; t += dt) Tick(dt);
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.ToArray().Where(g => !g.destroyed).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(t, name)] = m;
        }

        /// <summary>Sends a message by name, as Unity does for its callbacks and SendMessage.</summary>
        internal static void Call(Component c, string name, object arg = null)
        {
            var m = Method(c.GetType(), name);
            // A component without the method is skipped silently; Unity's SendMessage, with its
            // default RequireReceiver option, logs an error when nothing receives the message.
            if (m == null || c.destroyed) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Errors.Add(e.InnerException); Debug.LogException(e.InnerException); }
        }

        /// <summary>Delivers a message to every live component, such as OnApplicationFocus.</summary>
        public static void Broadcast(string name, object arg = null)
        {
            foreach (var b in Behaviours().Where(b => b.isActiveAndEnabled)) Call(b, name, arg);
        }

        internal static void Schedule(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, Time.time + delay));
        internal static void CancelInvokes(MonoBehaviour target) => invokes.RemoveAll(i => i.target == target);

        static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));

        internal static List<(GameObject go, bool was)> ActiveStates(GameObject root, bool assumeInactive = false) =>
            Tree(root).Select(g => (g, !assumeInactive && g.activeInHierarchy)).ToList();

        internal static void ApplyActivation(List<(GameObject go, bool was)> before)
        {
            foreach (var (go, was) in before)
            {
                if (go.destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now && !was) foreach (var c in go.components.ToArray()) Activate(c);
                if (!now && was) foreach (var c in go.components.ToArray()) Deactivate(c);
            }
        }

        internal static void Activate(Component c)
        {
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (!c.gameObject.activeInHierarchy || c.destroyed) return;
            if (c is Behaviour b && !b.enabled) return;
            c.enabledSent = true;
            Call(c, "OnEnable");
        }

        static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (!c.enabledSent) return;
            c.enabledSent = false;
            Call(c, "OnDisable");
        }

        internal static void DestroyLater(Object o) { if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                var tree = Tree(go).ToList();
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                    {
                        if (g.activeInHierarchy) Deactivate(c);
                        if (c.awoken) Call(c, "OnDestroy");
                        c.destroyed = true;
                    }
                go.transform.SetParentQuiet(null, false);
                foreach (var g in tree) { g.destroyed = true; objects.Remove(g); }
            }
            else if (o is Component c)
            {
                if (c.gameObject.activeInHierarchy) Deactivate(c);
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        /// <summary>Drops every object and timer, as loading a scene does; DontDestroyOnLoad objects stay.</summary>
        public static void UnloadScene()
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && !kept.Contains(g)).ToArray()) DestroyNow(go);
            // Pending Invoke timers are dropped here even when they belong to DontDestroyOnLoad
            // objects; in Unity those timers survive a scene load along with their objects.
            invokes.Clear();
        }
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is the unscaled frame clock, so it changes only when Tick runs and stays fixed
        /// within a frame; Unity's realtimeSinceStartup reads the real clock and moves during the
        /// frame too.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            unscaledTime += dt; time += deltaTime;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed, settable value here; Unity's Screen.width and height cannot be set
        /// and report the actual screen or window size.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : YieldInstruction { internal readonly float seconds; public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }
    public class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running routine: resumes after its yield is satisfied, one step per frame at most.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal string methodName;
        int resumeFrame;
        float resumeTime = float.MinValue, resumeRealtime = float.MinValue;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Tick()
        {
            if (done || Engine.frameCount < resumeFrame || Time.time < resumeTime || Time.unscaledTime < resumeRealtime) return;
            if (waitFor != null && !waitFor.done) return;
            Step();
        }

        internal void Step()
        {
            waitFor = null; resumeTime = resumeRealtime = float.MinValue;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { done = true; Engine.Errors.Add(e); Debug.LogException(e); return; }
                if (!more) { stack.Pop(); if (stack.Count == 0) done = true; continue; }
                resumeFrame = Engine.frameCount + 1;
                switch (top.Current)
                {
                    case WaitForSeconds w: resumeTime = Time.time + w.seconds; return;
                    case WaitForSecondsRealtime w: resumeRealtime = Time.unscaledTime + w.seconds; return;
                    case IEnumerator e: stack.Push(e); continue;
                    case Coroutine c: waitFor = c; return;
                    // WaitForEndOfFrame, null and any other yield resume on the next frame's
                    // coroutine pass; Unity resumes WaitForEndOfFrame at the end of the same
                    // frame.
                    default: return;
                }
            }
        }
    }

    public static class Debug
    {
        /// <summary>When false, Log lines are kept but not printed.</summary>
        public static bool Verbose = false;
        public static readonly List<string> Lines = new List<string>();
        public static void Log(object msg) { Lines.Add(msg?.ToString()); if (Verbose) Console.WriteLine(msg); }
        public static void LogWarning(object msg) => Log("Warning: " + msg);
        public static void LogError(object msg) { Lines.Add("Error: " + msg); Console.Error.WriteLine(msg); }
        public static void LogException(Exception e) => LogError(e);
    }

    /// <summary>Key-value store kept in memory for the run, as Unity's PlayerPrefs is per device.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> store = new Dictionary<string, object>();
        public static int GetInt(string k, int d = 0) => store.TryGetValue(k, out var v) ? (int)v : d;
        public static void SetInt(string k, int v) => store[k] = v;
        public static float GetFloat(string k, float d = 0) => store.TryGetValue(k, out var v) ? (float)v : d;
        public static void SetFloat(string k, float v) => store[k] = v;
        public static string GetString(string k, string d = "") => store.TryGetValue(k, out var v) ? (string)v : d;
        public static void SetString(string k, string v) => store[k] = v;
        public static bool HasKey(string k) => store.ContainsKey(k);
        public static void DeleteKey(string k) => store.Remove(k);
        public static void DeleteAll() => store.Clear();
        public static void Save() { }
    }

    public static class Application
    {
        public static string identifier { get; set; } = "com.example.cannon";
        /// <summary>Every URL asked to open, newest last.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) => OpenedUrls.Add(url);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public class Sprite : Object
    {
        public Vector2 size;
        public Sprite(string name, float w = 100, float h = 100) { this.name = name; size = new Vector2(w, h); }
    }

    /// <summary>Asset folders: the host registers prefabs and sprites under their resource paths.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static GameObject root;
        /// <summary>Inactive holder, so registered prefabs never run their callbacks.</summary>
        public static Transform PrefabRoot
        {
            get
            {
                if (!root) { root = new GameObject("Resources"); root.SetActive(false); Engine.kept.Add(root); }
                return root.transform;
            }
        }
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject go && go.transform.parent == null) go.transform.SetParent(PrefabRoot, false);
        }
        /// <summary>Art the host did not register loads as a blank sprite of the asked name.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!assets.TryGetValue(path, out var a) && typeof(T) == typeof(Sprite)) assets[path] = a = new Sprite(path.Substring(path.LastIndexOf('/') + 1));
            return a as T;
        }
        public static Object Load(string path) => Load<Object>(path);
    }
}
