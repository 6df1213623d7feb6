/*
 * Looks up board-piece, tile and power-up prefabs in serialized prefab arrays, one set per kind of
 * level content. BoardPieceSet turns a scene piece back into a prefab id by name, with a fallback
 * to component type name. PowerUpsSet is fetched lazily through DataController and indexes its
 * prefabs by enum value. TileSet finds a tile prefab by type, and also by color when a color is
 * given. The remaining sets only add a distinct serializable type over BaseSet.
 */
using System.Linq;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Data
{
    #region Config Sets
    [System.Serializable]
    public class BoardPieceSet : BaseSet
    {
        /// <summary>
        /// Returns null when there are no prefabs or the object has no Match3BoardPiece, and also
        /// when neither matching pass finds anything.
        /// </summary>
        public override string GetPrefabId(GameObject gameObject)
        {
            string resultId = null;
            
            if (this.prefabs == null || this.prefabs.Length == 0)
            {
                return null;
            }

            Match3BoardPiece boardPiece = gameObject.GetComponent<Match3BoardPiece>();
            if (boardPiece == null)
            {
                return null;
            }

            // The first pass is a substring test against prefab names, taken in array order, so
            // the first prefab whose name appears inside UnformattedName wins. For example "Wall"
            // would match "WallCorner" if it came earlier in the array.
            string idToSearch = boardPiece.UnformattedName;
            Transform prefab = this.prefabs.FirstOrDefault(t => t != null && idToSearch.Contains(t.gameObject.name));
            if (prefab != null)
            {
                resultId = prefab.gameObject.name;
            }
            else
            {
                // The fallback compares the class name of the first MonoBehaviour on each side. It
                // returns the matched prefab's name, the same kind of id as the first pass.
                idToSearch = gameObject.GetComponent<MonoBehaviour>().GetType().Name;
                prefab = this.prefabs.FirstOrDefault(t => t != null && t.GetComponent<MonoBehaviour>() != null && t.GetComponent<MonoBehaviour>().GetType().Name == idToSearch);
                if (prefab != null)
                {
                    resultId = prefab.gameObject.name;
                }
            }
            
            return resultId;
        }
    }
    [System.Serializable]
    public class BorderSet : BaseSet
    {
    }
    [System.Serializable]
    public class LoseConditionSet : BaseSet
    {
    }
    [System.Serializable]
    public class MatchRuleSet : BaseSet
    {
    }

    [System.Serializable]
    public class PowerUpSet : BaseSet
    {
    }

    [System.Serializable]
    public class PowerUpsSet : BaseSet
    {
        private static PowerUpsSet instance;

        /// <summary>
        /// Loaded from DataController on first access under the "TC_PowerUpsSet" key and cached for
        /// later calls. The load is repeated only while the result is still null.
        /// </summary>
        public static PowerUpsSet Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = DataController.GetConfigSet<PowerUpsSet>("TC_PowerUpsSet");
                }

                return instance;
            }
        }

        /// <summary>
        /// The enum's integer value is used directly as the array index, so prefabs must be ordered
        /// to follow PowerupType. A value past the end of the array throws.
        /// </summary>
        public AbstractPowerUp GetPrefabByPowerUpType(PowerupType powerUpType)
        {
            return prefabs[(int)powerUpType].GetComponent<AbstractPowerUp>();
        }
    }

    [System.Serializable]
    public class TileSet : BaseSet
    {
        /// <summary>
        /// TileColorType.None means any color, so the first prefab of the given type is returned.
        /// Otherwise both type and color must match. The result is null when the array is empty or
        /// nothing matches.
        /// </summary>
        public DefaultTile GetPrefabByTypeAndColor(TileType tileType, TileColorType color)
        {
            if (prefabs == null || prefabs.Length == 0)
            {
                return null;
            }

            Transform prefab = null;
            if (color == TileColorType.None)
            {
                prefab = prefabs.FirstOrDefault(t => t != null && t.GetComponent<DefaultTile>().TileType==tileType);
            }
            else
            {
                prefab = prefabs.FirstOrDefault(t => t != null && t.GetComponent<DefaultTile>().TileType==tileType && t.GetComponent<DefaultTile>().TileColor==color);
            }
            
            if (prefab == null)
            {
                return null;
            }
            
            return prefab.GetComponent<DefaultTile>();
        }
    }

    [System.Serializable]
    public class WinConditionSet : BaseSet
    {
    }
    #endregion Config Sets
}
