// Stand-in for the Unity engine's player loop (UnityEngine): messages, activation, coroutines,
// Invoke timers, destruction and scene loading. Frames are a fixed 1/30 s, paced to the wall clock
// as on a phone (a frame that computes faster waits out the rest of its 1/30 s); while the app is
// paused no frame runs. The host and the tests drive them through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal bool done;
    }

    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<AsyncOperation> sceneLoads = new List<AsyncOperation>();
        static List<GameObject> building;
        static bool inFrame;

        internal static List<GameObject> Objects => objects;

        /// <summary>Runs after tweens and animators in every frame (NatCorder counts frames here).</summary>
        public static event Action FrameEnd;
        internal static event Action<float> TweenStep;

        public static string ActiveScene { get; private set; } = string.Empty;
        public static bool HasQuit { get; private set; }
        /// <summary>The app is in the background: the player loop stops.</summary>
        public static bool Paused { get; private set; }

        /// <summary>Registers the code that builds a scene, as a scene file would hold it.</summary>
        public static void RegisterScene(string sceneName, Action build) => sceneBuilders[sceneName] = build;

        /// <summary>Runs an action at the start of the next frame, on the game's thread.</summary>
        public static void RunNextFrame(Action action) { lock (nextFrame) nextFrame.Add(action); }

        /// <summary>Every object alive now, roots and children, in creation order.</summary>
        public static IEnumerable<GameObject> AllObjects => objects.Where(o => !o.destroyed).ToArray();

        #region Objects and messages

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            building?.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (building != null || !(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (building != null) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (go.activeInHierarchy && !mb.destroyed) Wake(mb);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) Disable(mb);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        static void Disable(MonoBehaviour mb)
        {
            StopCoroutines(mb, c => true);
            CancelInvokes(mb);
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || building != null || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else if (mb.enableCalled) { mb.enableCalled = false; Send(mb, "OnDisable"); }
        }

        /// <summary>A method by name on the class or its bases, any access, most derived first.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            return methodCache[key] = found;
        }

        /// <summary>Calls a message if the class has it; an exception is logged and the frame goes on.</summary>
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine && message == "Start") mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.SetParent(null);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>OnDisable if still enabled, coroutines and Invokes stopped, OnDestroy if it ever woke.</summary>
        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            try
            {
                while (!c.done)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        if (c.stack.Count == 0) { c.done = true; break; }
                        continue;
                    }
                    object current = top.Current;
                    if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
                    c.waiting = current;
                    if (current is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                    break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
            }
            if (c.done) coroutines.Remove(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.time + delay));
        internal static void CancelInvokes(MonoBehaviour owner) => invokes.RemoveAll(i => i.owner == (object)owner);

        #endregion

        #region Frames

        /// <summary>Runs one frame: Start, Update, coroutines and Invokes, tweens, animators, destruction, scene loads.</summary>
        public static void Frame()
        {
            DateTime frameStart = DateTime.UtcNow;
            inFrame = true;
            Time.Advance(FrameTime);

            Action[] queued;
            lock (nextFrame) { queued = nextFrame.ToArray(); nextFrame.Clear(); }
            foreach (Action a in queued) Guard(a);

            GameObject[] snapshot = objects.ToArray();
            foreach (GameObject go in snapshot)
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.started && mb.enableCalled && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }

            // Only Start and Update are sent by this loop; FixedUpdate and LateUpdate, which Unity
            // also calls each frame, are never sent.
            foreach (GameObject go in snapshot)
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                    if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");

            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && Ready(c)) Advance(c);

            foreach (var i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Remove(i)) continue;
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
                if (m != null && !i.owner.destroyed) Send(i.owner, i.method);
            }

            TweenStep?.Invoke(Time.deltaTime);
            foreach (GameObject go in objects.ToArray())
                foreach (Animator a in go.GetComponents<Animator>())
                    if (a.isActiveAndEnabled) a.Step(Time.deltaTime);
            Guard(() => FrameEnd?.Invoke());

            foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();

            foreach (AsyncOperation op in sceneLoads.ToArray())
            {
                // Progress rises by 0.3 a frame whatever the work, unlike Unity. An async load
                // started in Update reads 0.3 that frame and 0.6 the next, then reaches 0.9 on the
                // third frame and is built at that frame's end. A plain load made inside a frame
                // already stands at 0.9, so it is built at the end of the same frame.
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress < 0.9f) continue;
                sceneLoads.Remove(op);
                Guard(() => LoadNow(op.sceneName));
                op.progress = 1f;
                op.isDone = true;
            }
            inFrame = false;
            TimeSpan rest = frameStart.AddSeconds(FrameTime) - DateTime.UtcNow;
            if (rest > TimeSpan.Zero) Thread.Sleep(rest);
        }

        /// <summary>Runs frames for that much wall-clock time; while paused, only the time passes.</summary>
        public static void RunSeconds(float seconds)
        {
            if (Paused) { Thread.Sleep(TimeSpan.FromSeconds(seconds)); return; }
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !HasQuit; i++) Frame();
        }

        static void Guard(Action action)
        {
            try { action(); } catch (Exception e) { Debug.LogException(e); }
        }

        #endregion

        #region Scenes

        /// <summary>Loads a scene now when no frame runs, else at the end of this frame.</summary>
        internal static AsyncOperation LoadScene(string sceneName, bool async)
        {
            if (!sceneBuilders.ContainsKey(sceneName))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            var op = new AsyncOperation { sceneName = sceneName };
            // Outside a frame, a plain LoadScene builds the new scene before it returns, whereas
            // Unity never finishes LoadScene before the next frame.
            if (!inFrame && !async) { LoadNow(sceneName); op.isDone = true; op.progress = 1f; }
            else if (!async) op.progress = 0.9f;
            sceneLoads.Add(op);
            if (op.isDone) sceneLoads.Remove(op);
            return op;
        }

        /// <summary>
        /// Destroys the old scene's objects (but those kept by DontDestroyOnLoad), builds the new one,
        /// then calls Awake and OnEnable on what it built, in creation order.
        /// </summary>
        static void LoadNow(string sceneName)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            ActiveScene = sceneName;
            var built = new List<GameObject>();
            building = built;
            try { sceneBuilders[sceneName](); }
            finally { building = null; }
            foreach (GameObject go in built)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                        if (go.activeInHierarchy && !mb.destroyed) Wake(mb);
        }

        /// <summary>OnApplicationQuit to every active behaviour, then everything is destroyed.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Send(mb, "OnApplicationQuit");
            HasQuit = true;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
        }

        /// <summary>OnApplicationPause(pause) to every active behaviour; no frame runs while paused.</summary>
        public static void Pause(bool pause)
        {
            Paused = pause;
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Send(mb, "OnApplicationPause", pause);
        }

        #endregion
    }
}
