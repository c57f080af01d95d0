// Stand-in for UnityEngine (headless engine): Debug, Time, Application, attributes, Resources, PlayerPrefs, Input, Random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Headless;

namespace UnityEngine
{
    public static class Debug
    {
        static StreamWriter _playerLog;

        /// <summary>To the console and, as a player does, to the player log at Application.consoleLogPath (new each run).</summary>
        static void Write(string prefix, object message)
        {
            string line = prefix + (message?.ToString() ?? "Null");
            Console.WriteLine(line);
            lock (typeof(Debug))
            {
                if (_playerLog == null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Application.consoleLogPath));
                    _playerLog = new StreamWriter(new FileStream(Application.consoleLogPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true };
                }
                _playerLog.WriteLine(line);
            }
        }
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);
        /// <summary>One line: the exception, its message and where it was thrown.</summary>
        public static void LogException(Exception exception)
        {
            var at = exception.StackTrace?.Split('\n')[0].Trim();
            Write("Error: ", $"{exception.GetType().FullName}: {exception.Message}" + (string.IsNullOrEmpty(at) ? "" : " (" + at + ")"));
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write("Error: ", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Error: ", message); }
        /// <summary>
        /// These bodies are empty, so this stub draws nothing, whereas Unity shows these lines in
        /// the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This stub derives it from the clock that Advance moves, so it grows only as frames are
        /// stepped, unlike Unity, which reads real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - _levelStart;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        static float _levelStart;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void LevelLoaded() => _levelStart = time;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        internal static readonly List<string> _openedUrls = new List<string>();
        internal static bool _quit;
        static string _persistent;

        internal static RuntimePlatform? _platform;
        /// <summary>The game ships Windows and macOS players; elsewhere the stand-in plays the Windows player (a test may set another).</summary>
        public static RuntimePlatform platform => _platform ?? (OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.WindowsPlayer);
        /// <summary>Where the player writes its log: output_log.txt in the data folder (Windows), Player.log (macOS).</summary>
        public static string consoleLogPath => platform == RuntimePlatform.OSXPlayer
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Logs/Unity/Player.log")
            : Path.Combine(dataPath, "output_log.txt");
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static string version { get; set; } = "1.0.0";
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        /// <summary>
        /// This stub uses a fixed folder under the system temp directory, unlike Unity, which uses
        /// a per-company, per-product folder in the user's data area.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistent == null) { _persistent = Path.Combine(Path.GetTempPath(), "snails-persistent"); Directory.CreateDirectory(_persistent); }
                return _persistent;
            }
        }
        /// <summary>
        /// This is a fixed value in this stub; Unity reports the device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This stub only records and logs the URL, whereas Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            _openedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
        /// <summary>
        /// This stub does not end the process. It sends OnApplicationQuit once and saves
        /// PlayerPrefs, whereas a Unity player exits.
        /// </summary>
        public static void Quit()
        {
            if (_quit) return;
            _quit = true;
            Engine.SendAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }
        /// <summary>
        /// The exit code is ignored in this stub; Unity's player exits with it.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
    }

    #region Attributes
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenu : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    #endregion

    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadAsset(path);
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var o = Engine.LoadAsset(path);
            if (o == null) return null;
            if (systemTypeInstance.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }
        /// <summary>
        /// This stub unloads nothing and returns an operation that is already finished.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> _values;
        static string _path;

        internal static string Path
        {
            get => _path ??= DefaultPath();
            set { _path = value; _values = null; }
        }
        static string DefaultPath()
        {
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var dir = string.IsNullOrEmpty(home) ? Directory.GetCurrentDirectory() : System.IO.Path.Combine(home, ".snails");
            return System.IO.Path.Combine(dir, "PlayerPrefs.json");
        }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, JsonElement>();
                try { if (File.Exists(Path)) _values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path)) ?? _values; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                return _values;
            }
        }
        static void Put(string key, object v) => Values[key] = JsonSerializer.SerializeToElement(v);

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Put(key, value);
        public static void SetFloat(string key, float value) => Put(key, value);
        public static void SetString(string key, string value) => Put(key, value ?? "");
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            var dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2 }

    public static class Input
    {
        // Presses and releases from the host, applied one change per name and frame.
        static readonly List<(string name, bool pressed)> _requests = new List<(string, bool)>();
        static readonly HashSet<string> _held = new HashSet<string>(), _down = new HashSet<string>(), _up = new HashSet<string>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        internal static void Set(string name, bool pressed) => _requests.Add((name, pressed));
        internal static void SetAxis(string name, float value) => _axes[name] = value;
        internal static void NewFrame()
        {
            _down.Clear(); _up.Clear();
            var changed = new HashSet<string>();
            var later = new List<(string, bool)>();
            foreach (var r in _requests)
            {
                if (changed.Contains(r.name)) { later.Add(r); continue; }
                if (r.pressed && _held.Add(r.name)) { _down.Add(r.name); changed.Add(r.name); }
                else if (!r.pressed && _held.Remove(r.name)) { _up.Add(r.name); changed.Add(r.name); }
            }
            _requests.Clear();
            _requests.AddRange(later);
        }

        /// <summary>
        /// A name the host never pressed gives false in this stub, unlike Unity, which throws
        /// ArgumentException for a button not set up in the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => _held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => _down.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => _up.Contains(buttonName);
        /// <summary>
        /// This stub returns the raw value the host set, or 0 for an unknown name, without the
        /// smoothing Unity applies and without the ArgumentException Unity throws for an axis that
        /// is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetKey(KeyCode key) => _held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key.ToString());
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key.ToString());
    }

    public static class Random
    {
        static System.Random _rng = new System.Random();
        public static void InitState(int seed) => _rng = new System.Random(seed);
        public static float value => (float)_rng.NextDouble();
        /// <summary>
        /// NextDouble is below 1, so max is never returned here, unlike Unity, whose float Range
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)_rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : _rng.Next(min, max);
        public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; } }
        public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; } }
        public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-4f); return v.normalized; } }
    }
}
