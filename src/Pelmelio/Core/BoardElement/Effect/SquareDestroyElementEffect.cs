/*
 * Destroys a square block centred on the triggering element. GetAffectedElements collects every
 * piece within affectedRatio rows and columns, and GetNeighboursElements gathers those pieces'
 * links that fall outside the block, for the shockwave.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
    public class SquareDestroyElementEffect : BaseDestroyElementEffect
    {
        protected override void GetNeighboursElements()
        {
            // This runs over AffectedElements, so GetAffectedElements must have filled it first.
            foreach (Match3BoardElement affectedElement in AffectedElements)
            {
                Match3BoardPiece affectedPiece = affectedElement as Match3BoardPiece;

                foreach (var link in affectedPiece.links)
                {
                    if (link != null && !AffectedElements.Contains(link) &&
                        !NeigbourElements.Contains(link) &&
                        link != BoardElement)
                    {
                        NeigbourElements.Add(link);
                    }
                }
            }
        }

        public override void GetAffectedElements()
        {
            if (BoardElement != null && BoardElement.Board != null)
            {
                BoardCoord positionCoord = BoardElement.BoardPosition;

                int centerCol = positionCoord.col;
                int centerRow = positionCoord.row;

                // Here affectedRatio is the distance from the centre, not counting the centre, so
                // a ratio of 1 gives a 3×3 block. At corner (0, 0) only the 2×2 part that lies on
                // the board remains, up to four pieces.
                int affected = affectedRatio;

                for (int i = -affected; i <= affected; i++)
                {
                    int col = centerCol + i;
                    if (col >= 0 && col < BoardElement.Board.NumColumns)
                    {
                        for (int j = -affected; j <= affected; j++)
                        {
                            int row = centerRow + j;
                            // Rows are bounded by BottomRow inclusive, while columns use
                            // NumColumns exclusive.
                            if (row >= 0 && row <= BoardElement.Board.BottomRow)
                            {
                                Match3BoardPiece table = BoardElement.Board[row, col];
                                if (table != null)
                                {
                                    AffectedElements.Add(table);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
