/*
 * Adds the picking of a board piece by tap to a power-up. ChangeInputsToBoard makes taps hit board
 * pieces instead of tiles and subscribes to the static tap event. ChangeInputsToTiles undoes both,
 * so the two calls must come in pairs. A tap is passed on only if it hit a piece holding a
 * settled, destructible tile that is not already being destroyed. Without multiple selection, the
 * first accepted piece blocks all later taps.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Input;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
    public class AbstractTouchablePowerUp : AbstractPowerUp
    {
        #region Inspector members

        [HideInInspector]
        public Match3BoardPiece selectedBoardPiece = null;

        #endregion

        #region PowerUpTapable implementation

        public void ChangeInputsToBoard()
        {
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), false);
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), true);
            // This is a static event, so calling this twice without ChangeInputsToTiles attaches
            // the handler twice.
            AbstractTileInput.OnTapGestureRecognized += HandleOnTapGestureRecognized;
        }

        public void ChangeInputsToTiles()
        {
            AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), true);
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), false);
        }

        void HandleOnTapGestureRecognized(TapGesture eventData)
        {
            if (eventData.StartSelection == null)
            {
                return;
            }
            // When only one piece may be chosen, taps are ignored after the first accepted piece
            // until selectedBoardPiece is cleared.
            if (!canSelectMultipleBoardPieces)
            {
                if (selectedBoardPiece != null)
                {
                    return;
                }
            }
            var newSelection = eventData.StartSelection.GetComponent<Match3BoardPiece>();
            if (IsValidBoardPiece(newSelection))
            {
                selectedBoardPiece = newSelection;
                Debug.Log("SelectedBoardPiece: " + selectedBoardPiece);
                OnNewBoardPieceSelected(selectedBoardPiece,eventData);
            }
        }

        /// <summary>
        /// Subclasses call this base first, so selectedBoardPiece is set before they act.
        /// </summary>
        public virtual void OnNewBoardPieceSelected(Match3BoardPiece boardPiece, TapGesture touchInfo)
        {
            selectedBoardPiece = boardPiece;
        }
        protected virtual bool IsValidBoardPiece(Match3BoardPiece boardPiece)
        {
            // The checks run in order, so the null test on Tile guards the tile reads that follow
            // it.
            return boardPiece != null &&
                !boardPiece.IsEmpty &&
                boardPiece.Tile != null &&
                !boardPiece.Tile.IsMoving &&
                boardPiece.Tile.IsDestructible &&
                !boardPiece.Tile.IsDestroying;
        }
        #endregion
    }
}
