// Part of the Unity engine stand-in: Time, Debug, Application, Screen, PlayerPrefs, Resources, SceneManager.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float timeScale = 1f;
        public static float deltaTime => Host.FrameTime * timeScale;
        public static float unscaledDeltaTime => Host.FrameTime;
        public static float time => (float)Host.time;
        public static int frameCount => Host.frame;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Host.LogHandler?.Invoke(LogType.Log, Text(message));
        /// <summary>
        /// The context argument is ignored; Unity uses it to point at the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Host.LogHandler?.Invoke(LogType.Warning, Text(message));
        public static void LogError(object message) => Host.LogHandler?.Invoke(LogType.Error, Text(message));
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogException(Exception e) => Host.LogHandler?.Invoke(LogType.Exception, e.ToString());
    }

    public static class Application
    {
        public static string streamingAssetsPath => "file://" + Host.StreamingAssetsFolder.Replace('\\', '/').TrimEnd('/');
        public static string persistentDataPath => Host.PersistentDataFolder.Replace('\\', '/').TrimEnd('/');
        public static string identifier => Host.Identifier;
        /// <summary>
        /// Always true, unlike Unity, where it is false in edit mode.
        /// </summary>
        public static bool isPlaying => true;

        public static void Quit()
        {
            Host.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width => Host.ScreenWidth;
        public static int height => Host.ScreenHeight;
    }

    // Kept in a text file under persistentDataPath: one "key<TAB>type<TAB>value" line each, escaped.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loadedFrom;
        static string FilePath => Path.Combine(Host.PersistentDataFolder, "PlayerPrefs.txt");

        internal static void Forget()
        {
            data = null;
        }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null && loadedFrom == FilePath) return data;
                data = new Dictionary<string, object>();
                loadedFrom = FilePath;
                if (!File.Exists(loadedFrom)) return data;
                foreach (string line in File.ReadAllLines(loadedFrom, Encoding.UTF8))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Unescape(p[0]), v = Unescape(p[2]);
                    data[key] = p[1] == "i" ? int.Parse(v) : p[1] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                }
                return data;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length)
                {
                    b.Append(s[i]);
                    continue;
                }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }

        static T Get<T>(string key, T def) => Data.TryGetValue(key, out object v) && v is T t ? t : def;

        static void Set(string key, object value)
        {
            // Every set is written to the file at once, whereas Unity keeps changes in memory
            // until Save or quit.
            Data[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Host.PersistentDataFolder);
            File.WriteAllLines(FilePath, Data.Select(kv => Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
                + Escape(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())), Encoding.UTF8);
        }
    }

    // Answers what the host registered with Host.RegisterResource (path without extension, '/' separated).
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Host.resources.Where(r => r.path == path).Select(r => r.obj).OfType<T>().FirstOrDefault();
        public static Object Load(string path) => Load<Object>(path);

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = path.TrimEnd('/') + "/";
            return Host.resources.Where(r => r.path == path || path == "" || r.path.StartsWith(dir)).Select(r => r.obj).OfType<T>().ToArray();
        }

        /// <summary>
        /// Nothing is unloaded; the returned operation is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => true;
    }

    // Scene switches happen at the end of the frame; the host's registered builder makes the new scene.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
        /// <summary>
        /// The mode is ignored, so an additive load is requested just like a single one.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Host.RequestScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.RequestScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Host.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
    }
}
