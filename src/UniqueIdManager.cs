using System;
using UnityEngine;

/// <summary>
/// The scene's objects that assets refer to by id (fields marked SceneComponentRef): ids[i] names
/// objects[i].
/// </summary>
public class UniqueIdManager : SceneSingleton<UniqueIdManager>
{
    public string[] ids = new string[0];
    public Transform[] objects = new Transform[0];

    /// <summary>The object with that id; null when the scene has none.</summary>
    public Transform this[string _id]
    {
        get
        {
            var idx = Array.IndexOf(ids, _id);
            return idx >= 0 ? objects[idx] : null;
        }
    }
}
