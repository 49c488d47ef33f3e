// Stand-in for Unity's player loop: the hooks the player program drives the engine stand-in with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Plugins")]

namespace UnityEngine
{
    /// <summary>
    /// Frame advances the clock by one step and runs the phases in a fixed order: pending Starts,
    /// FixedUpdate, physics, Update, due invokes, coroutines, LateUpdate, end-of-frame coroutines,
    /// queued destroys and then a pending scene load. Messages are dispatched by reflection to
    /// scripts on live, active objects. SetLive adds objects and their scripts to the live lists,
    /// and scripts are woken once building ends. Reset clears the shared lists, clock and input
    /// between runs.
    /// </summary>
    public static class Runtime
    {
        public static float step = 0.02f;
        public static Action<string> sceneBuilder;
        public static Func<string, GameObject> prefabLoader;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool building;
        // Exceptions thrown by the game's messages, invokes and coroutines: logged and kept here, as Unity logs them.
        public static readonly List<Exception> exceptions = new List<Exception>();

        static string s_ResourcesRoot, s_DataPath;

        internal static double s_Time;
        internal static int s_Frame;
        internal static readonly List<GameObject> s_Live = new List<GameObject>(), s_Templates = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<double, Object>> s_Destroys = new List<KeyValuePair<double, Object>>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        internal static string s_PendingScene;
        internal static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_KeysPressed = new HashSet<KeyCode>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        class Invocation
        {
            public Object owner;
            public Action action;
            public double time;
            public float repeat;
        }

        public static string resourcesRoot
        {
            get { return s_ResourcesRoot ?? (s_ResourcesRoot = FindResources()); }
            set { s_ResourcesRoot = value; }
        }

        public static string persistentDataPath
        {
            get
            {
                var path = s_DataPath ?? Path.Combine(Path.GetTempPath(), "unity-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
            set { s_DataPath = value; }
        }

        static string FindResources()
        {
            foreach (var start in new[] { Path.GetDirectoryName(typeof(Runtime).Assembly.Location), AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var path = Path.Combine(dir.FullName, "src", "Resources");
                    if (Directory.Exists(path))
                    {
                        return path;
                    }
                }
            }
            return Path.Combine(Environment.CurrentDirectory, "src", "Resources");
        }

        public static void PressKey(KeyCode k)
        {
            s_KeysPressed.Add(k);
        }

        // Sends OnApplicationPause(paused) to the scripts of active objects, as the phone does when the app goes to the background or comes back.
        public static void Pause(bool paused)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Awoken && !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, "OnApplicationPause", true, paused);
                }
            }
        }

        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name, false, typeof(Transform));
            s_Templates.Add(go);
            return go;
        }

        public static IEnumerable<GameObject> Roots()
        {
            return s_Live.Where(go => !go.m_Destroyed && go.transform.m_Parent == null).ToList();
        }

        public static void EndBuilding()
        {
            building = false;
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Awoken && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                {
                    Awake(mb);
                }
            }
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / step - 1e-4); n > 0; n--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            s_Frame++;
            s_Time += step;
            s_KeysDown = s_KeysPressed;
            s_KeysPressed = new HashSet<KeyCode>();
            RunStarts();
            // FixedUpdate runs exactly once per frame, with the same step as Update, unlike Unity,
            // which runs it zero or more times per frame on its own fixed timestep.
            Broadcast("FixedUpdate");
            Physics.Step(step);
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            RunLoads();
            s_KeysDown.Clear();
        }

        public static void Reset()
        {
            foreach (var go in Roots().Concat(s_Templates.ToArray()))
            {
                DestroyNow(go);
            }
            s_Live.Clear();
            s_Templates.Clear();
            s_Behaviours.Clear();
            s_Destroys.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_Loads.Clear();
            s_PendingScene = null;
            s_KeysPressed.Clear();
            s_KeysDown.Clear();
            s_Time = 0;
            s_Frame = 0;
            building = false;
            exceptions.Clear();
            Physics.Reset();
            Random.s_Rng = new System.Random(0);
            PlayerPrefs.s_File = null;
            Advertisements.Advertisement.s_GameId = null;
        }

        internal static void SetLive(Transform t, bool live)
        {
            var go = t.gameObject;
            if (go.m_Live != live)
            {
                go.m_Live = live;
                if (live)
                {
                    s_Live.Add(go);
                    s_Behaviours.AddRange(go.m_Components.OfType<MonoBehaviour>());
                }
                else
                {
                    s_Live.Remove(go);
                    s_Behaviours.RemoveAll(b => b.m_GameObject == go);
                }
            }
            foreach (var child in t.m_Children)
            {
                SetLive(child, live);
            }
        }

        internal static void Wake(GameObject go)
        {
            if (!building && go.m_Live && !go.m_Destroyed && go.activeInHierarchy)
            {
                WakeTree(go.transform);
            }
        }

        static void WakeTree(Transform t)
        {
            foreach (var mb in t.gameObject.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                if (!mb.m_Awoken && !mb.m_Destroyed && t.gameObject.activeInHierarchy)
                {
                    Awake(mb);
                }
            }
            foreach (var child in t.m_Children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    WakeTree(child);
                }
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            // This method sends no OnEnable after Awake, unlike Unity, which calls OnEnable on an
            // enabled script right after Awake.
            Message(mb, "Awake");
            // As in Unity, each script hears OnApplicationPause(false) once it has woken.
            if (!mb.m_Destroyed && mb.enabled)
            {
                Send(mb, "OnApplicationPause", true, false);
            }
        }

        static void RunStarts()
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Awoken && !mb.m_Started && !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.m_Started = true;
                    Message(mb, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Message(mb, message);
                }
            }
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Methods.TryGetValue(type, out byName))
            {
                s_Methods[type] = byName = new Dictionary<string, MethodInfo[]>();
            }
            MethodInfo[] found;
            if (!byName.TryGetValue(name, out found))
            {
                found = new MethodInfo[0];
                for (var t = type; t != null && t != typeof(MonoBehaviour) && found.Length == 0; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                }
                byName[name] = found;
            }
            return found;
        }

        static void Message(MonoBehaviour mb, string name)
        {
            Send(mb, name, false, null);
        }

        // Calls the named method on one behaviour: with the argument when it takes one that fits, else without.
        internal static bool Send(MonoBehaviour mb, string name, bool hasArg, object arg)
        {
            MethodInfo none = null;
            foreach (var m in Methods(mb.GetType(), name))
            {
                var ps = m.GetParameters();
                if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                {
                    Call(mb, m, new[] { arg });
                    return true;
                }
                if (ps.Length == 0)
                {
                    none = m;
                }
            }
            if (none != null)
            {
                Call(mb, none, null);
            }
            return none != null;
        }

        static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var result = m.Invoke(mb, args);
                if (result is IEnumerator)
                {
                    mb.StartCoroutine((IEnumerator)result);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        static void LogException(Exception e)
        {
            exceptions.Add(e);
            Console.WriteLine(e);
        }

        internal static void SendMessage(GameObject go, string name, bool hasArg, object arg)
        {
            bool found = false;
            foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                found |= !mb.m_Destroyed && Send(mb, name, hasArg, arg);
            }
            if (!found)
            {
                // A missing receiver is logged as a plain message here, unlike Unity's default
                // SendMessage, which logs it as an error.
                Debug.Log("SendMessage " + name + " has no receiver!");
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
        {
            var m = Methods(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null)
            {
                Debug.LogWarning("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new Invocation { owner = mb, action = () => Call(mb, m, null), time = s_Time + time, repeat = repeat });
        }

        // Runs an action of a package stand-in after a delay, unless its owner is gone by then.
        internal static void Schedule(Object owner, float delay, Action action)
        {
            s_Invokes.Add(new Invocation { owner = owner, action = action, time = s_Time + delay, repeat = -1 });
        }

        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.Where(i => Due(i.time)).OrderBy(i => i.time).ToArray())
            {
                if (inv.repeat > 0)
                {
                    inv.time += inv.repeat;
                }
                else
                {
                    s_Invokes.Remove(inv);
                }
                if ((object)inv.owner != null && inv.owner.m_Destroyed)
                {
                    continue;
                }
                try
                {
                    inv.action();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            s_Invokes.RemoveAll(i => (object)i.owner != null && i.owner.m_Destroyed);
        }

        // Times are sums of float steps, so a moment counts as reached within a small tolerance.
        static bool Due(double time)
        {
            return time <= s_Time + 1e-4;
        }

        internal static void Step(Coroutine c)
        {
            while (true)
            {
                var e = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    c.m_Done = true;
                    return;
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        c.m_Done = true;
                        return;
                    }
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator)
                {
                    c.m_Stack.Push((IEnumerator)y);
                    continue;
                }
                c.m_Wait = y;
                c.m_Frame = s_Frame;
                c.m_Until = y is WaitForSeconds ? s_Time + ((WaitForSeconds)y).m_Seconds : 0;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Owner.m_Destroyed)
                {
                    c.m_Done = true;
                    continue;
                }
                var w = c.m_Wait;
                bool ready = w is WaitForEndOfFrame ? endOfFrame
                    : endOfFrame ? false
                    : w is Coroutine ? ((Coroutine)w).m_Done
                    : w is AsyncOperation ? ((AsyncOperation)w).isDone
                    : s_Frame > c.m_Frame && Due(c.m_Until);
                if (ready)
                {
                    Step(c);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutines()
        {
            foreach (var c in s_Coroutines)
            {
                c.m_Done |= !c.m_Owner.gameObject.activeInHierarchy;
            }
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var due = s_Destroys.Where(d => Due(d.Key)).ToArray();
                if (due.Length == 0)
                {
                    break;
                }
                s_Destroys.RemoveAll(d => Due(d.Key));
                foreach (var d in due)
                {
                    DestroyNow(d.Value);
                }
            }
            s_Live.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed)
            {
                return;
            }
            var go = o as GameObject;
            var c = o as Component;
            if (go != null)
            {
                var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
                foreach (var mb in all.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToArray())
                {
                    if (mb.m_Awoken && !mb.m_Destroyed)
                    {
                        // This method sends OnDestroy without sending OnDisable first, unlike
                        // Unity, which disables an enabled, active script before destroying it.
                        Message(mb, "OnDestroy");
                    }
                }
                go.transform.Link(null);
                foreach (var g in all)
                {
                    g.m_Destroyed = true;
                    g.m_Components.ForEach(x => x.m_Destroyed = true);
                }
                s_Templates.Remove(go);
            }
            else if (c != null && !(c is Transform))
            {
                var mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken)
                {
                    Message(mb, "OnDestroy");
                }
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else if (c == null)
            {
                o.m_Destroyed = true;
            }
        }

        static void RunLoads()
        {
            var op = s_Loads.FirstOrDefault(l => l.allowSceneActivation);
            if (op != null)
            {
                s_Loads.Remove(op);
                s_PendingScene = op.m_Scene;
            }
            if (s_PendingScene == null)
            {
                return;
            }
            var name = s_PendingScene;
            s_PendingScene = null;
            foreach (var go in Roots())
            {
                if (!go.m_DontDestroy)
                {
                    DestroyNow(go);
                }
            }
            s_Live.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            building = true;
            if (sceneBuilder != null)
            {
                sceneBuilder(name);
            }
            EndBuilding();
            if (op != null)
            {
                op.progress = 1;
                op.isDone = true;
            }
        }
    }
}
