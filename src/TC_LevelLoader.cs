/*
 * Loads the level whose resource path is stored on the blackboard as a text asset, then
 * deserializes its text into a level GameObject.
 */
using Pelmelio.Core.Data;
using Pelmelio.Serialization.Logic;
using ToscanaCore.CommercialConfiguration;
using UnityEngine;

public class TC_LevelLoader : LevelLoader
{
    public TC_LevelLoader()
    {
    }

    override public GameObject LoadLevel()
    {
        return GetCurrentLevel();
    }

    private GameObject GetCurrentLevel()
    {
        string pathLevel = ToscanaBlackboard.Instance.PathForNextLevel;
        // Resources.Load returns null for a path with no asset, and then level.text throws.
        TextAsset level = Resources.Load<TextAsset>(pathLevel);
        return Pelmelio.Serialization.LevelGameObjectSerializer.DeserializeLevelDataToGameObjectFromStringText(level.text);
    }

}
