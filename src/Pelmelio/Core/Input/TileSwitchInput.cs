/*
 * Turns the end of a drag into a one-step tile move. The drag's start resolves to a tile and its
 * last selection to a board piece. The larger axis of the offset between their cells picks one of
 * four directions. The cell in that direction is read through the game logic's direction table,
 * and the input filter judges it before the gesture is raised and TryToMoveTile runs.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using UnityEngine;

namespace Pelmelio.Core.Input
{
    /// <summary>
    /// Swipe input: dragging a tile towards a neighbouring cell swaps the two tiles when the finger
    /// lifts (the way of the drag decides the neighbour). Taps go as in TileTapInput. The input
    /// filter (the tutorials) sees every swipe first.
    /// </summary>
    public class TileSwitchInput : TileTapInput
    {
        public TileMoveDirection LastDragMoveDirection { get; private set; } = TileMoveDirection.Count;

        public override void OnDragGesture(DragGesture eventData)
        {
            // Only the Ended phase acts, so each drag moves at most once, on release; a positive
            // dragLock drops the swipe.
            if (dragLock > 0 || eventData.Phase != ContinuousGesturePhase.Ended)
            {
                return;
            }
            DefaultTile tile = GetTile(eventData.StartSelection);
            Match3BoardPiece targetPiece = GetBoardPiece(eventData.Selection);
            if (tile == null || tile.BoardPiece == null || targetPiece == null || targetPiece == tile.BoardPiece)
            {
                return;
            }

            BoardCoord offset = targetPiece.BoardPosition - tile.BoardPiece.BoardPosition;
            TileMoveDirection direction;
            // Ties favour the vertical axis: an offset of row -2, col 2 gives Top, while row 1,
            // col -3 gives Left.
            if (Mathf.Abs(offset.row) >= Mathf.Abs(offset.col))
            {
                direction = offset.row < 0 ? TileMoveDirection.Top : TileMoveDirection.Bottom;
            }
            else
            {
                direction = offset.col < 0 ? TileMoveDirection.Left : TileMoveDirection.Right;
            }

            BoardCoord neighbourCoord = tile.BoardPiece.BoardPosition;
            neighbourCoord.OffsetBy(boardGameLogic.tilesMoveDirections[(int)direction]);
            Match3BoardPiece neighbour = boardGameLogic.CurrentBoardData[neighbourCoord];
            // The filter sees the neighbour's tile, or null when that cell has no piece; a false
            // answer drops the swipe before anything is raised.
            if (InputFilter != null && !InputFilter(tile, neighbour != null ? neighbour.Tile : null, direction))
            {
                return;
            }

            LastDragMoveDirection = direction;
            RaiseOnGestureRecognized(this);
            boardGameLogic.TryToMoveTile(tile, direction);
        }

        private static DefaultTile GetTile(GameObject selection)
        {
            if (selection == null)
            {
                return null;
            }
            DefaultTile tile = selection.GetComponent<DefaultTile>();
            // A hit may land on a child of the tile's object, so its parent is checked too, but
            // only one level up.
            if (tile == null && selection.transform.parent != null)
            {
                tile = selection.transform.parent.GetComponent<DefaultTile>();
            }
            return tile;
        }

        private static Match3BoardPiece GetBoardPiece(GameObject selection)
        {
            if (selection == null)
            {
                return null;
            }
            Match3BoardPiece piece = selection.GetComponent<Match3BoardPiece>();
            if (piece != null)
            {
                return piece;
            }
            DefaultTile tile = GetTile(selection);
            return tile != null ? tile.BoardPiece : null;
        }
    }
}
