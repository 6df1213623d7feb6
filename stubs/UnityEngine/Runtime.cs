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
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => scale;
            set { if (value < 0 || value > 100) throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100."); scale = value; }
        }
        /// <summary>
        /// The clock moves by a fixed 1/30 s per frame, whatever real time passes; Unity measures
        /// each frame's real duration.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledTime += FrameLength;
            deltaTime = FrameLength * scale;
            time += deltaTime;
        }
    }

    public static partial class Debug
    {
        public static bool isDebugBuild { get; internal set; }
        internal static Action<string> output = s => Console.Out.WriteLine(s);
        public static void Log(object message) => output(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => output("Warning: " + message);
        public static void LogError(object message) => output("Error: " + message);
        public static void LogException(Exception e) => output("Exception: " + e);
        /// <summary>
        /// Nothing is drawn here; Unity draws these lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d = 0, bool depthTest = true) { }
        public static void DrawRay(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c, float d = 0, bool depthTest = true) { }
        /// <summary>
        /// Does nothing, unlike Unity, which pauses the Editor.
        /// </summary>
        public static void Break() { }
        public static void DebugBreak() { }
    }

    public static partial class Random
    {
        /// <summary>
        /// Starts from seed 0, so every run gives the same sequence; Unity seeds its generator
        /// differently at each start.
        /// </summary>
        static System.Random rng = new System.Random(0);
        public static void InitState(int seed) { rng = new System.Random(seed); }
        static double Next() => rng.NextDouble();
        public static float value => (float)Next();
        public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() * (max - min));
        /// <summary>
        /// NextDouble is below 1, so max is never returned; Unity's float Range can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)Next() * (max - min);
    }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static partial class Application
    {
        internal static string dataFolder = Path.Combine(Path.GetTempPath(), "game-data");
        public static string persistentDataPath => dataFolder;
        public static bool isPlaying => true;
        /// <summary>The device's language: the machine's locale (LC_ALL, LC_MESSAGES or LANG, such as es_ES.UTF-8).</summary>
        public static SystemLanguage systemLanguage { get; internal set; } = LocaleLanguage();
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>
        /// Only prints the address; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[Application] OpenURL " + url);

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
        /// <summary>
        /// Each Set writes the whole file at once; Unity writes PlayerPrefs on Save or on quit.
        /// </summary>
        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void SetInt(string key, int v) => Set(key, v);
        public static void SetString(string key, string v) => Set(key, v ?? "");
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? (e.TryGetInt32(out var i) ? i : (int)e.GetDouble()) : def;
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void Save()
        {
            Directory.CreateDirectory(Application.dataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public partial class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text => content;
        public override string ToString() => content;
    }

    public static partial class Resources
    {
        static readonly Dictionary<string, Func<Object>> factories = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        internal static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly string[] textExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml", ".tsv" };

        internal static void Register(string path, Func<Object> factory) { factories[path] = factory; loaded.Remove(path); }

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
        /// <summary>Every loaded object of the type: the assets loaded so far and the scenes' objects, inactive ones too.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => loaded.Values.OfType<T>().Concat(Object.FindObjectsOfTypeAll<T>()).Distinct().ToArray();
    }

    /// <summary>Serializes an object's public fields to JSON and back, as JsonUtility does.</summary>
    public static partial class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also writes public properties and ignores [SerializeField] on private
        /// fields; Unity's JsonUtility does the opposite in both cases.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, LandscapeLeft = 3 }

    public static partial class Screen
    {
        /// <summary>
        /// A fixed portrait screen of 720x1280 at 320 dpi, changed only by the host; Unity reports
        /// the real display.
        /// </summary>
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
        public static float dpi { get; internal set; } = 320;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public partial struct LayerMask
    {
        int mask;
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new LayerMask { mask = m };
        // The project's layer and tag settings: Unity's built-in ones and the names the game's code uses.
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Board", "BoardPiece", "BoardTile", "Tile", "Character" };
        static readonly HashSet<string> tags = new HashSet<string> { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController", "border", "DragableCamera", "GameCamera" };
        public static int NameToLayer(string name) => Array.IndexOf(layers, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < layers.Length ? layers[layer] : "";
        internal static void CheckTag(string tag) { if (!tags.Contains(tag)) throw new UnityException($"Tag: {tag} is not defined."); }
    }

    public partial class UnityException : Exception { public UnityException(string m) : base(m) { } }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0 = 323, Mouse1, Mouse2
    }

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
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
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
    public abstract partial class PropertyAttribute : Attribute { }
    public sealed partial class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed partial class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } }
    public sealed partial class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed partial class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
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
