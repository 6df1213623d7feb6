// Stand-in for the AssetPath helper: a field holding an asset's project path, marked with
// [AssetPath.Attribute(type)], and Load<T>(path), which loads that asset from Resources.
using System;
using UnityEngine;

public static class AssetPath
{
    [AttributeUsage(AttributeTargets.Field)]
    public class Attribute : PropertyAttribute
    {
        public readonly Type type;
        public Attribute(Type type) { this.type = type; }
    }

    /// <summary>The Resources path of an asset path: the part after "Resources/", without its extension.</summary>
    public static string ConvertToResourcesPath(string path)
    {
        if (string.IsNullOrEmpty(path)) return path;
        int i = path.LastIndexOf("Resources/", StringComparison.Ordinal);
        if (i >= 0) path = path.Substring(i + "Resources/".Length);
        int dot = path.LastIndexOf('.');
        return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
    }

    public static T Load<T>(string path) where T : UnityEngine.Object
    {
        return string.IsNullOrEmpty(path) ? null : Resources.Load(ConvertToResourcesPath(path), typeof(T)) as T;
    }
}
