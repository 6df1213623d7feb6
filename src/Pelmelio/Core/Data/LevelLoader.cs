/*
 * Produces a board object by deserializing the assigned text asset, or else the level path. It
 * falls back to the LevelManager's current chapter and level when neither is set or when
 * deserialization returns null.
 */
using Pelmelio.Core.Utils;
using Pelmelio.Serialization;
using UnityEngine;

namespace Pelmelio.Core.Data
{
    public class LevelLoader : MonoBehaviour
    {
        [Header("Loading serialized parameters")]
        public string levelPath;
        public TextAsset levelAsset;

        public virtual GameObject LoadLevel()
        {
            GameObject board = null;
            // The asset wins over levelPath when both are set and its text is non-empty.
            if (levelAsset != null && !string.IsNullOrEmpty(levelAsset.text))
            {
                board = LevelGameObjectSerializer.DeserializeLevelDataOrBoardDataToGameObjectFromStringText(levelAsset.text);
            }
            else if (!string.IsNullOrEmpty(levelPath))
            {
                board = LevelGameObjectSerializer.DeserializeLevelDataOrBoardDataToGameObjectFromPath(levelPath);
            }
            
            if (board == null)
            {
                board = LevelManager.Instance.LoadCurrentLevel();
            }

            return board;
        }
    }
}
