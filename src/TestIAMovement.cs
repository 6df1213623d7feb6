/*
 * Replays a list of moves set in the Inspector when the Y key is pressed, handing each tile and
 * direction to the game logic's TryToMoveTile in list order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Pelmelio.Core;
using Pelmelio.Core.Types;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;

/// <summary>
/// Serializable so Unity can show and store the move list on the component.
/// </summary>
[Serializable]
public class IAMovementType
{
    public Vector2 tileToMove;
    public TileMoveDirection direction;
}
public class TestIAMovement : MonoBehaviour
{
    public List<IAMovementType> movementsToExecute;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Y))
        {
            ExecuteMoves();
        }
    }

    private void ExecuteMoves()
    {
        if (movementsToExecute != null)
        {
            foreach (IAMovementType iMovement in movementsToExecute)
            {
                // Coordinates are cast to int, which truncates, so (2.7, 1.9) addresses cell 2, 1;
                // all moves are issued one after another in the same frame.
                DefaultTile tile = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData[(int)iMovement.tileToMove.x, (int)iMovement.tileToMove.y].Tile;
                Singleton<Match3BoardGameLogic>.Instance.TryToMoveTile(tile, iMovement.direction);
            }
        }

    }

    /// <summary>
    /// Returns the neighbouring piece in the given direction, or null for any direction not in the
    /// switch; origin must not be null.
    /// </summary>
    protected Match3BoardPiece GetBoardPieceInDirection(Match3BoardPiece origin, TileMoveDirection direction)
    {
        Match3BoardPiece nextBoardPiece = null;

        switch (direction)
        {
            case TileMoveDirection.Bottom:
                nextBoardPiece = origin.Bottom;
                break;
            case TileMoveDirection.Left:
                nextBoardPiece = origin.Left;
                break;
            case TileMoveDirection.Right:
                nextBoardPiece = origin.Right;
                break;
            case TileMoveDirection.Top:
                nextBoardPiece = origin.Top;
                break;
            default:
                break;
        }

        return nextBoardPiece;
    }

}
