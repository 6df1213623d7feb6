/*
 * Turns taps on board tiles into tile-tap attempts, while drags are ignored. A tap whose hit
 * object is on the board-tile layer looks for a DefaultTile on that object or its parent,
 * announces the gesture, fires the tile's own tap event and asks the game logic to apply it. A
 * refused tap makes the tile play its failure response. A tap the input filter (a tutorial's)
 * refuses does nothing. Taps anywhere else are passed on through OnTapGestureRecognized.
 */
#region INCLUDES

using UnityEngine;
using Pelmelio.Core.Data;
using Pelmelio.Core.BoardElement;

#endregion INCLUDES

namespace Pelmelio.Core.Input
{
    public class TileTapInput : AbstractTileInput
    {
        protected DefaultTile tapSelectedTile;

        public override void OnDragGesture(DragGesture eventData)
        {
            
        }

        public override void OnTapGesture(TapGesture eventData)
        {
            if (this.dragLock > 0)
            {
                this.tapSelectedTile = null;
            }

            if (eventData.StartSelection != null && eventData.StartSelection.layer == Match3Globals.Instance.layerBoardTile)
            {
                this.tapSelectedTile = eventData.StartSelection.GetComponent<DefaultTile>();
                if (this.tapSelectedTile == null)
                {
                    // Covers colliders placed on a child of the tile object.
                    this.tapSelectedTile = eventData.StartSelection.transform.parent.GetComponent<DefaultTile>();
                }
                if (this.tapSelectedTile != null && (InputFilter == null || InputFilter(this.tapSelectedTile, null, Types.TileMoveDirection.Count)))
                {
                    RaiseOnGestureRecognized(this);
                    this.tapSelectedTile.RaiseEventTileTap();
                    bool tryToTapResult = this.boardGameLogic.TryToTapTile(this.tapSelectedTile);

                    if (!tryToTapResult)
                    {
                        this.tapSelectedTile.TapFail();
                    }
                    // Cleared after each tap so that no selection carries over into the next
                    // gesture.
                    this.tapSelectedTile = null;
                }
            }
            else
            {
                RaiseOnTapGestureRecognized(eventData);
            }

        }
    }
}
