using UnityEngine;

/// <summary>
/// Helpers on the object hierarchy that the game's scripts call as extension methods.
/// </summary>
public static class HierarchyExtensions
{
    /// <summary>A copy of the object made a child of the parent, keeping its local layout.</summary>
    public static GameObject InstantiateOnParent(this GameObject prefab, Transform parent)
    {
        return Object.Instantiate(prefab, parent, false);
    }

    /// <summary>Makes the object a child of the parent, at its origin; with reset, unrotated and unscaled too.</summary>
    public static void PositionOnParent(this Transform transform, Transform parent, bool reset)
    {
        transform.SetParent(parent, false);
        transform.localPosition = Vector3.zero;
        if (reset)
        {
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>The first descendant with that name, searched depth first; null when there is none.</summary>
    public static Transform FindRecursively(this Transform root, string name)
    {
        foreach (Transform child in root)
        {
            if (child.name == name) return child;
            var found = child.FindRecursively(name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>The nearest ancestor with that name; null when there is none.</summary>
    public static Transform FindParentRecursively(this Transform transform, string name)
    {
        for (var t = transform.parent; t != null; t = t.parent)
        {
            if (t.name == name) return t;
        }
        return null;
    }

    /// <summary>Puts the object and all its descendants on the layer.</summary>
    public static void ChangeLayerRecursively(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform) child.gameObject.ChangeLayerRecursively(layer);
    }

    /// <summary>
    /// The box around the object's renderers (with recursive, its descendants' too); a UI object
    /// without renderers gives its rect, any other a box of no size at its position.
    /// </summary>
    public static Bounds GetBounds(this GameObject go, bool recursive)
    {
        var renderers = recursive ? go.GetComponentsInChildren<Renderer>() : go.GetComponents<Renderer>();
        var rect = go.transform as RectTransform;
        if (renderers.Length == 0 && rect != null)
        {
            var size = Vector3.Scale(rect.sizeDelta, rect.lossyScale);
            return new Bounds(rect.position + new Vector3((0.5f - rect.pivot.x) * size.x, (0.5f - rect.pivot.y) * size.y, 0f), size);
        }
        if (renderers.Length == 0) return new Bounds(go.transform.position, Vector3.zero);
        var bounds = renderers[0].bounds;
        foreach (var renderer in renderers) bounds.Encapsulate(renderer.bounds);
        return bounds;
    }

    /// <summary>Shuffles the array in place with the game's random numbers.</summary>
    public static void Shuffle<T>(this T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            var tmp = array[i];
            array[i] = array[j];
            array[j] = tmp;
        }
    }
}
