// Stand-in for the Unity player loop, which is not rebuilt: the host's side of the engine. It keeps
// the objects, calls the components' lifecycle methods in Unity's order (Awake and OnEnable, Start
// before the first Update, FixedUpdate, Update, coroutines, LateUpdate, end of frame), pumps the
// main thread's SynchronizationContext each frame, destroys objects and switches scenes through the
// builders that the host registers per scene name and per resource path.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        static readonly HashSet<Component> s_awoken = new HashSet<Component>();
        static readonly HashSet<Behaviour> s_enabledCalled = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> s_started = new HashSet<Behaviour>();
        static readonly List<Behaviour> s_startQueue = new List<Behaviour>();
        static readonly List<Component> s_deferred = new List<Component>();
        static readonly List<Object> s_toDestroy = new List<Object>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<Object>> s_resourceBuilders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static int s_loading;
        static double s_lastFrame;
        static float s_fixedTime;
        static string s_pendingScene;
        static MainThreadContext s_context;

        /// <summary>
        /// Seconds a frame lasts at least; the loop sleeps for the rest.
        /// </summary>
        public static double FrameTime = 1.0 / 60;

        /// <summary>
        /// Exceptions thrown by the game's code, which the engine logs and goes on from.
        /// </summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>
        /// Runs each frame after the behaviours' Update, as plug-ins that tick with the loop do.
        /// </summary>
        public static event Action Updating;

        public static bool QuitRequested { get; internal set; }

        public static string SceneName { get; private set; }

        internal static int MainThreadId { get; private set; }

        public static void RegisterScene(string name, Action builder)
        {
            s_scenes[name] = builder;
        }

        public static void RegisterResource(string path, Func<Object> builder)
        {
            s_resourceBuilders[path] = builder;
            s_resources.Remove(path);
        }

        /// <summary>
        /// Makes the calling thread the main thread and loads the first scene.
        /// </summary>
        public static void Start(string firstScene)
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            s_context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(s_context);
            QuitRequested = false;
            s_lastFrame = s_clock.Elapsed.TotalSeconds;
            LoadSceneNow(firstScene);
        }

        /// <summary>
        /// Destroys every object, persistent ones too, and forgets the frame state; the registered
        /// builders stay.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in s_objects.Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            s_objects.Clear();
            s_behaviours.Clear();
            s_startQueue.Clear();
            s_coroutines.Clear();
            s_toDestroy.Clear();
            s_resources.Clear();
            s_pendingScene = null;
            Errors.Clear();
            SceneName = null;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
                Frame();
        }

        public static void RunFor(double seconds)
        {
            var end = s_clock.Elapsed.TotalSeconds + seconds;
            while (s_clock.Elapsed.TotalSeconds < end && !QuitRequested)
                Frame();
        }

        /// <summary>
        /// Runs frames until the condition holds or the seconds have passed; tells which.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, double seconds)
        {
            var end = s_clock.Elapsed.TotalSeconds + seconds;
            while (!condition())
            {
                if (s_clock.Elapsed.TotalSeconds >= end || QuitRequested)
                    return false;
                Frame();
            }
            return true;
        }

        public static void Frame()
        {
            var now = s_clock.Elapsed.TotalSeconds;
            var wait = s_lastFrame + FrameTime - now;
            if (wait > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
                now = s_clock.Elapsed.TotalSeconds;
            }
            Time.deltaTime = (float)Math.Min(now - s_lastFrame, Time.maximumDeltaTime);
            s_lastFrame = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            s_context.Pump();

            s_fixedTime += Time.deltaTime;
            // At most three FixedUpdate steps run per frame here, a cap Unity does not have: Unity
            // limits catching up only through Time.maximumDeltaTime. With fixedDeltaTime 0.02 and
            // a frame of 0.1 s, this loop runs three steps where Unity would run five.
            for (int i = 0; i < 3 && s_fixedTime >= Time.fixedDeltaTime; i++)
            {
                s_fixedTime -= Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                ResumeCoroutines(Coroutine.Wait.FixedUpdate);
            }
            // Leftover fixed time is clamped to one step, so fixed time can fall behind Time.time.
            // In the example above 0.04 s remains, 0.02 s of it is carried and 0.02 s is dropped,
            // whereas Unity carries the whole remainder.
            s_fixedTime = Math.Min(s_fixedTime, Time.fixedDeltaTime);

            RunStarts();
            CallAll("Update");
            Run(() => Updating?.Invoke());
            ResumeCoroutines(Coroutine.Wait.Frame);
            CallAll("LateUpdate");
            DestroyPending();
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            if (s_pendingScene != null)
            {
                var name = s_pendingScene;
                s_pendingScene = null;
                LoadSceneNow(name);
            }
            DestroyPending();
        }

        internal static void LoadScene(string name)
        {
            s_pendingScene = name;
        }

        static void LoadSceneNow(string name)
        {
            foreach (var go in SceneObjects(true).Where(g => !g.KeepOnLoad).ToList())
                DestroyNow(go);
            Action builder;
            if (!s_scenes.TryGetValue(name, out builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            SceneName = name;
            using (Loading())
                Run(builder);
        }

        public static Object LoadResource(string path)
        {
            Object asset;
            if (s_resources.TryGetValue(path, out asset) && asset)
                return asset;
            Func<Object> builder;
            if (!s_resourceBuilders.TryGetValue(path, out builder))
                return null;
            using (Loading())
            {
                asset = builder();
                var go = asset as GameObject ?? (asset as Component)?.gameObject;
                if (go != null)
                    go.IsAsset = true;
            }
            s_resources[path] = asset;
            return asset;
        }

        internal static IEnumerable<Object> Assets
        {
            get { return s_resources.Values; }
        }

        /// <summary>
        /// The live objects of the loaded scenes; persistent ones too, assets not.
        /// </summary>
        public static IEnumerable<GameObject> SceneObjects(bool rootsOnly)
        {
            return s_objects.Where(g => !g.IsDestroyed && !g.transform.root.gameObject.IsAsset
                && (!rootsOnly || g.transform.parent == null)).ToList();
        }

        internal static IEnumerable<GameObject> AllObjects
        {
            get { return s_objects.Where(g => !g.IsDestroyed).ToList(); }
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static IDisposable Loading()
        {
            s_loading++;
            return new Scope();
        }

        class Scope : IDisposable
        {
            public void Dispose()
            {
                if (--s_loading > 0)
                    return;
                var deferred = s_deferred.ToList();
                s_deferred.Clear();
                foreach (var c in deferred)
                {
                    if (!c.IsDestroyed && c.gameObject.activeInHierarchy)
                        Activate(c);
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            var b = c as Behaviour;
            if (b != null)
                s_behaviours.Add(b);
            if (s_loading > 0)
                s_deferred.Add(c);
            else if (c.gameObject.activeInHierarchy)
                Activate(c);
        }

        static void Activate(Component c)
        {
            if (s_awoken.Add(c))
                Call(c, "Awake");
            var b = c as Behaviour;
            if (b != null && !b.IsDestroyed && b.enabled && b.gameObject.activeInHierarchy && s_enabledCalled.Add(b))
            {
                Call(b, "OnEnable");
                if (!s_started.Contains(b))
                    s_startQueue.Add(b);
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (s_enabledCalled.Remove(b))
                Call(b, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            var components = go.GetComponentsInChildren<Component>(true)
                .Where(c => c.gameObject.activeInHierarchy == active).ToList();
            if (active && s_loading > 0)
            {
                s_deferred.AddRange(components);
                return;
            }
            foreach (var c in components)
            {
                if (c.IsDestroyed)
                    continue;
                if (active)
                {
                    Activate(c);
                }
                else if (c is Behaviour)
                {
                    Deactivate((Behaviour)c);
                    StopCoroutines(c as MonoBehaviour);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || !s_awoken.Contains(b) || s_loading > 0)
                return;
            if (b.enabled)
                Activate(b);
            else
                Deactivate(b);
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (ReferenceEquals(obj, null) || obj.IsDestroyed)
                return;
            if (immediate)
                DestroyNow(obj);
            else if (!s_toDestroy.Contains(obj))
                s_toDestroy.Add(obj);
        }

        static void DestroyPending()
        {
            while (s_toDestroy.Count > 0)
            {
                var obj = s_toDestroy[0];
                s_toDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed)
                return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = obj as Component;
                if (c != null && !(c is Transform))
                {
                    DestroyComponent(c);
                    c.gameObject.RemoveComponent(c);
                }
                else if (c == null)
                {
                    obj.IsDestroyed = true;
                }
                else
                {
                    // Destroying a Transform destroys its whole GameObject here. Unity refuses
                    // instead, logging an error that Destroy should be called on the game object.
                    DestroyNow(c.gameObject);
                }
                return;
            }
            var components = go.GetComponentsInChildren<Component>(true);
            foreach (var b in components.OfType<Behaviour>())
            {
                Deactivate(b);
                StopCoroutines(b as MonoBehaviour);
            }
            foreach (var c in components)
                DestroyComponent(c);
            foreach (var t in components.OfType<Transform>())
            {
                t.gameObject.IsDestroyed = true;
                s_objects.Remove(t.gameObject);
            }
            go.transform.SetParent(null, false);
        }

        static void DestroyComponent(Component c)
        {
            var b = c as Behaviour;
            if (b != null)
            {
                Deactivate(b);
                StopCoroutines(b as MonoBehaviour);
            }
            if (s_awoken.Remove(c))
                Call(c, "OnDestroy");
            c.IsDestroyed = true;
            if (b != null)
            {
                s_behaviours.Remove(b);
                s_started.Remove(b);
            }
        }

        static void RunStarts()
        {
            while (s_startQueue.Count > 0)
            {
                var b = s_startQueue[0];
                s_startQueue.RemoveAt(0);
                if (b.IsDestroyed || !b.enabled || !b.gameObject.activeInHierarchy || !s_started.Add(b))
                    continue;
                var routine = Call(b, "Start") as IEnumerator;
                if (routine != null && b is MonoBehaviour)
                    StartCoroutine((MonoBehaviour)b, routine);
            }
        }

        static void CallAll(string method)
        {
            foreach (var b in s_behaviours.ToList())
            {
                if (!b.IsDestroyed && s_started.Contains(b) && b.enabled && b.gameObject.activeInHierarchy)
                    Call(b, method);
            }
        }

        /// <summary>
        /// Calls an application message (OnApplicationFocus, OnApplicationPause, OnApplicationQuit)
        /// on every active behaviour, as the player does.
        /// </summary>
        public static void SendApplicationMessage(string method, params object[] args)
        {
            foreach (var b in s_behaviours.ToList())
            {
                if (!b.IsDestroyed && b.isActiveAndEnabled)
                    Call(b, method, args);
            }
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            MethodInfo method;
            if (s_methods.TryGetValue((type, name + argCount), out method))
                return method;
            for (var t = type; t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            }
            s_methods[(type, name + argCount)] = method;
            return method;
        }

        static object Call(Component c, string name, params object[] args)
        {
            var method = FindMethod(c.GetType(), name, args.Length);
            if (method == null)
                return null;
            object result = null;
            Run(() => result = method.Invoke(c, args));
            return result;
        }

        /// <summary>
        /// SendMessage: calls the method on every script of the object; one that takes an argument
        /// gets the value. A method that returns IEnumerator runs as a coroutine.
        /// </summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (var b in go.Components.OfType<MonoBehaviour>().ToList())
            {
                var method = FindMethod(b.GetType(), name, 1);
                object[] args = { value };
                if (method == null || (value != null && !method.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                {
                    method = FindMethod(b.GetType(), name, 0);
                    args = new object[0];
                }
                if (method == null)
                    continue;
                received = true;
                object result = null;
                Run(() => result = method.Invoke(b, args));
                if (result is IEnumerator)
                    StartCoroutine(b, (IEnumerator)result);
            }
            return received;
        }

        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Errors.Add(e);
                Debug.LogException(e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            s_coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if (owner == null)
                return;
            foreach (var c in s_coroutines.Where(c => c.Owner == owner).ToList())
                c.Stop();
        }

        internal static void Finished(Coroutine coroutine)
        {
            s_coroutines.Remove(coroutine);
        }

        static void ResumeCoroutines(Coroutine.Wait kind)
        {
            foreach (var c in s_coroutines.ToList())
            {
                if (!c.Done && c.CanResume(kind))
                    c.Step();
            }
        }

        class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                _queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == MainThreadId)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public void Pump()
            {
                int count = _queue.Count;
                (SendOrPostCallback, object) item;
                while (count-- > 0 && _queue.TryDequeue(out item))
                    Run(() => item.Item1(item.Item2));
            }
        }
    }
}
