/*
 * Attached to a tile prefab to name a different tile that spawns in its place, resolving that tile
 * from the board's provider once and caching it. GetMaxInBoardTiles returns 0 here, so a source
 * with this base class adds nothing to a configuration's board cap unless a subclass overrides it.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using UnityEngine;

namespace Pelmelio.Core.Controller
{
    public class SpawnTilesBoardControllerBehaviour : MonoBehaviour
    {
        public TileType tileTypeToSpawn;
        public TileColorType tileColorToSpawn;

        [HideInInspector]
        public DefaultTile cachedTile;

        public virtual DefaultTile GetSpawnTile()
        {
            if (cachedTile == null)
            {
                cachedTile = Match3BoardGameLogic.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(tileTypeToSpawn, tileColorToSpawn);
            }

            return cachedTile;
        }

        public virtual int GetMaxInBoardTiles()
        {
            return 0;
        }
    }
}
