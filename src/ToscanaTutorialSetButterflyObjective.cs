/*
 * Tutorial step that aims the board's airplane objective tile at a chosen cell. It takes the first
 * SPECIAL_AIRPLANE tile from the current board of the Match3BoardGameLogic singleton. If that tile
 * is a TC_ObjectiveDestroyerTile, it writes rowToGo and colToGo into its CustomObjectiveToGo, or
 * (-1, -1) when the tile-type check fails. Every early exit logs an error and still calls _onDone,
 * so the tutorial sequence keeps moving.
 */
using Pelmelio.Core;
using UnityEngine;

public class ToscanaTutorialSetButterflyObjective : ToscanaTutorialBase
{
    public int rowToGo;

    public int colToGo;

    public Pelmelio.Core.Types.TileType tileTypeToGo;

    public bool checkTileTypeToGo = true;
    
    public override void Go(ToscanaTutorialManager manager, System.Action _onDone)
    {
        var destroyerTiles = Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Match3BoardGameLogic>.Instance.CurrentBoardData
            .GetTilesByTileType(Pelmelio.Core.Types.TileType.SPECIAL_AIRPLANE);
        

        if (destroyerTiles == null || destroyerTiles.Count == 0)
        {
            Debug.LogError("[ToscanaTutorialSetButterflyObjective] SPECIAL_AIRPLANE tile not found");
            _onDone.SafeInvoke();
            return;
        }

        // Only the first match is used; any further airplane tiles are ignored, and a tile of
        // another class makes the cast null.
        TC_ObjectiveDestroyerTile ot = destroyerTiles[0] as TC_ObjectiveDestroyerTile;
        if (ot == null)
        {
            Debug.LogError("[ToscanaTutorialSetButterflyObjective] SPECIAL_AIRPLANE tile not found");
            _onDone.SafeInvoke();
            return;
        }

        // The indexer takes the row first, then the column.
        var boardpiece = Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Match3BoardGameLogic>.Instance.CurrentBoardData[rowToGo, colToGo];
        if (boardpiece == null)
        {
            Debug.LogError("[ToscanaTutorialSetButterflyObjective] Target board piece null");
            _onDone.SafeInvoke();
            return;
        }
        
        bool objFound = true;
        // With the check off, any non-null piece is accepted, even one holding no tile.
        if (checkTileTypeToGo)
        {
            if (boardpiece.Tile == null || boardpiece.Tile.TileType != tileTypeToGo)
            {
                objFound = false;
            }
        }

        if (objFound)
        {
            ot.CustomObjectiveToGo = new Pelmelio.Core.Data.BoardCoord(rowToGo, colToGo);
        }
        else
        {
            // This overwrites any target set earlier instead of leaving it in place.
            ot.CustomObjectiveToGo = new Pelmelio.Core.Data.BoardCoord(-1, -1);   
        }        
        
        _onDone.SafeInvoke();
    }
}
