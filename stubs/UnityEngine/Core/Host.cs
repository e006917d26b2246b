// Part of the Unity engine stand-in: the Host (what the Unity player does: scenes, frames, lifecycle, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        // Settings read by Application and Screen.
        public static string StreamingAssetsFolder = System.IO.Path.GetFullPath("StreamingAssets");
        public static string PersistentDataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin-data");
        public static string Identifier = "com.example.childpaint";
        public static int ScreenWidth = 1080, ScreenHeight = 1920;
        public static float FrameTime = 1f / 30f;
        public static bool QuitRequested;
        public static bool RethrowExceptions;
        public static Action<LogType, string> LogHandler = (type, msg) => Console.WriteLine(type == LogType.Log ? msg : type + ": " + msg);
        public static Func<Type, bool> NeedsRectTransform;

        // Hooks: BeforeFrame runs after the clock moves and before Start/Update; AfterFrame at the very end of Frame().
        public static event Action BeforeFrame, AfterFrame, OnReset;
        public static event Action<string> SceneLoaded;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> live = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int building;
        internal static double time;
        internal static int frame;
        internal static string activeScene = "";
        static string pendingScene;
        static AsyncOperation pendingOp;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<(string path, Object obj)> resources = new List<(string, Object)>();

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterResource(string path, Object obj)
        {
            if (obj is GameObject g) MakePrefab(g);
            resources.Add((path, obj));
        }

        // A prefab is not a scene object: nothing runs on it and GameObject.Find does not see it.
        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.SetParentRaw(null, -1);
            MarkPrefab(go);
            return go;
        }

        static void MarkPrefab(GameObject g)
        {
            g.isPrefab = true;
            objects.Remove(g);
            foreach (Component c in g.comps) live.Remove(c);
            foreach (Transform ch in g.tr.children) MarkPrefab(ch.go);
        }

        // Runs code that makes objects; Awake/OnEnable of everything made wait until it returns.
        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            if (building > 0) return;
            foreach (GameObject g in RootObjects)
            {
                if (!g.destroyed && g.activeInHierarchy) Wake(g);
            }
        }

        // Switches to the named scene now (the start of the program uses it).
        public static void LoadScene(string name)
        {
            pendingScene = name;
            SwitchScene();
        }

        public static string ActiveScene => activeScene;
        public static IEnumerable<GameObject> RootObjects => objects.Where(o => o.tr.parentT == null).ToArray();

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));
        }

        public static void Frame()
        {
            frame++;
            // Each frame advances the clock by the fixed FrameTime scaled by Time.timeScale. The
            // Unity player advances it by the real time the frame took.
            time += FrameTime * Time.timeScale;
            BeforeFrame?.Invoke();
            // FixedUpdate is never called here, and coroutines waiting on WaitForFixedUpdate
            // resume once at the start of the next frame. Unity runs zero or more fixed steps per
            // frame and calls FixedUpdate in each one.
            Resume(c => c.wait == Wait.Fixed && c.frame < frame);
            foreach (Component c in Snapshot())
            {
                if (c.started || !CanRun(c)) continue;
                c.started = true;
                if (Call(c, "Start") is IEnumerator e && c is MonoBehaviour m) m.StartCoroutine(e);
            }
            foreach (Component c in Snapshot())
            {
                if (c.started && CanRun(c)) Call(c, "Update");
            }
            Resume(c => c.frame < frame && (c.wait == Wait.Frame || c.wait == Wait.Time && time >= c.until - 1e-6 || c.wait == Wait.Async && c.op.isDone));
            foreach (Component c in Snapshot())
            {
                if (c.started && CanRun(c)) Call(c, "LateUpdate");
            }
            Resume(c => c.wait == Wait.EndOfFrame);
            FlushDestroyed();
            if (pendingScene != null) SwitchScene();
            AfterFrame?.Invoke();
        }

        // Fresh engine state for a test: no objects, scenes, resources, time or saved-prefs cache.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) g.destroyed = true;
            foreach (Component c in live) c.destroyed = true;
            objects.Clear();
            live.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            resources.Clear();
            building = 0;
            time = 0;
            frame = 0;
            activeScene = "";
            pendingScene = null;
            pendingOp = null;
            QuitRequested = false;
            Time.timeScale = 1;
            ScreenWidth = 1080;
            ScreenHeight = 1920;
            PlayerPrefs.Forget();
            Random.InitState(12345);
            OnReset?.Invoke();
        }

        internal static AsyncOperation RequestScene(string name)
        {
            pendingScene = name;
            return pendingOp = new AsyncOperation();
        }

        static void SwitchScene()
        {
            string name = pendingScene;
            AsyncOperation op = pendingOp;
            pendingScene = null;
            pendingOp = null;
            foreach (GameObject g in RootObjects)
            {
                if (!g.keepOnLoad) g.DestroyNow();
            }
            FlushDestroyed();
            activeScene = name;
            if (scenes.TryGetValue(name, out Action build)) Build(build);
            if (op != null) op.isDone = true;
            SceneLoaded?.Invoke(name);
        }

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) o.DestroyNow();
            }
            live.RemoveAll(c => c.destroyed);
        }

        static Component[] Snapshot() => live.ToArray();

        static bool CanRun(Component c) => !c.destroyed && c.awoken && c.Enabled && c.go.activeInHierarchy;

        internal static void Activate(GameObject root)
        {
            if (building > 0 || root.isPrefab || !root.activeInHierarchy) return;
            Wake(root);
        }

        static void Wake(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) c.Wake();
            foreach (Transform ch in g.tr.children.ToArray())
            {
                if (ch.go.activeInHierarchy) Wake(ch.go);
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Calls a lifecycle message (Awake, Start, Update...) declared anywhere on the component's class chain.
        internal static object Call(Component c, string name)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            if (m == null) return null;
            try
            {
                return m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            if (RethrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
            Debug.LogException(e);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !ready(c)) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) Stop(c);
                else Step(c);
            }
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        // Runs a coroutine until its next yield and records what it waits for.
        internal static void Step(Coroutine c)
        {
            c.wait = Wait.None;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(c);
                    Report(e);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c.frame = frame;
                switch (y)
                {
                    case IEnumerator e:
                        c.stack.Push(e);
                        continue;
                    case WaitForSeconds w:
                        c.wait = Wait.Time;
                        c.until = time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        c.wait = Wait.Fixed;
                        return;
                    case Coroutine child:
                        if (child.done) continue;
                        c.wait = Wait.Child;
                        child.waiter = c;
                        return;
                    case AsyncOperation op:
                        c.wait = Wait.Async;
                        c.op = op;
                        return;
                    default:
                        c.wait = Wait.Frame;
                        return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            Coroutine w = c.waiter;
            if (w != null && !w.done && w.wait == Wait.Child) Step(w);
        }
    }

    internal enum Wait
    {
        None,
        Frame,
        Time,
        EndOfFrame,
        Fixed,
        Child,
        Async
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Wait wait;
        internal double until;
        internal int frame;
        internal bool done;
        internal Coroutine waiter;
        internal AsyncOperation op;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // Checked when yielded and then once a frame until keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// SwitchScene sets isDone without reading allowSceneActivation, and progress is only ever
        /// 0 or 1. In Unity, a load with allowSceneActivation set to false stops at progress 0.9
        /// and isDone stays false until activation is allowed again.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
