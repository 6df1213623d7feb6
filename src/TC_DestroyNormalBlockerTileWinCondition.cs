/*
 * Destroy-tile condition whose objective-destroyer effects target only normal blocker tiles,
 * whether or not the condition is completed.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;

public class TC_DestroyNormalBlockerTileWinCondition : TC_DestroyTileWinCondition
{
    public override bool IsCandidateToSpawnObjectiveDestroyerEffect(DefaultTile _inBoardTile)
    {
        return (_inBoardTile.TileType == TileType.NORMAL_TILE_BLOCKER);
    }
}
