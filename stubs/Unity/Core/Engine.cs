// Stand-in for the Unity engine: the player loop, messages, coroutines, scenes and the main-thread context, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>Runs the stand-in: simulated frames of 0.02 s, scenes, application quit and reset.</summary>
    public static class Engine
    {
        internal const float StepSeconds = 0.02f;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly SceneData Persistent = new SceneData("DontDestroyOnLoad", -1, null);
        internal static SceneData ActiveScene;
        internal static long FrameCount;
        /// <summary>While true, new GameObjects are assets: in no scene and never sent messages.</summary>
        internal static bool AssetMode;
        private static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static MainThreadContext context = new MainThreadContext();

        /// <summary>The folder that stands for Assets/Features.</summary>
        public static string AssetsRoot { get; set; }

        /// <summary>The JSON file PlayerPrefs is kept in.</summary>
        public static string PrefsPath { get; set; }

        public static TextWriter Out { get; set; } = Console.Out;

        public static TextWriter Err { get; set; } = Console.Error;

        /// <summary>Raised by Reset so the other parts of the stand-in reset their state.</summary>
        internal static event Action OnReset;

        /// <summary>Live root GameObjects of the active scene and of DontDestroyOnLoad, in creation order.</summary>
        public static IReadOnlyList<GameObject> Roots => Objects.Where(g => g.transform.parentT is null).ToList();

        /// <summary>The real time of the current frame in seconds.</summary>
        internal static double Now => FrameCount * (double)StepSeconds;

        /// <summary>Adds a scene; build order is registration order. build creates the scene's objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Install();
            scenes.Add(new SceneData(name, scenes.Count, build));
        }

        /// <summary>One frame: scene loads, Starts, Updates, coroutines, posted continuations, end-of-frame resumptions.</summary>
        public static void Frame()
        {
            Install();
            // Each frame advances simulated time by exactly StepSeconds and sends only Start and
            // Update to behaviours; Unity's frames take real, varying time and also run
            // FixedUpdate and LateUpdate.
            FrameCount++;
            foreach (var op in loads.ToArray())
            {
                // Asynchronous loads gain a fixed 0.3 of progress per frame, so a load with
                // activation allowed switches scenes on its third frame at the earliest (0.3, 0.6,
                // then 0.9); in Unity progress follows the actual loading work, though it too
                // stops at 0.9 until allowSceneActivation is set.
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    loads.Remove(op);
                    Switch(op.scene);
                    op.progress = 1;
                    op.isDone = true;
                }
            }
            foreach (var b in Behaviours.ToArray())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            foreach (var b in Behaviours.ToArray())
            {
                if (b.live && b.started)
                {
                    Send(b, "Update");
                }
            }
            foreach (var co in Coroutines.ToArray())
            {
                if (!co.done && !co.endOfFrame && co.Ready)
                {
                    Step(co);
                }
            }
            context.Pump();
            foreach (var co in Coroutines.ToArray())
            {
                if (!co.done && co.endOfFrame)
                {
                    Step(co);
                }
            }
            Coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs frames for that much simulated time.</summary>
        public static void Wait(float seconds)
        {
            Install();
            for (var n = Math.Ceiling(seconds / StepSeconds - 1e-4); n > 0; n--)
            {
                Frame();
            }
        }

        /// <summary>Application quit: every object, DontDestroyOnLoad ones too, gets OnDisable and OnDestroy.</summary>
        public static void Quit()
        {
            Install();
            // No OnApplicationQuit message is sent before the objects are destroyed, whereas Unity
            // sends OnApplicationQuit to every GameObject when the application quits.
            foreach (var go in Objects.ToArray())
            {
                if (go.transform.parentT is null)
                {
                    Destroy(go);
                }
            }
            loads.Clear();
            Coroutines.Clear();
        }

        /// <summary>Quits, then forgets all stand-in state: time, scenes, prefs cache, random state, pending continuations.</summary>
        public static void Reset()
        {
            Quit();
            Objects.Clear();
            Behaviours.Clear();
            scenes.Clear();
            ActiveScene = null;
            AssetMode = false;
            FrameCount = 0;
            Time.timeScale = 1;
            SceneManager.Forget();
            PlayerPrefs.Forget();
            UnityEngine.Random.Forget();
            context = new MainThreadContext();
            Install();
            OnReset?.Invoke();
        }

        /// <summary>Makes the stand-in's main-thread context current on the calling thread.</summary>
        internal static void Install() => SynchronizationContext.SetSynchronizationContext(context);

        internal static void Log(Exception e) => Err.WriteLine(e is TargetInvocationException { InnerException: { } inner } ? inner : e);

        /// <summary>Calls the parameterless message of that name declared nearest to the object's class, whatever its access.</summary>
        internal static object Send(Behaviour b, string message)
        {
            var type = b.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null || b.destroyed)
            {
                return null;
            }
            try
            {
                return method.Invoke(b, null);
            }
            catch (Exception e)
            {
                Log(e);
                return null;
            }
        }

        /// <summary>Awake (once) then OnEnable, if the behaviour's object is an active scene object.</summary>
        internal static void Wake(Behaviour b)
        {
            var go = b.go;
            if (go.isAsset || go.destroying || b.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.live && !b.destroyed && go.activeInHierarchy)
            {
                b.live = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b.live)
            {
                b.live = false;
                Send(b, "OnDisable");
            }
        }

        /// <summary>What leaving the active hierarchy does: coroutines stop, OnDisable.</summary>
        private static void Sleep(Behaviour b)
        {
            if (b is MonoBehaviour mb)
            {
                StopCoroutines(mb);
            }
            Disable(b);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in Coroutines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        /// <summary>Sends the messages of a change of activeInHierarchy to the object and its children.</summary>
        internal static void ActiveChanged(GameObject root)
        {
            if (root.isAsset)
            {
                return;
            }
            var on = root.activeInHierarchy;
            foreach (var go in Hierarchy(root))
            {
                foreach (var c in go.components.ToArray())
                {
                    if (c is Behaviour b)
                    {
                        if (on)
                        {
                            Wake(b);
                        }
                        else
                        {
                            Sleep(b);
                        }
                    }
                }
            }
        }

        /// <summary>The object and all its children, depth first.</summary>
        internal static List<GameObject> Hierarchy(GameObject root, List<GameObject> list = null)
        {
            list ??= new List<GameObject>();
            list.Add(root);
            foreach (var child in root.transform.children)
            {
                Hierarchy(child.go, list);
            }
            return list;
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            if (ReferenceEquals(t.parentT, parent))
            {
                return;
            }
            var go = t.go;
            var was = go.activeInHierarchy;
            var scene = go.Scene;
            t.parentT?.children.Remove(t);
            t.parentT = parent;
            if (parent is null)
            {
                go.scene = scene;
            }
            else
            {
                parent.children.Add(t);
            }
            if (was != go.activeInHierarchy)
            {
                ActiveChanged(go);
            }
        }

        /// <summary>Instantiate: new components, serialized fields copied with references into the copy remapped.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var source = original as GameObject ?? ((Component)original).go;
            var root = CloneTree(source, parent, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                foreach (var field in Serialization.Fields(from.GetType()))
                {
                    field.SetValue(to, Serialization.Copy(field.GetValue(from), map));
                }
            }
            if (root.activeInHierarchy)
            {
                ActiveChanged(root);
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name) { layer = source.layer, active = source.active };
            if (parent is not null)
            {
                go.transform.parentT = parent;
                parent.children.Add(go.transform);
            }
            map[source] = go;
            foreach (var c in source.components)
            {
                var copy = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (copy is not Transform)
                {
                    go.Attach(copy);
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.go, go.transform, map, pairs);
            }
            return go;
        }

        /// <summary>OnDisable then OnDestroy (to those that had Awake) on the object's whole hierarchy, then it is dead.</summary>
        internal static void Destroy(Object obj)
        {
            // Destruction takes effect within this call, messages and removal included; Unity's
            // Object.Destroy instead delays the actual destruction until after the current Update
            // loop.
            if (obj is null || obj.destroyed || (obj as GameObject ?? (obj as Component)?.go) is { destroying: true })
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            var all = obj is GameObject root ? Hierarchy(root) : new List<GameObject>();
            all.ForEach(go => go.destroying = true);
            var behaviours = all.SelectMany(go => go.components).Append(obj as Component).OfType<Behaviour>().ToArray();
            foreach (var b in behaviours)
            {
                Sleep(b);
            }
            foreach (var b in behaviours.Where(b => b.awoken))
            {
                Send(b, "OnDestroy");
            }
            (obj as GameObject)?.transform.parentT?.children.Remove(((GameObject)obj).transform);
            (obj as Component)?.go.components.Remove((Component)obj);
            foreach (var dead in all.SelectMany(go => go.components).Concat<Object>(all).Append(obj))
            {
                dead.destroyed = true;
            }
            all.ForEach(go => Objects.Remove(go));
            Behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>Runs a coroutine until its next yield and records what it waits for.</summary>
        internal static void Step(Coroutine co)
        {
            co.inner = null;
            co.until = -1;
            co.endOfFrame = false;
            try
            {
                while (!co.done)
                {
                    var top = co.stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.stack.Pop();
                        co.done |= co.stack.Count == 0;
                        continue;
                    }
                    if (co.done)
                    {
                        return;
                    }
                    switch (top.Current)
                    {
                        case WaitForSecondsRealtime wait:
                            co.until = Now + wait.waitTime;
                            break;
                        case IEnumerator nested:
                            co.stack.Push(nested);
                            continue;
                        case WaitForEndOfFrame:
                            co.endOfFrame = true;
                            break;
                        case Coroutine inner:
                            co.inner = inner;
                            break;
                    }
                    co.frame = FrameCount;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Log(e);
            }
        }

        internal static void LoadScene(string name)
        {
            Install();
            var scene = Find(name);
            if (scene != null)
            {
                // The old scene is destroyed and the new one built within this call; Unity's
                // synchronous SceneManager.LoadScene only completes the load in the next frame.
                Switch(scene);
            }
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            Install();
            var scene = Find(name);
            if (scene == null)
            {
                return null;
            }
            var op = new AsyncOperation { scene = scene };
            loads.Add(op);
            return op;
        }

        private static SceneData Find(string name)
        {
            var scene = scenes.Find(s => s.name == name);
            if (scene == null)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            }
            return scene;
        }

        /// <summary>Destroys the old scene's objects but DontDestroyOnLoad ones, builds the new scene, fires sceneLoaded.</summary>
        private static void Switch(SceneData scene)
        {
            foreach (var go in Objects.ToArray())
            {
                if (go.transform.parentT is null && go.scene != Persistent)
                {
                    Destroy(go);
                }
            }
            ActiveScene = scene;
            scene.build?.Invoke();
            SceneManager.Loaded(new Scene(scene));
        }
    }

    /// <summary>A scene the host registered: its name, build index and the method that creates its objects.</summary>
    internal sealed record SceneData(string name, int buildIndex, Action build);

    /// <summary>The main thread's context: posted callbacks (await continuations) run when the frame pumps it.</summary>
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
            }
        }

        /// <summary>
        /// The callback always runs at once on the calling thread; Unity's main-thread context runs
        /// it directly only on the main thread and otherwise queues it and blocks the caller until
        /// the main thread has run it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the callbacks queued before the pump began; later ones wait for the next frame.</summary>
        internal void Pump()
        {
            int count;
            lock (queue)
            {
                count = queue.Count;
            }
            for (var i = 0; i < count; i++)
            {
                (SendOrPostCallback d, object state) item;
                lock (queue)
                {
                    item = queue.Dequeue();
                }
                try
                {
                    item.d(item.state);
                }
                catch (Exception e)
                {
                    Engine.Log(e);
                }
            }
        }
    }

    /// <summary>Reads what the stand-in remembers of an Animator.</summary>
    public static class AnimatorExtensions
    {
        /// <summary>The last trigger set on the animator, or null.</summary>
        public static string LastTrigger(this Animator animator) => animator.lastTrigger;
    }
}
