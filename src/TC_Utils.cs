/*
 * Collects the board pieces in a square around an element, cutting the four corners and skipping
 * positions that are off the board or empty. Pieces are grouped under the larger of their row and
 * column offsets.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TC_Utils
{
    /// <summary>
    /// Returns the affected tiles organized by distance with respect to the center of the ratio, excluding the corners
    /// </summary>
    /// <param name="affectedRatio">Affected ratio.</param>
    public static Dictionary<int, List<Match3BoardPiece>> GetAffectedElementsInRatio(Match3BoardElement BoardElement, int affectedRatio)
    {

        Dictionary<int, List<Match3BoardPiece>> affectedTilesInRatio = new Dictionary<int, List<Match3BoardPiece>>();
        // A null element, or one with no board, yields an empty dictionary.
        if (BoardElement != null && BoardElement.Board != null)
        {
            BoardCoord boardPosition = BoardElement.BoardPosition;
            int col = boardPosition.col;
            int row = boardPosition.row;
            int explosionRatio = affectedRatio;
            int rowDistance;
            int colDistance;
            for (int colOffset = -explosionRatio; colOffset <= explosionRatio; colOffset++)
            {
                int newCol = col + (colOffset);
                // Columns are bounded by NumColumns exclusive, while rows below use BottomRow as
                // an inclusive last index.
                if (newCol >= 0 && newCol < (BoardElement.Board.NumColumns))
                {
                    for (int rowOffset = -explosionRatio; rowOffset <= explosionRatio; rowOffset++)
                    {
                        rowDistance = Math.Abs(rowOffset);
                        colDistance = Math.Abs(colOffset);
                        // Only cells where both offsets equal the ratio in size are skipped, which
                        // are the four corners. Ratio 2 tests a 5×5 square and keeps 21 positions.
                        // Ratio 0 skips the centre itself (0 equals 0) and returns nothing.
                        if (rowDistance == colDistance && Math.Abs(colOffset) == Math.Abs(explosionRatio)) continue;//Excluded corners

                        int newRow = row + rowOffset;
                        if (newRow >= 0 && newRow <= (BoardElement.Board.BottomRow))
                        {
                            Match3BoardPiece boardPiece = BoardElement.Board[newRow, newCol];
                            if (boardPiece != null)
                            {
                                // Keys are Chebyshev distances, so ring 1 holds up to 8 pieces and
                                // ring 2 up to 12 once the corners are gone.
                                int maximunDistance = Math.Max(rowDistance, colDistance);
                                List<Match3BoardPiece> distanceCategoryRow;
                                if (!affectedTilesInRatio.ContainsKey(maximunDistance))
                                {
                                    distanceCategoryRow = new List<Match3BoardPiece>();
                                    affectedTilesInRatio.Add(maximunDistance, distanceCategoryRow);
                                }
                                else
                                {
                                    distanceCategoryRow = affectedTilesInRatio[maximunDistance];
                                }
                                distanceCategoryRow.Add(boardPiece);
                            }
                        }
                    }
                }
            }
        }
        return affectedTilesInRatio;
    }
}
