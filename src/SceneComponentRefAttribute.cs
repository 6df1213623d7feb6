using System;
using UnityEngine;

/// <summary>
/// Marks a string field as a reference to an object of the scene, by the id UniqueIdManager knows it
/// by; the type names the component expected there.
/// </summary>
public class SceneComponentRefAttribute : PropertyAttribute
{
    public Type componentType;

    public SceneComponentRefAttribute() : this(typeof(Transform))
    {
    }

    public SceneComponentRefAttribute(Type _type)
    {
        componentType = _type;
    }
}
