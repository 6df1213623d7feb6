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

    public static void Load()
    {
        var asset = Resources.Load<TextAsset>(TWEAKS_RESOURCE);
        Instance = asset != null ? JsonConvert.DeserializeObject<TweaksSystem>(asset.text) : new TweaksSystem();
        Debug.Log("[TweaksSystem] Loaded " + (Instance.intValues.Count + Instance.stringValues.Count) + " tweaks");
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
