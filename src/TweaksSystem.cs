using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Tuning values read from the tweaks file in Resources; each getter falls back to the caller's
/// default for a key the file lacks.
/// </summary>
public class TweaksSystem
{
    private const string TWEAKS_RESOURCE = "tweaks";

    public static TweaksSystem Instance { get; private set; }

    public Dictionary<string, int> intValues = new Dictionary<string, int>();
    public Dictionary<string, string> stringValues = new Dictionary<string, string>();

    private static float secondsBetweenTweaksSync = 3600f;

    /// <summary>The tweaks file the values were read from.</summary>
    public string CurrentConfigName { get; private set; }

    /// <summary>How long the tweaks are kept before they are synced again.</summary>
    public float SecondsBetweenTweaksSync
    {
        get { return secondsBetweenTweaksSync; }
        set { secondsBetweenTweaksSync = value; }
    }

    public static void Load()
    {
        Load(TWEAKS_RESOURCE);
    }

    private static void Load(string file)
    {
        var asset = Resources.Load<TextAsset>(file);
        Instance = asset != null ? JsonConvert.DeserializeObject<TweaksSystem>(asset.text) : new TweaksSystem();
        Instance.CurrentConfigName = file;
        Debug.Log("[TweaksSystem] Loaded " + (Instance.intValues.Count + Instance.stringValues.Count) + " tweaks from " + file);
    }

    /// <summary>Reads the tweaks again from their file.</summary>
    public void Sync(System.Action onDone)
    {
        Load(CurrentConfigName);
        onDone.SafeInvoke();
    }

    /// <summary>Reads the tweaks from the named file instead ("None": the usual file).</summary>
    public void DebugSync(string forcedFile)
    {
        Load(forcedFile == "None" ? TWEAKS_RESOURCE : forcedFile);
    }

    public int TryGetIntValue(string key, int defaultValue)
    {
        int value;
        return intValues.TryGetValue(key, out value) ? value : defaultValue;
    }

    /// <summary>
    /// A value for the level being played: the key "Level{N}_{key}" for the player's next level.
    /// </summary>
    public int GetLoadedLevelIntValue(string key, int defaultValue)
    {
        return TryGetIntValue(string.Format("Level{0}_{1}", ToscanaBlackboard.Instance.savegame.GetNextLevel(), key), defaultValue);
    }

    public string TryGetStringValue(string key, string defaultValue)
    {
        string value;
        return stringValues.TryGetValue(key, out value) ? value : defaultValue;
    }
}
