using System;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;

/// <summary>
/// A cell honey can cover. A honey tile's blast puts honey on the cells around it; the next tile
/// destroyed on a covered cell clears the honey, which the honey goal counts.
/// </summary>
public class TC_HoneyBoardPiece : TC_DefaultBoardPiece
{
    public enum HoneyBoardPieceState
    {
        Normal,
        Honey
    }

    public static event Action<TC_HoneyBoardPiece> OnAnyHoneyHit;

    public HoneyBoardPieceState currentState = HoneyBoardPieceState.Normal;

    /// <summary>Covers the cell with honey (true) or clears it (false, counted as a honey hit).</summary>
    public void SetState(bool honey)
    {
        if (honey == (currentState == HoneyBoardPieceState.Honey))
        {
            return;
        }
        currentState = honey ? HoneyBoardPieceState.Honey : HoneyBoardPieceState.Normal;
        TC_HoneyBoardPieceView honeyView = view as TC_HoneyBoardPieceView;
        if (honeyView != null)
        {
            if (honey)
            {
                honeyView.PutHoney(1);
            }
            else
            {
                honeyView.RemoveHoney(1, 1);
            }
        }
        if (!honey)
        {
            OnAnyHoneyHit.SafeInvoke(this);
        }
    }

    public override void RaiseEventTileDestroyed(DefaultTile destroyedTile)
    {
        base.RaiseEventTileDestroyed(destroyedTile);
        if (currentState == HoneyBoardPieceState.Honey && destroyedTile.TileType != TileType.HONEY)
        {
            SetState(false);
        }
    }
}
