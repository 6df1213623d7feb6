// Stand-in for Unity's runtime services: Time (a simulated clock), Debug (standard output), Random
// (seeded), Application, PlayerPrefs (a file in the data folder), Resources (assets registered by
// the host and TextAssets from the Resources folder), JsonUtility, Screen, Input, the on-screen
// keyboard, layers and tags, attributes, and UnityEngine.Assertions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Time
    {
        public const float FrameLength = 1f / 30f;
        static float scale = 1f;
        internal static float timeSinceLevelLoadStart;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - timeSinceLevelLoadStart;
        public static float fixedDeltaTime { get; set; } = FrameLength;
        public static float fixedTime => time;
        public static float smoothDeltaTime => deltaTime;
        public static int frameCount { get; private set; }
        public static float maximumDeltaTime { get; set; } = 0.333f;
        public static float timeScale
        {
            get => scale;
            set { if (value < 0 || value > 100) throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100."); scale = value; }
        }
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameLength;
            unscaledTime += FrameLength;
            deltaTime = FrameLength * scale;
            time += deltaTime;
        }
    }

    public static partial class Debug
    {
        public static bool isDebugBuild { get; internal set; }
        public static ILogger unityLogger { get; } = new Logger();
        internal static Action<string> output = s => Console.Out.WriteLine(s);
        public static void Log(object message) => output(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => output("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => output("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) => output("Exception: " + e);
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d = 0, bool depthTest = true) { }
        public static void DrawRay(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c, float d = 0, bool depthTest = true) { }
        public static void Break() { }
        public static void DebugBreak() { }
    }

    public interface ILogger { bool logEnabled { get; set; } void Log(object message); }
    class Logger : ILogger { public bool logEnabled { get; set; } = true; public void Log(object message) { if (logEnabled) Debug.Log(message); } }

    public static partial class Random
    {
        static System.Random rng = new System.Random(0);
        public partial struct State { internal int seed; internal int draws; }
        static int seedValue, draws;
        public static void InitState(int seed) { seedValue = seed; draws = 0; rng = new System.Random(seed); }
        public static int seed { get => seedValue; set => InitState(value); }
        public static State state
        {
            get => new State { seed = seedValue, draws = draws };
            set { InitState(value.seed); for (int i = 0; i < value.draws; i++) Next(); }
        }
        static double Next() { draws++; return rng.NextDouble(); }
        public static float value => (float)Next();
        public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() * (max - min));
        public static float Range(float min, float max) => min + (float)Next() * (max - min);
        public static Vector2 insideUnitCircle { get { float a = Range(0f, 2 * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
        public static Vector3 insideUnitSphere => new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)).normalized * value;
        public static Vector3 onUnitSphere => new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)).normalized;
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
        public static Color ColorHSV() => new Color(value, value, value, 1);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static partial class Application
    {
        internal static string dataFolder = Path.Combine(Path.GetTempPath(), "game-data");
        public static string persistentDataPath => dataFolder;
        public static string temporaryCachePath => dataFolder;
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool isFocused => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0";
        public static string productName => "Game";
        public static string identifier => "com.game";
        public static string unityVersion => "2019.4";
        /// <summary>The device's language: the machine's locale (LC_ALL, LC_MESSAGES or LANG, such as es_ES.UTF-8).</summary>
        public static SystemLanguage systemLanguage { get; internal set; } = LocaleLanguage();
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static event Action quitting;
        public static event Action<string, string, LogType> logMessageReceived;
        public static void OpenURL(string url) => Console.Out.WriteLine("[Application] OpenURL " + url);
        public static void Quit() { Host.quitRequested = true; }
        internal static void RaiseQuitting() => quitting?.Invoke();

        static SystemLanguage LocaleLanguage()
        {
            string locale = null;
            foreach (var name in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
            {
                locale = Environment.GetEnvironmentVariable(name);
                if (!string.IsNullOrEmpty(locale)) break;
            }
            switch ((locale ?? string.Empty).Split('_', '.', '-')[0].ToLowerInvariant())
            {
                case "en": return SystemLanguage.English;
                case "es": return SystemLanguage.Spanish;
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "it": return SystemLanguage.Italian;
                case "pt": return SystemLanguage.Portuguese;
                case "zh": return SystemLanguage.Chinese;
                case "ja": return SystemLanguage.Japanese;
                case "ko": return SystemLanguage.Korean;
                default: return SystemLanguage.Unknown;
            }
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath => Path.Combine(Application.dataFolder, "playerprefs.json");
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }
        internal static void Reset() => values = null;
        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void SetInt(string key, int v) => Set(key, v);
        public static void SetFloat(string key, float v) => Set(key, v);
        public static void SetString(string key, string v) => Set(key, v ?? "");
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? (e.TryGetInt32(out var i) ? i : (int)e.GetDouble()) : def;
        public static float GetFloat(string key, float def = 0) => Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : def;
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.dataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public partial class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text => content;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
        public override string ToString() => content;
    }

    public static partial class Resources
    {
        static readonly Dictionary<string, Func<Object>> factories = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        internal static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly string[] textExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml", ".tsv" };

        internal static void Register(string path, Func<Object> factory) { factories[path] = factory; loaded.Remove(path); }
        internal static IEnumerable<string> RegisteredPaths => factories.Keys;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (!loaded.TryGetValue(path, out var obj) || obj == null)
            {
                obj = null;
                if (factories.TryGetValue(path, out var f))
                {
                    Engine.BuildingAsset++;
                    try { obj = f(); } finally { Engine.BuildingAsset--; }
                    if (obj != null && string.IsNullOrEmpty(obj.name)) obj.name = path.Substring(path.LastIndexOf('/') + 1);
                }
                else
                {
                    foreach (var ext in textExtensions)
                    {
                        var file = Path.Combine(folder, path + ext);
                        if (File.Exists(file)) { obj = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) }; break; }
                    }
                }
                if (obj == null) return null;
                loaded[path] = obj;
            }
            if (type.IsInstanceOfType(obj)) return obj;
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            var prefix = path.TrimEnd('/');
            var paths = factories.Keys.Where(k => prefix == "" || k == prefix || k.StartsWith(prefix + "/")).ToList();
            var dir = Path.Combine(folder, prefix);
            if (Directory.Exists(dir))
                paths.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                    .Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/'))
                    .Select(f => f.Substring(0, f.Length - Path.GetExtension(f).Length)));
            return paths.Distinct().OrderBy(p => p, StringComparer.Ordinal).Select(p => Load(p, type)).Where(o => o != null).ToArray();
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { loaded = Load(path, type) }; r.isDone = true; return r; }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.isDone = true; return op; }
        public static void UnloadAsset(Object asset) { }
        /// <summary>Every loaded object of the type: the assets loaded so far and the scenes' objects, inactive ones too.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => loaded.Values.OfType<T>().Concat(Object.FindObjectsOfTypeAll<T>()).Distinct().ToArray();
    }

    /// <summary>Serializes an object's public fields to JSON and back, as JsonUtility does.</summary>
    public static partial class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public partial struct Resolution { public int width, height, refreshRate; }

    public static partial class Screen
    {
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
        public static float dpi { get; internal set; } = 320;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static partial class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public partial struct LayerMask
    {
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new LayerMask { mask = m };
        // The project's layer and tag settings: Unity's built-in ones and the names the game's code uses.
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Board", "BoardPiece", "BoardTile", "Tile", "Character" };
        static readonly HashSet<string> tags = new HashSet<string> { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController", "border", "DragableCamera", "GameCamera" };
        public static int NameToLayer(string name) => Array.IndexOf(layers, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < layers.Length ? layers[layer] : "";
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | (1 << i));
        internal static void CheckTag(string tag) { if (!tags.Contains(tag)) throw new UnityException($"Tag: {tag} is not defined."); }
    }

    public partial class UnityException : Exception { public UnityException(string m) : base(m) { } }
    public partial class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public partial struct Touch { public int fingerId; public Vector2 position; public Vector2 deltaPosition; public TouchPhase phase; public int tapCount; }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>();
        internal static void PressKey(KeyCode k) => queued.Add(k);
        internal static void BeginFrame()
        {
            // A pressed key is down in its frame and released (up) in the next one.
            up.Clear();
            foreach (var k in down) up.Add(k);
            down.Clear(); held.Clear();
            foreach (var k in queued) { down.Add(k); held.Add(k); }
            queued.Clear();
        }
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static bool GetKeyDown(string k) => Enum.TryParse<KeyCode>(k, true, out var c) && GetKeyDown(c);
        public static bool GetKey(string k) => Enum.TryParse<KeyCode>(k, true, out var c) && GetKey(c);
        public static bool GetButtonDown(string b) => false;
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        public static float GetAxis(string axis) => 0f;
        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static int touchCount => 0;
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; }
        public static Touch GetTouch(int i) => default;
        public static Touch[] touches => new Touch[0];
        public static bool anyKeyDown => down.Count > 0;
        public static bool anyKey => held.Count > 0;
        public static string inputString => "";
        public static DeviceOrientation deviceOrientation => Screen.width > Screen.height ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
    }

    /// <summary>The on-screen keyboard: it is up while an InputField is being edited.</summary>
    public partial class TouchScreenKeyboard
    {
        public static bool visible => Object.FindObjectsOfType<UI.InputField>().Any(f => f.isFocused);
    }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBase : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } public AddComponentMenu(string menu, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } public ContextMenu(string name, bool validate) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class ContextMenuItemAttribute : Attribute { public ContextMenuItemAttribute(string name, string function) { } }
    public abstract partial class PropertyAttribute : Attribute { public int order { get; set; } }
    public sealed partial class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed partial class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed partial class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed partial class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed partial class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public sealed partial class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    public sealed partial class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public sealed partial class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool alpha) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed partial class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { loadType = t; }
    }
}

namespace UnityEngine.Assertions
{
    public static partial class Assert { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed partial class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
