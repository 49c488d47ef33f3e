// Stand-in for Unity's engine services (Time, Resources, Application, PlayerPrefs, Input, Debug, scenes,
// loading, audio, the Android bridge, enums and attributes), written from the game's callers; also the empty
// namespaces UnityEngine.AI and UnityEngine.Networking, which the scripts only name in using-directives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each getter reads the same clock and the same step. There is no time scale, and
    /// fixedDeltaTime is the frame step itself. Unity keeps fixedDeltaTime as its own setting and
    /// scales time by Time.timeScale.
    /// </summary>
    public static class Time
    {
        public static float time { get { return (float)Runtime.s_Time; } }
        public static float deltaTime { get { return Runtime.step; } }
        public static float fixedDeltaTime { get { return Runtime.step; } }
        public static float unscaledTime { get { return (float)Runtime.s_Time; } }
        public static float unscaledDeltaTime { get { return Runtime.step; } }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                var dir = Path.Combine(Runtime.resourcesRoot, Path.GetDirectoryName(path));
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault() : null;
                return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return Runtime.prefabLoader == null ? null : Runtime.prefabLoader(path);
            }
            // Any other type never gives null. Its first call creates an empty instance, which is
            // cached by type name and path, and later calls return that instance. Unity returns
            // null when no asset is at the path.
            lock (s_Placeholders)
            {
                Object o;
                var key = type.Name + ":" + path;
                if (!s_Placeholders.TryGetValue(key, out o))
                {
                    o = (Object)Activator.CreateInstance(type, true);
                    o.name = path.Substring(path.LastIndexOf('/') + 1);
                    s_Placeholders[key] = o;
                }
                return o;
            }
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Runtime.resourcesRoot, path);
            if (!Directory.Exists(dir))
            {
                return new T[0];
            }
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).Select(Path.GetFileNameWithoutExtension)
                .Distinct().OrderBy(n => n, StringComparer.Ordinal).Select(n => (T)Load(path + "/" + n, typeof(T))).ToArray();
        }
    }

    public static class Application
    {
        /// <summary>
        /// These values are fixed whatever the host is: the platform is always Android and the
        /// language English. dataPath is the same folder as persistentDataPath, whereas in Unity
        /// the two differ.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return Runtime.internetReachability; } }
        public static string persistentDataPath { get { return Runtime.persistentDataPath; } }
        public static string dataPath { get { return Runtime.persistentDataPath; } }

        /// <summary>
        /// This only logs the URL. Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.txt, one escaped "key value" pair a line.
    public static class PlayerPrefs
    {
        internal static string s_File;
        static Dictionary<string, string> s_Values;
        static readonly object s_Lock = new object();

        static Dictionary<string, string> Values()
        {
            var file = Path.Combine(Runtime.persistentDataPath, "PlayerPrefs.txt");
            if (file != s_File)
            {
                s_Values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split(' '))
                    .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1])) : new Dictionary<string, string>();
                s_File = file;
            }
            return s_Values;
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return Values().ContainsKey(key);
            }
        }

        public static string GetString(string key)
        {
            lock (s_Lock)
            {
                string value;
                return Values().TryGetValue(key, out value) ? value : "";
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                Values()[key] = value;
                // Each SetString rewrites the whole file at once. Unity writes prefs to disk only
                // on PlayerPrefs.Save or when the application quits.
                File.WriteAllLines(s_File, s_Values.Select(p => Uri.EscapeDataString(p.Key) + " " + Uri.EscapeDataString(p.Value)));
            }
        }
    }

    public static class SystemInfo
    {
        static readonly object s_Lock = new object();

        // Made once and kept in the data folder, so it stays the same for that folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                lock (s_Lock)
                {
                    var file = Path.Combine(Runtime.persistentDataPath, "device-id.txt");
                    if (!File.Exists(file))
                    {
                        File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                    }
                    return File.ReadAllText(file).Trim();
                }
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 720. Unity reports the real display.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    /// <summary>
    /// Only GetKeyDown reports anything, reading Runtime.s_KeysDown. Touches, axes and mouse
    /// buttons always report none, unlike Unity, which reads the devices.
    /// </summary>
    public static class Input
    {
        public static int touchCount { get { return 0; } }

        public static float GetAxis(string axisName)
        {
            return 0;
        }

        public static Touch GetTouch(int index)
        {
            return new Touch();
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Runtime.s_KeysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Log("Warning: " + message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
    }

    public class WWW
    {
        public bool isDone { get; private set; }
        public float progress { get; private set; }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play plays no sound and only sets isPlaying, which stays true until Stop. In Unity,
        /// isPlaying turns false once a non-looping clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    // Calls Java classes of an Android plugin: here the C# class with the same full name.
    public class AndroidJavaObject
    {
        internal object m_Object;
        internal Type m_Type;

        internal AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(m_Object, methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            var result = Invoke(null, methodName, args);
            return typeof(ReturnType) == typeof(AndroidJavaObject) ? (ReturnType)(object)new AndroidJavaObject { m_Object = result, m_Type = result.GetType() } : (ReturnType)result;
        }

        object Invoke(object target, string methodName, object[] args)
        {
            var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            var m = m_Type.GetMethods(flags).First(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            return m.Invoke(target, args);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies();
            m_Type = loaded.Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                ?? loaded.SelectMany(a => a.GetReferencedAssemblies()).Select(n => Assembly.Load(n).GetType(className)).FirstOrDefault(t => t != null);
            if (m_Type == null)
            {
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type;

        public RequireComponent(Type requiredComponent)
        {
            m_Type = requiredComponent;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum Space { Self = 1 }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    public enum KeyCode { None = 0, Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Runtime.s_PendingScene = sceneName;
        }

        // Stops at progress 0.9 until allowSceneActivation is true, then loads at the end of that frame.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { m_Scene = sceneName, progress = 0.9f };
            Runtime.s_Loads.Add(op);
            return op;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        /// <summary>
        /// This stores nothing and always returns true. Unity returns false when the mixer exposes
        /// no parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            return true;
        }
    }
}

namespace UnityEngine.AI
{
    internal class Placeholder
    {
    }
}

namespace UnityEngine.Networking
{
    internal class Placeholder
    {
    }
}
