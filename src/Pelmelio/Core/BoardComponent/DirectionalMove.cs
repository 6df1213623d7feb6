/*
 * Decides where a falling tile moves next on a board whose gravity can point in any of four
 * directions. CheckMovement first tries a straight move toward the cell chosen by GetTarget, then
 * the bottom-right and bottom-left diagonals, and stops the tile when none is possible. GetTarget
 * calls a per-direction finder that starts from the neighbouring cell. When side moves are
 * disabled, the finder scans the rest of the row or column toward the board edge to decide whether
 * to keep that cell. Small static helpers let one loop run toward either end of a row or column.
 */
using Pelmelio.Core.BoardElement;
using UnityEngine;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Types;
using Pelmelio.Core.Events;


namespace Pelmelio.Core.BoardComponent
{
    public class DirectionalMove: Move
    {
        protected override void CheckMovement ()
        {
            if (CanFall ())
            {
                Match3BoardPiece target = GetTarget();
                MoveTile(target, true, false, false);
            }
            else if (CanRightFall ())
            {
                Match3BoardPiece target = tile.BoardPiece.BottomRight;
                MoveTile(target, true, false, true);
            }
            else if (CanLeftFall ())
            {
                Match3BoardPiece target = tile.BoardPiece.BottomLeft;
                MoveTile(target, true, false, true); 
            }
            else
            {
                // No straight or diagonal move is available, so the tile's speed is set to zero.
                MoveVel = 0;
            }
        }

        /// <summary>
        /// In these helpers, up means stepping toward index 0: the loop then runs down to 0 and
        /// ignores limit; otherwise it runs up to limit.
        /// </summary>
        bool GetLimitVertical (int i, bool up, int limit)
        {
            return up?i >= 0 : i <= limit;
        }
        static void IncrementI (ref int i, bool up)
        {
            i = up? i - 1 : i + 1;
        }
        static void DecrementI (ref int i, bool up)
        {
            i = up? i + 1 : i - 1;
        }
        /// <summary>
        /// Inclusive bound for walking back from the edge toward the tile's own position, so the
        /// tile's own cell is tested last.
        /// </summary>
        static bool CheckLimit (int currentRow, int i, bool up)
        {
            return up? i <= currentRow : i >= currentRow;
        }
        static int GetIterator (int currentRow, int currentCol, int offset, bool vertical)
        {
            return vertical? currentRow + offset : currentCol + offset;
        }
        /// <summary>
        /// Scans from the cell next to the tile out to the edge and records whether any cell holds
        /// a tile. It also records whether any cell is an open slot: no tile, not IsEmpty, and
        /// accepting falling tiles. Null cells are skipped. With vertical true it walks a column;
        /// otherwise it walks a row.
        /// </summary>
        void GetTargetVerticalIteration(int currentRow, int currentCol, ref bool tileFound, ref bool huecoFound, int offset, int limit, bool up, bool vertical)
        {
            int i = GetIterator(currentRow, currentCol, offset, vertical);
            while(GetLimitVertical(i, up,  limit))
            {
                Match3BoardPiece element = tile.Board[i, currentCol];
                if(!vertical)
                {
                    element = tile.Board [currentRow, i];
                }
                if(element != null)
                {
                    if(element.Tile != null)
                    {
                        tileFound = true;
                    }
                    if(element.Tile == null && !element.IsEmpty && element.AllowTileFalling )
                    {
                        huecoFound = true;
                    }
                        
                }
                IncrementI(ref i, up);
            }
        }
        /// <summary>
        /// Runs only when the scan found neither tiles nor open slots. It walks back from the edge
        /// and takes the first open slot. A cell that blocks falling or holds a tile ends the walk
        /// and leaves target as it was.
        /// </summary>
        void SelectVerticalTarget(ref Match3BoardPiece target, int currentRow, int currentCol, bool tileFound, bool huecoFound, int offset, int limit, bool up)
        {
            if(!tileFound && !huecoFound)
            {
                for (int i = limit; CheckLimit(currentRow, i, up); DecrementI(ref i, up))
                {
                    Match3BoardPiece piece = tile.Board [i, currentCol];
                    bool searchOption = 
                        piece != null &&
                        piece.Tile == null &&
                        !piece.IsEmpty &&
                        piece.AllowTileFalling;
                    if (searchOption)
                    {
                        target = piece;
                        break;
                    }else if(piece != null && (!piece.AllowTileFalling || piece.Tile != null)){
                        break;
                    }
                }
            }
        }
        protected virtual Match3BoardPiece GetTarget()
        {
            // Directions outside the four handled cases fall back to the Bottom neighbour.
            TileMoveDirection gravity = tile.BoardPiece.GravityDirection;
            Match3BoardPiece target = tile.BoardPiece.Bottom;
            switch (gravity)
            {
                case TileMoveDirection.Bottom:
                    return GetBottomTarget();
                case TileMoveDirection.Left:
                    return GetLeftTarget();
                case TileMoveDirection.Right:
                    return GetRightTarget();
                case TileMoveDirection.Top:
                    return GetTopTarget();
                default:
                    return target;
            }
        }
        void GetVerticalTarget(ref Match3BoardPiece target, int offset, int limit, bool up )
        {
            int currentRow = tile.BoardPiece.BoardPosition.row;
            int currentCol = tile.BoardPiece.BoardPosition.col;
            target = up? tile.BoardPiece.Top : tile.BoardPiece.Bottom;
            // With side moves enabled, the neighbour is kept without any scan.
            if(Singleton<Match3BoardGameLogic>.Instance.BoardPieceSideMovesEnabled)
            {
                target = up? tile.BoardPiece.Top : tile.BoardPiece.Bottom;
            }
            else
            {
                bool tileFound = false;
                bool huecoFound = false;
                // Example: a tile on row 3 with BottomRow 7 and gravity Bottom scans rows 4 to 7.
                // If row 5 holds a tile, the selection step is skipped and the target stays the
                // row 4 neighbour.
                GetTargetVerticalIteration(currentRow, currentCol, ref tileFound, ref huecoFound, offset, limit, up, true);
                SelectVerticalTarget(ref target, currentRow, currentCol, tileFound, huecoFound, offset, limit, up);
            }
        }
        void GetHorizontalTarget(ref Match3BoardPiece target, int offset, int limit, bool left )
        {
            int currentRow = tile.BoardPiece.BoardPosition.row;
            int currentCol = tile.BoardPiece.BoardPosition.col;
            target = left? tile.BoardPiece.Left : tile.BoardPiece.Right;
            if(Singleton<Match3BoardGameLogic>.Instance.BoardPieceSideMovesEnabled)
            {
                target = left? tile.BoardPiece.Left : tile.BoardPiece.Right;
            }
            else
            {
                bool tileFound = false;
                bool huecoFound = false;
                // Row version of the same scan: left walks from currentCol - 1 to column 0, and
                // right walks from currentCol + 1 to the limit column.
                for (int i = currentCol + offset; GetLimitVertical(i, left, limit); IncrementI(ref i, left))
                {
                    Match3BoardPiece element = tile.Board [currentRow, i];
                    if(element != null)
                    {
                        if(element.Tile != null)
                        {
                            tileFound = true;
                        }
                        if(element.Tile == null && !element.IsEmpty && element.AllowTileFalling )
                        {
                            huecoFound = true;
                        }
                    }
                }
                // Same walk-back selection as SelectVerticalTarget, applied along the row.
                if(!tileFound && !huecoFound)
                {
                    for (int i = limit; CheckLimit(currentCol, i, left); DecrementI(ref i, left))
                    {
                        Match3BoardPiece piece = tile.Board [currentRow, i];
                        bool searchOption = 
                            piece != null &&
                            piece.Tile == null &&
                            !piece.IsEmpty &&
                            piece.AllowTileFalling;
                        if (searchOption)
                        {
                            target = piece;
                            break;
                        }else if(piece != null && (!piece.AllowTileFalling || piece.Tile != null)){
                            break;
                        }
                    }
                }
            }
        }
        protected virtual Match3BoardPiece GetLeftTarget()
        {
            Match3BoardPiece target = tile.BoardPiece.Left;
            // Offset -1 starts beside the tile, and the scan heads to column 0.
            GetHorizontalTarget(ref target, -1, 0, true );
            return target;
        }

        protected virtual Match3BoardPiece GetRightTarget()
        {
            Match3BoardPiece target = tile.BoardPiece.Right;
            // Scans from the next column to the last column.
            GetHorizontalTarget(ref target, 1, tile.Board.NumColumns - 1, false );
            return target;
        }

        protected override Match3BoardPiece GetBottomTarget()
        {
            Match3BoardPiece target = tile.BoardPiece.Bottom;
            GetVerticalTarget(ref target, 1, tile.Board.BottomRow, false );
            return target;
        }

        protected virtual Match3BoardPiece GetTopTarget()
        {
            Match3BoardPiece target = tile.BoardPiece.Top;
            // Scans upward from the row above the tile to row 0; the limit of 0 only matters for
            // the walk back.
            GetVerticalTarget(ref target, -1, 0, true );
            return target;
        }

        protected override bool CanFall ()
        {
            Match3BoardPiece bottom = GetTarget();
            // A straight move needs a movable tile on this piece and a target cell that exists, is
            // vacant and accepts falling tiles. Neither cell may be locked, and the tile must not
            // be mid-switch.
            bool canFall = tile.BoardPiece != null
                      && tile.BoardPiece.Tile != null
                      && tile.BoardPiece.Tile.MoveEnabled
                      && bottom != null
                      && bottom.Tile == null
                      && bottom.AllowTileFalling
                      && !tile.BoardPiece.IsLocked 
                      && !bottom.IsLocked
                      && !tile.IsTileSwitching;
            return canFall;
        }
    }
}
