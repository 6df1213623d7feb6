/*
 * Counts matching prefab tiles when they are detached from the board instead of destroyed. The
 * destroy handler is emptied so no tile is counted twice. Unlike the parent, it raises no per-tile
 * update.
 */
using Pelmelio.Core.BoardElement;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
    public class RemoveTilePrefabWinCondition : DestroyTilePrefabWinCondition
    {
        protected override void HandleOnTileDetached(Match3BoardPiece piece, DefaultTile tile)
        {
            base.HandleOnTileDetached(piece, tile);

            if (IsCorrectTile(tile))
            {
                CurrentTiles++;
                Debug.Log("[DestroyTileWinCondition] CurrentTiles: " + CurrentTiles);
                CheckWin();
            }
        }

        protected override void HandleOnTileDestroyed(Match3BoardElement tile)
        {
        }

        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
        }
    }
}
