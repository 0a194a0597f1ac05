// Stand-in for the Unity player loop: the frame, the lifecycle messages, coroutines, Invoke, Destroy and the hooks for host/ and the other stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Stand-in only: the frame loop and the hooks that host/ and the other stand-ins use.
    public static class Engine
    {
        /// <summary>
        /// One Frame call advances unscaled time by exactly 0.02 s, where Unity uses the real time
        /// the frame took; with timeScale 1 each call therefore runs exactly one fixed step.
        /// </summary>
        public const float FrameTime = 0.02f;
        public static List<string> Scenes = new List<string>();
        public static Action<string> BuildScene;
        public static event Action PreUpdate;
        public static event Action TweenUpdate;
        public static event Action Cleared;

        static Func<string, Object> loadPrefab;
        static readonly Func<string, Object> assetLoader = path =>
        {
            buildingAsset++;
            try
            {
                return loadPrefab?.Invoke(path);
            }
            finally
            {
                buildingAsset--;
            }
        };

        // Every GameObject built while this runs is a prefab asset (see GameObject.asset).
        public static Func<string, Object> LoadPrefab
        {
            get => assetLoader;
            set => loadPrefab = value;
        }

        internal static int buildingAsset;
        internal static bool buildingScene;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static bool inFixedStep;
        static float fixedTime;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Frame()
        {
            Time.Advance();
            SceneManager.LoadPending();
            var list = behaviours.ToArray();
            foreach (var b in list)
            {
                Ready(b);
            }
            while (fixedTime + FrameTime <= Time.time + 1e-4f)
            {
                fixedTime += FrameTime;
                inFixedStep = true;
                Run(list, "FixedUpdate");
                inFixedStep = false;
                RunCoroutines(typeof(WaitForFixedUpdate));
                Physics2D.CheckTriggers();
            }
            Physics.SendMouseEvents();
            Safely(PreUpdate);
            Run(list, "Update");
            RunInvokes();
            RunCoroutines(null);
            Safely(TweenUpdate);
            Run(list, "LateUpdate");
            RunCoroutines(typeof(WaitForEndOfFrame));
            var due = destroyQueue.FindAll(d => d.time <= Time.time + 1e-4f);
            destroyQueue.RemoveAll(d => d.time <= Time.time + 1e-4f);
            due.ForEach(d => DestroyNow(d.obj));
            Compact();
            Input.EndFrame();
        }

        public static void Clear()
        {
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent is null)
                {
                    DestroyNow(go);
                }
            }
            Compact();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            fixedTime = 0;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Cleared?.Invoke();
        }

        // Exceptions in the other stand-ins' and the host's hooks are logged and the frame goes on, as in Unity.
        internal static void Safely(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void Compact()
        {
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        // Calls Start the first time a behaviour takes part in the loop; false while it should not take part.
        static bool Ready(MonoBehaviour b)
        {
            if (b.destroyed || !b.isEnabled || !b.go.live)
            {
                return false;
            }
            if (!b.started)
            {
                b.started = true;
                Call(b, "Start");
            }
            return !b.destroyed && b.isEnabled && b.go.live;
        }

        static void Run(MonoBehaviour[] list, string message)
        {
            foreach (var b in list)
            {
                if (FindMethod(b.GetType(), message) != null && Ready(b))
                {
                    Call(b, message);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var found))
            {
                for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        // Sends a message to one behaviour, passing the argument if the method takes one; an exception is logged, as Unity does.
        internal static bool Call(MonoBehaviour b, string name, object arg = null)
        {
            var method = FindMethod(b.GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(b, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
            }
            return true;
        }

        // SendMessage: every behaviour of an active object, enabled or not, as in Unity.
        internal static bool Send(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (var c in go.live ? go.components.ToArray() : new Component[0])
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    received |= Call(b, name, arg);
                }
            }
            return received;
        }

        internal static void Awaken(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.isEnabled && b.go.live && !b.destroyed)
            {
                SetEnableState(b, true);
            }
        }

        // Awake and OnEnable for the objects of a freshly built scene, in creation order, as a scene load does.
        internal static void WakeUp(List<GameObject> built)
        {
            built.ForEach(go => go.pending = false);
            foreach (var go in built)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b && !b.destroyed && go.live)
                    {
                        Awaken(b);
                    }
                }
            }
        }

        internal static void SetEnableState(MonoBehaviour b, bool on)
        {
            if (b.onEnableCalled != on)
            {
                b.onEnableCalled = on;
                Call(b, on ? "OnEnable" : "OnDisable");
            }
        }

        // The object's live state has just changed: its subtree (the parts active by themselves) wakes up or goes to sleep.
        internal static void Activate(GameObject go, bool on)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed && go.live == on)
                {
                    if (on)
                    {
                        Awaken(b);
                    }
                    else
                    {
                        SetEnableState(b, false);
                        coroutines.ForEach(co => co.done |= ReferenceEquals(co.owner, b));
                    }
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Activate(child.gameObject, on);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                bool was = go.live;
                go.activeSelf = false;
                if (was)
                {
                    Activate(go, false);
                }
                go.transform.SetParent(null, false);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    return;
                }
                if (c is MonoBehaviour b)
                {
                    if (c.go.live)
                    {
                        SetEnableState(b, false);
                    }
                    Forget(b);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour b)
                {
                    Forget(b);
                }
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        static void Forget(MonoBehaviour b)
        {
            coroutines.ForEach(co => co.done |= ReferenceEquals(co.owner, b));
            if (b.awoken)
            {
                Call(b, "OnDestroy");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.go.live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine up to its next yield, entering nested enumerators (custom instructions included) as Unity does.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                co.frame = Time.frameCount;
                co.until = top.Current is WaitForSeconds w ? Time.time + w.seconds - 1e-4 : 0;
                return;
            }
            // Coroutines that yielded this one go on at once.
            coroutines.FindAll(c => !c.done && c.wait == co).ForEach(Step);
        }

        // phase: WaitForFixedUpdate, WaitForEndOfFrame, or null for the pass after Update.
        static void RunCoroutines(Type phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                bool ready;
                switch (co.wait)
                {
                    case WaitForFixedUpdate _:
                    case WaitForEndOfFrame _:
                        ready = co.wait.GetType() == phase;
                        break;
                    case Coroutine other:
                        ready = phase == null && other.done;
                        break;
                    case AsyncOperation op:
                        ready = phase == null && op.isDone;
                        break;
                    default:
                        ready = phase == null && Time.frameCount > co.frame && Time.time >= co.until;
                        break;
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        static void RunInvokes()
        {
            var due = invokes.FindAll(call => call.time <= Time.time + 1e-4f);
            invokes.RemoveAll(call => call.time <= Time.time + 1e-4f);
            foreach (var call in due)
            {
                if (!call.owner.destroyed)
                {
                    Call(call.owner, call.method);
                }
            }
        }
    }
}
