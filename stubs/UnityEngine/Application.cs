// Stand-in for Unity's player services: Application, Time, Screen, SystemInfo, Debug, Resources,
// Handheld, PlayerPrefs (kept in a plain file in the persistent data folder, as Unity keeps them on
// a device) and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer,
        WP8Player,
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Application
    {
        static string s_persistentDataPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform
        {
            // Fixed here, whatever system the host runs on; Unity reports the platform the player
            // actually runs on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// The folder of this device's own files: "Data" in the working folder unless the host sets
        /// another.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    s_persistentDataPath = Path.GetFullPath("Data");
                    Directory.CreateDirectory(s_persistentDataPath);
                }
                return s_persistentDataPath;
            }
            // Unity's persistentDataPath is read-only; here setting it (null goes back to the
            // "Data" default on the next read) also drops the loaded PlayerPrefs and device id, so
            // both are read again from the new folder.
            set
            {
                s_persistentDataPath = value == null ? null : Path.GetFullPath(value);
                if (value != null)
                    Directory.CreateDirectory(s_persistentDataPath);
                PlayerPrefs.Reload();
                SystemInfo.Reload();
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static string loadedLevelName
        {
            get { return EngineHost.SceneName; }
        }

        public static void LoadLevel(string name)
        {
            EngineHost.LoadScene(name);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return new AsyncOperation(levelName);
        }

        public static void OpenURL(string url)
        {
            // Only prints the address; Unity opens it in the system's browser.
            Console.WriteLine("[OpenURL] " + url);
        }

        /// <summary>
        /// Unity shuts the player down; here only the OnApplicationQuit message, a PlayerPrefs save
        /// and the EngineHost.QuitRequested flag follow.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[Quit]");
            EngineHost.SendApplicationMessage("OnApplicationQuit");
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? condition : "[" + type + "] " + condition);
            if (type == LogType.Exception)
                Console.WriteLine(stackTrace);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    /// <summary>
    /// A scene loading in the background: its progress stops at 0.9 until activation is allowed.
    /// </summary>
    public class AsyncOperation : CustomYieldInstruction
    {
        readonly string _scene;
        readonly int _startFrame;

        internal AsyncOperation(string scene)
        {
            _scene = scene;
            _startFrame = Time.frameCount;
            isDone = scene == null;
            if (scene != null)
                EngineHost.Updating += Tick;
        }

        /// <summary>
        /// False until set, so Tick never loads the scene unless a caller sets it; in Unity it
        /// starts true.
        /// </summary>
        public bool allowSceneActivation { get; set; }

        public bool isDone { get; private set; }

        public float progress
        {
            get { return isDone ? 1 : Time.frameCount > _startFrame ? 0.9f : 0; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        void Tick()
        {
            if (!allowSceneActivation || Time.frameCount <= _startFrame)
                return;
            EngineHost.Updating -= Tick;
            isDone = true;
            EngineHost.LoadScene(_scene);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime
        {
            // Fixed and read-only here; Unity's default is also 0.02 but a script may change it.
            get { return 0.02f; }
        }

        internal static float maximumDeltaTime
        {
            get { return 1f / 3; }
        }

        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width
        {
            // Fixed at 1280 by 720 here; Unity reports the real screen or window size.
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        static string s_id;

        public static string deviceModel
        {
            get { return "PC"; }
        }

        /// <summary>
        /// Made once per persistent data folder, so each folder is its own device.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_id == null)
                {
                    var file = Path.Combine(Application.persistentDataPath, "DeviceId.txt");
                    if (!File.Exists(file))
                        File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                    s_id = File.ReadAllText(file).Trim();
                }
                return s_id;
            }
        }

        internal static void Reload()
        {
            s_id = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log(Convert.ToString(message), Environment.StackTrace, LogType.Log);
        }

        /// <summary>
        /// The context is ignored here; Unity uses it to select the object in the editor when the
        /// message is clicked.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Application.Log(Convert.ToString(message), Environment.StackTrace, LogType.Warning);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Application.Log(Convert.ToString(message), Environment.StackTrace, LogType.Error);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The host registers what stands in a Resources folder with EngineHost.RegisterResource.
        /// </summary>
        public static Object Load(string path)
        {
            return EngineHost.LoadResource(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            var asset = Load(path);
            if (asset is T || asset == null)
                return (T)asset;
            var go = asset as GameObject;
            return go != null ? go.GetComponent<T>() : null;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var objects = EngineHost.AllObjects.SelectMany(g => g.Components.Cast<Object>().Prepend(g));
            return objects.Concat(EngineHost.Assets).OfType<T>().Distinct().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing: with no scene the operation is done at once.
            return new AsyncOperation(null);
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            // Only prints; Unity vibrates the device where it can.
            Console.WriteLine("[Vibrate]");
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.txt of the persistent data folder: one "key TAB type TAB value" line each,
    /// type being int, float or string; backslash, tab and new line are written \\, \t and \n.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_prefs;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_prefs == null)
                {
                    s_prefs = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            var parts = line.Split('\t');
                            if (parts.Length != 3)
                                continue;
                            var text = Unescape(parts[2]);
                            s_prefs[Unescape(parts[0])] = parts[1] == "int" ? int.Parse(text)
                                : parts[1] == "float" ? float.Parse(text, System.Globalization.CultureInfo.InvariantCulture) : (object)text;
                        }
                    }
                }
                return s_prefs;
            }
        }

        internal static void Reload()
        {
            s_prefs = null;
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    var c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        public static bool HasKey(string key)
        {
            return Prefs.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Prefs.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Prefs.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Prefs[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value ?? string.Empty;
        }

        public static void Save()
        {
            var lines = Prefs.Select(p => Escape(p.Key) + "\t" + (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t"
                + Escape(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture)));
            File.WriteAllLines(FilePath, lines);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
