/*
 * Finds a 2x2 block of tiles inside a group of normal tiles and, as a combo, builds the
 * specialTileForSquare tile. CheckTileSquare tries every tile as a corner and every one of four
 * quadrants around it through CheckSquareFromBoardPiece. That method looks up the horizontal,
 * diagonal and vertical neighbours on the board and requires all three to be in the group.
 * GetBoardPieceDefaultForAction chooses where the special spawns: the last tile's piece first,
 * then a normal tile on a plain, unowned piece in the rightmost column, and otherwise the base
 * class choice.
 */
using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Utils.Extensions;
using UnityEngine;

namespace Pelmelio.Core.Finder
{
    public class MatchRuleSquare : MatchRuleComboBase
    {
        [SerializeField]
        public TileType specialTileForSquare;

        public override bool RuleCompleted(ref List<DefaultTile> tilesList)
        {
            // The last clause rejects a group that the row check and the column check both report
            // as a single line.
            return CheckRuleEnabled() && tilesList.Count >= MinTiles && AreNormalTiles(tilesList) && CheckTileSquare(tilesList) && !(IsInSameRow(tilesList) && IsInSameColumn(tilesList));
        }

        private bool CheckTileSquare(List<DefaultTile> tilesList)
        {
            foreach (DefaultTile basePiece in tilesList)
            {
                // Zones are 0 left and up, 1 left and down, 2 right and up, 3 right and down.
                for (int i = 0; i < 4; i++)
                {
                    if (CheckSquareFromBoardPiece(basePiece, i, tilesList))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected override DefaultTile GetTileForCombo(List<DefaultTile> tileList)
        {
            DefaultTile tileToBuild = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(specialTileForSquare, TileColorType.None);

            return tileToBuild;
        }

        protected override Match3BoardPiece GetBoardPieceDefaultForAction(List<DefaultTile> tileList)
        {
            DefaultTile lastTile = GetLastTile(tileList);

            if (lastTile != null && lastTile.BoardPiece != null && lastTile.BoardPiece.AllowSpawnTile())
            {
                return lastTile.BoardPiece;
            }

            int lastColValue = 0;
            // If no tile qualifies below, the first tile is used.
            DefaultTile tileForCombo = tileList[0];

            foreach(DefaultTile tile in tileList)
            {
                // Only normal tiles on plain pieces with no owner are candidates.
                if (tile.BoardPiece.boardPieceType == BoardPieceType.PIECE && tile.TileType == TileType.NORMAL && tile.BoardPiece.owner == null)
                {
                    int col = tile.BoardPiece.BoardPosition.col;

                    // Since the comparison is >= and the value starts at 0, column 0 tiles
                    // qualify, and among equal columns the later tile wins. For tiles in columns
                    // 3, 4 and 4, the second column-4 tile is chosen.
                    if (col >= lastColValue)
                    {
                        lastColValue = col;
                        tileForCombo = tile;
                    }
                }
            }

            // Comprobamos que la ficha se pueda colocar
            if (!tileForCombo.BoardPiece.AllowSpawnTile())
            {
                // Si no se puede colocar, utilizamos la implementación anterior
                return base.GetBoardPieceDefaultForAction(tileList);
            }

            return tileForCombo.BoardPiece;
        }

        protected bool CheckSquareFromBoardPiece(DefaultTile checkingTile, int zone, List<DefaultTile> tilesList)
        {
            Match3BoardPiece checkingPiece = checkingTile.BoardPiece;
            BoardData boardData = checkingPiece.Board;

            DefaultTile tileH = null;
            DefaultTile tileHV = null;
            DefaultTile tileV = null;

            // El conjunto que buscamos será 3 de los 4 Tiles posibles, por eso vamos rotando y haciendo estos 4 checks posibles
            int row = checkingPiece.BoardPosition.row;
            int col = checkingPiece.BoardPosition.col;

            // A value of -1 marks a neighbour off the board. At column 0, leftIndex is -1, so
            // zones 0 and 1 find no horizontal or diagonal tile.
            int leftIndex = col - 1 >= 0 ? col - 1 : -1;
            int rightIndex = col + 1 < boardData.NumColumns ? col + 1 : -1;
            int upIndex = row - 1 >= 0 ? row - 1 : -1;
            int downIndex = row + 1 < boardData.NumRows ? row + 1 : -1;

            if (zone == 0)
            {
                if (leftIndex != -1)
                {
                    // The board is indexed row first, then column.
                    Match3BoardPiece piece = boardData[row, leftIndex];
                    // An empty cell or a piece with no tile leaves the neighbour null.
                    tileH = (piece != null) ? piece.Tile : null;
                }

                if (leftIndex != -1 && upIndex != -1)
                {
                    Match3BoardPiece piece = boardData[upIndex, leftIndex];
                    tileHV = (piece != null) ? piece.Tile : null;
                }

                if (upIndex != -1)
                {
                    Match3BoardPiece piece = boardData[upIndex, col];
                    tileV = (piece != null) ? piece.Tile : null;
                }
            }
            else if (zone == 1)
            {
                if (leftIndex != -1)
                {
                    Match3BoardPiece piece = boardData[row, leftIndex];
                    tileH = (piece != null) ? piece.Tile : null;
                }

                if (leftIndex != -1 && downIndex != -1)
                {
                    Match3BoardPiece piece = boardData[downIndex, leftIndex];
                    tileHV = (piece != null) ? piece.Tile : null;
                }

                if (downIndex != -1)
                {
                    Match3BoardPiece piece = boardData[downIndex, col];
                    tileV = (piece != null) ? piece.Tile : null;
                }
            }
            else if (zone == 2)
            {

                if (rightIndex != -1)
                {
                    Match3BoardPiece piece = boardData[row, rightIndex];
                    tileH = (piece != null) ? piece.Tile : null;
                }

                if (rightIndex != -1 && upIndex != -1)
                {
                    Match3BoardPiece piece = boardData[upIndex, rightIndex];
                    tileHV = (piece != null) ? piece.Tile : null;
                }

                if (upIndex != -1)
                {
                    Match3BoardPiece piece = boardData[upIndex, col];
                    tileV = (piece != null) ? piece.Tile : null;
                }
            }
            else if (zone == 3)
            {

                if (rightIndex != -1)
                {
                    Match3BoardPiece piece = boardData[row, rightIndex];
                    tileH = (piece != null) ? piece.Tile : null;
                }

                if (rightIndex != -1 && downIndex != -1)
                {
                    Match3BoardPiece piece = boardData[downIndex, rightIndex];
                    tileHV = (piece != null) ? piece.Tile : null;
                }

                if (downIndex != -1)
                {
                    Match3BoardPiece piece = boardData[downIndex, col];
                    tileV = (piece != null) ? piece.Tile : null;
                }
            }

            // A missing neighbour stays null, which fails the check unless the list itself holds a
            // null.
            return tilesList.Contains(tileH) && tilesList.Contains(tileHV) && tilesList.Contains(tileV);
        }
    }
}
