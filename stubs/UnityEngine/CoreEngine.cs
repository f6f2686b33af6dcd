// Stand-in for Unity's player loop: a plain frame loop on simulated time that sends the life-cycle
// messages (Awake, OnEnable, Start, Update, OnGUI, OnDisable, OnDestroy), runs coroutines and
// Invoke, loads scenes the host builds, and destroys objects at the end of the frame. Engine is this
// stand-in's own API for the host program; the game's scripts never call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int suspended;

        /// <summary>
        /// Raised once a frame with (Time.deltaTime, Time.unscaledDeltaTime), after Updates,
        /// Invokes and coroutines: tweens, animators and audio timers advance here.
        /// </summary>
        public static event Action<float, float> Ticked;

        /// <summary>
        /// Raised by Reset, a fresh start of the program: stand-ins drop their static state.
        /// </summary>
        public static event Action Resetting;

        /// <summary>
        /// Where the visible output lines go: the console unless a test captures them.
        /// </summary>
        public static Action<string> Output = Console.WriteLine;

        public static int exceptionCount;

        public static void Print(string line)
        {
            Output?.Invoke(line);
        }

        public static void Run(Action action, string what)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        /// <summary>
        /// Drops every object and all static state, as a new start of the program does.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            suspended = 0;
            exceptionCount = 0;
            Time.Reset();
            Input.EndFrame();
            SceneManager.Reset();
            Resetting?.Invoke();
        }

        internal static IEnumerable<GameObject> AllObjects() => objects.ToArray();

        public static IEnumerable<GameObject> Roots() => objects.Where(o => o.transform.parent is null && !o.m_Destroyed).ToArray();

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        /// <summary>
        /// While suspended (a scene being built, a clone being made) objects are only assembled;
        /// Activate sends their messages afterwards.
        /// </summary>
        public static void Suspend()
        {
            suspended++;
        }

        public static void Resume(IEnumerable<GameObject> toActivate)
        {
            suspended--;
            foreach (GameObject go in toActivate.ToArray())
            {
                Activate(go);
            }
        }

        // ---- life cycle -------------------------------------------------------------------

        internal static void OnComponentAdded(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (suspended == 0 && mb.gameObject.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
        }

        internal static void RegisterClone(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            if (suspended > 0)
            {
                return;
            }
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                Activate(go);
            }
            else if (wasActive && !now)
            {
                Deactivate(go);
            }
        }

        internal static void OnEnabledChanged(MonoBehaviour mb)
        {
            if (suspended > 0 || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled)
            {
                Wake(mb);
            }
            else if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                CallMessage(mb, "OnDisable", null);
            }
        }

        /// <summary>
        /// Depth first, parent before children, components in the order added: Awake, then
        /// OnEnable when enabled.
        /// </summary>
        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && go.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.m_Destroyed)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Awake", null);
            }
            if (mb.enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                CallMessage(mb, "OnEnable", null);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_OnEnableCalled)
                    {
                        mb.m_OnEnableCalled = false;
                        CallMessage(mb, "OnDisable", null);
                    }
                    StopCoroutines(co => co.owner == mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        // ---- destroy ----------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj is not null)
            {
                destroys.Add((obj, Time.time + delay));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && suspended == 0)
                {
                    Deactivate(go);
                }
                foreach (Transform child in go.transform.m_Children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        CallMessage(mb, "OnDestroy", null);
                    }
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                objects.Remove(go);
                StopCoroutines(co => co.owner.gameObject == go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the Transform component is not permitted.");
                    return;
                }
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_OnEnableCalled)
                    {
                        mb.m_OnEnableCalled = false;
                        CallMessage(mb, "OnDisable", null);
                    }
                    if (mb.m_Awoken)
                    {
                        CallMessage(mb, "OnDestroy", null);
                    }
                    StopCoroutines(co => co.owner == mb);
                }
                c.m_Destroyed = true;
                c.gameObject?.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        // ---- messages ---------------------------------------------------------------------

        /// <summary>
        /// Most derived first; private methods of base classes included. argCount -1 takes a
        /// method with none or one parameter.
        /// </summary>
        public static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && (argCount < 0 ? n <= 1 : n == argCount))
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[(type, name, argCount)] = found;
            return found;
        }

        /// <summary>
        /// Sends a message by name; an exception in it is logged and the loop goes on.
        /// </summary>
        public static bool CallMessage(MonoBehaviour target, string name, object arg)
        {
            MethodInfo method = FindMethod(target.GetType(), name, -1);
            if (method == null)
            {
                return false;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { arg } : null;
            Run(() => method.Invoke(target, args), name);
            return true;
        }

        static bool HasMessage(MonoBehaviour mb, string name) => FindMethod(mb.GetType(), name, 0) != null;

        // ---- coroutines and invoke --------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (match(co))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        /// <summary>
        /// Runs the coroutine up to its next yield and records what it waits for.
        /// </summary>
        static void Step(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved = false;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                }
                if (co.done)
                {
                    break;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        break;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = current;
                co.yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait)
                {
                    co.deadline = Time.time + wait.seconds;
                }
                return;
            }
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time >= co.deadline - 1e-5f;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine other:
                    return other.done;
                default:
                    // Any other yielded value, null included, resumes on the next frame. So a
                    // yielded WaitForEndOfFrame also waits for the next frame here, whereas Unity
                    // resumes it after rendering in the same frame.
                    return Time.frameCount > co.yieldFrame;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add((owner, method, Time.time + delay));
        }

        // ---- the frame --------------------------------------------------------------------

        /// <summary>
        /// One frame: time, scene load, mouse messages, pending Starts, Updates, Invokes,
        /// coroutines, Ticked, OnGUI, then deferred destroys.
        /// </summary>
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            SceneManager.ProcessPending();
            Input.BeginFrame();

            foreach (MonoBehaviour mb in Live())
            {
                if (!mb.m_Started && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    CallMessage(mb, "Start", null);
                }
            }
            // Only Start and Update are sent here. Unlike Unity, this loop sends no FixedUpdate or
            // LateUpdate, so such methods in the game's scripts never run.
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.m_Started && mb.isActiveAndEnabled && HasMessage(mb, "Update"))
                {
                    CallMessage(mb, "Update", null);
                }
            }

            foreach (var invoke in invokes.ToArray())
            {
                if (Time.time >= invoke.due - 1e-5f && invokes.Remove(invoke) && !invoke.owner.m_Destroyed)
                {
                    CallMessage(invoke.owner, invoke.method, null);
                }
            }

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.m_Destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
                else if (Ready(co))
                {
                    Step(co);
                }
            }

            Ticked?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);

            GUILayout.BeginFrame();
            // OnGUI is called once a frame here, whereas Unity calls it at least twice a frame,
            // once for each GUI event such as Layout and Repaint.
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.isActiveAndEnabled && HasMessage(mb, "OnGUI"))
                {
                    CallMessage(mb, "OnGUI", null);
                }
            }
            GUILayout.EndFrame();

            foreach (var d in destroys.ToArray())
            {
                if (Time.time >= d.due - 1e-5f)
                {
                    destroys.Remove(d);
                    DestroyNow(d.target);
                }
            }
            behaviours.RemoveAll(b => b.m_Destroyed);
            Input.EndFrame();
        }

        static MonoBehaviour[] Live() => behaviours.Where(b => !b.m_Destroyed).ToArray();
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This is simulated time that only moves when a frame advances, unlike Unity, where
        /// realtimeSinceStartup reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // The step is not capped here, whereas Unity limits deltaTime to
            // Time.maximumDeltaTime. For example, dt 1 at timeScale 1 gives deltaTime 1 here,
            // while Unity's default limit would give about 0.33.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print("[log] " + message);

        public static void LogWarning(object message) => Engine.Print("[warning] " + message);

        public static void LogError(object message) => Engine.Print("[error] " + message);

        public static void LogException(Exception exception)
        {
            Engine.exceptionCount++;
            Engine.Print("[exception] " + exception);
        }
    }
}
