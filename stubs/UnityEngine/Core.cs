// Engine stand-in: Application, Debug, PlayerPrefs, Screen and SceneManager, written from the calls the game's
// scripts make. The persistent data folder comes from the environment variable GAME_PERSISTENT_DATA_PATH.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public const string PersistentDataPathVariable = "GAME_PERSISTENT_DATA_PATH";

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The version is a fixed value here, while Unity returns the version set in the player
        /// settings. isPlaying is likewise always true, even where Unity would report false in edit
        /// mode.
        /// </summary>
        public static string version => "1.0";
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Set once Quit was called; the host ends its frame loop on it.</summary>
        public static bool quitRequested { get; private set; }

        public static void Quit()
        {
            quitRequested = true;
            quitting?.Invoke();
        }

        internal static void Log(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
    }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new();

        private static void Write(LogType type, object message, string stack = "")
        {
            var text = message?.ToString() ?? "Null";
            if (unityLogger.logEnabled)
                (type is LogType.Log ? Console.Out : Console.Error).WriteLine(type is LogType.Log ? text : $"{type}: {text}");
            Application.Log(text, stack, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception, exception.StackTrace);
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
    }

    /// <summary>Key-value preferences kept in one file (PlayerPrefs.json) under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;
        private static string _file;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values != null && _file == file) return _values;
                _file = file;
                _values = File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                    : new Dictionary<string, JsonElement>();
                return _values;
            }
        }

        /// <summary>
        /// Each set writes the whole file at once. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void Save() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are settable here so the host can choose a size. Unity's are read-only,
        /// and its safeArea can be smaller than the screen.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static Rect safeArea => new(0, 0, width, height);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => name != null;
    }

    /// <summary>Loads a scene at the end of the frame: the root objects not kept by DontDestroyOnLoad are destroyed and
    /// sceneLoaded is raised. Scenes are not shipped, so a loaded scene holds no objects of its own.</summary>
    public static class SceneManager
    {
        private static readonly List<string> Names = new() { "Boot" };
        private static Scene _active = new() { name = "Boot", buildIndex = 0 };
        private static string _pending;

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event Events.UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => _active;

        /// <summary>
        /// Any name is accepted here and gets the next build index. An out-of-range index becomes
        /// "Scene" plus its number. Unity logs an error and loads nothing for a scene missing from
        /// the build.
        /// </summary>
        public static void LoadScene(string sceneName) => _pending = sceneName;
        public static void LoadScene(int sceneBuildIndex) => _pending = sceneBuildIndex < Names.Count ? Names[sceneBuildIndex] : "Scene" + sceneBuildIndex;

        internal static void LoadPending()
        {
            if (_pending == null) return;
            var name = _pending;
            _pending = null;
            var old = _active;
            EngineLoop.DestroySceneObjects();
            sceneUnloaded?.Invoke(old);
            if (!Names.Contains(name)) Names.Add(name);
            _active = new Scene { name = name, buildIndex = Names.IndexOf(name) };
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine
{
    /// <summary>The scene file's part: sets a serialized field as the inspector would, before the object wakes.</summary>
    public static class Inspector
    {
        public static T Set<T>(T target, string field, object value) where T : class
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                          System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().FullName, field);
        }
    }
}
