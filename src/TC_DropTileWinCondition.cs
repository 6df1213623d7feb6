using System.Collections.Generic;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;

public class TC_DropTileWinCondition : DropTileWinCondition
{
    private List<BoardCoord> spawnersCoords = null;

    public override void InitComponent()
    {
        base.InitComponent();
        ConfigureDestroyNumber();
    }

    public override void ConfigureDestroyNumber()
    {
        MinDrops = GetTweaksDestroyNumber((int)MinDrops);
    }

    public override string GetLevelType(AbstractLoseCondition loseConditions)
    {
        return "Drop";
    }

    public override bool IsCandidateToSpawnObjectiveDestroyerEffect(DefaultTile _inBoardTile)
    {
        bool isCandidate = false;

        // Get the tiles that can be dropped
        List<DefaultTile> existingTiles = GetExistingTiles();

        foreach (DefaultTile t in existingTiles)
        {
            if (t.BoardPiece == null) continue;

            // Check if the board piece we are evaluating is somewhere above a valid starting point
            if (t.BoardPiece.BoardPosition.row < _inBoardTile.BoardPiece.BoardPosition.row)
            {
                // If the tiles to drop is in the same column
                if (t.BoardPiece.BoardPosition.col == _inBoardTile.BoardPiece.BoardPosition.col)
                {
                    // Then check if this board piece can fall down the column until reaching the valid tile
                    Match3BoardPiece boardElement = _inBoardTile.BoardPiece.Top;
                    while (boardElement != null && boardElement != t.BoardPiece) // condition to stop when there is nothing above or reach the tile to drop
                    {
                        TC_DefaultTile defaultTile = boardElement.Tile as TC_DefaultTile;
                        if (defaultTile == null || !defaultTile.MoveEnabled)
                        {
                            break;
                        }

                        boardElement = boardElement.Top;
                    }

                    isCandidate = (boardElement == t.BoardPiece);
                    if (isCandidate) break;
                }
            }
        }

        if (!isCandidate && existingTiles.Count == 0)
        {
            // If there are no collectibles left to deliver, use the columns of the spawners that can spawn them
            List<BoardCoord> lstCoords = GetSpawnersCoords();
            foreach (BoardCoord coordItem in lstCoords)
            {
                if (coordItem.col == _inBoardTile.BoardPiece.BoardPosition.col)
                {
                    isCandidate = true;
                    break;
                }
            }
        }

        return isCandidate;
    }

    private List<DefaultTile> GetExistingTiles()
    {
        return Match3BoardGameLogic.Instance.CurrentBoardData.GetTilesByTileType(TileType.RESCUE_1);

    }

    private List<BoardCoord> GetSpawnersCoords()
    {
        if(spawnersCoords == null)
        {
            spawnersCoords = new List<BoardCoord>();
            List<TileSpawnerBehaviour> lstPairs = Match3BoardGameLogic.Instance.CurrentBoardData.Spawners;
            if (lstPairs != null)
            {
                if (lstPairs.Count > 0)
                {
                    for (int i = 0; i < lstPairs.Count; i++)
                    {
                        TileSpawnerBehaviour p = lstPairs[i];
                        if (p != null)
                        {
                            if (p.possibleSpecialTilesTypes.Contains(TileType.RESCUE_1))
                            {
                                // p.BoardPiece.Tile is null here, just use coordinates for validation
                                spawnersCoords.Add(lstPairs[i].BoardPiece.BoardPosition);
                            }
                        }
                    }
                }
            }
        }

        return spawnersCoords;
    }
}
