/*
 * Destroy-tile condition whose effects target wine bottle tiles, while its condition tile is a
 * wine box tile fetched once from the board data provider. The fetched tile is renamed, parented
 * here, deactivated and moved far from its parent.
 */
using UnityEngine;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;

public class TC_DestroyWineBoxTileWinCondition : TC_DestroyTileWinCondition
{
    public override bool IsCandidateToSpawnObjectiveDestroyerEffect(DefaultTile _inBoardTile)
    {
        return _inBoardTile.TileType == TileType.WINE_BOTTLE;
    }

    public override Match3BoardElement GetConditionTile()
    {
        if (cachedTile == null)
        {
            var provider = GetComponentInParent<BoardDataProvider>();
            // Falls back to the current board's provider when no BoardDataProvider sits above this
            // object.
            if (provider == null) provider = Match3BoardGameLogic.Instance.CurrentBoardData.Provider;
            cachedTile = provider.GetTile<DefaultTile>(TileType.WINE_BOX, TileColorType.None);

            if (cachedTile != null)
            {
                cachedTile.name = "TileWinCondition";
                cachedTile.transform.parent = transform;

                cachedTile.gameObject.SetActive(false);
                // The parent here is this condition's own transform, which is moved to the world
                // origin. The tile then sits at (1000, 1000, 1000) relative to it.
                cachedTile.transform.parent.position = Vector3.zero;

                cachedTile.transform.localPosition = Vector3.zero + new Vector3(1000, 1000, 1000);
            }
            else Debug.LogError("Error trying instantiate Condition Tile");
        }

        return cachedTile;
    }
}
