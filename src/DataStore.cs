using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Small objects kept as JSON in PlayerPrefs.
/// </summary>
public static class DataStore
{
    /// <summary>The object stored under the key, or null when nothing is stored.</summary>
    public static T LoadFromPlayerPrefs<T>(string key) where T : class
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return null;
        }
        return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(key));
    }

    public static void SaveIntoPlayerPrefs(object data, string key)
    {
        PlayerPrefs.SetString(key, JsonConvert.SerializeObject(data));
        PlayerPrefs.Save();
    }
}
