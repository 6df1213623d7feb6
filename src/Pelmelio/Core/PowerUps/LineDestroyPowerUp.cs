/*
 * Destroys every eligible tile in the row or column of a tapped board piece. StartUsingPowerUP
 * turns off hit-testing on the tile layer, turns it on for the board-piece layer and listens for
 * taps. Each tap on a piece goes to OnNewBoardPieceSelected, which, for a valid tile, stops
 * listening, restores the layers and starts the power-up effects. DoPowerUp walks the chosen line
 * and destroys each destructible, still tile that is not already being destroyed, then re-enables
 * the tile layer and hands over to the base class. CancelUsingPowerUp undoes the listening and the
 * layer changes.
 */
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Input;
using Pelmelio.Core.Types;
using Pelmelio.Core.UI;
using Pelmelio.Core.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelmelio.Core.PowerUps
{
    public class LineDestroyPowerUp : BasicPowerUp
    {
        protected DefaultTile tileSelected;
        protected Match3BoardPiece selectedBoardPiece;
        /// <summary>
        /// Inspector switch: true destroys the selected piece's row, false destroys its column.
        /// </summary>
        public bool DestroyRow;

        protected override void Awake()
        {
            base.Awake();
        }

        private void ActivatePowerUp()
        {
            Debug.Log("Activando LinePowerUp");
            StartUsingPowerUP();
        }

        public override void StartUsingPowerUP()
        {
            base.StartUsingPowerUP();
            // Taps must hit board pieces instead of tiles, so the tile layer is switched off and
            // the board-piece layer on. Both changes are reversed on cancel or on a valid
            // selection.
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardTile"), 
                false);
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardPiece"),
                true);

            // The event is static, so this instance has to unsubscribe, which happens in
            // CancelUsingPowerUp or after a valid selection.
            AbstractTileInput.OnTapGestureRecognized += HandleOnTapGestureRecognized;
        }

        private void HandleOnTapGestureRecognized(TapGesture eventData)
        {
            // Taps with no start selection are ignored.
            if(eventData.StartSelection != null)
            {
                selectedBoardPiece = eventData.StartSelection.GetComponent<Match3BoardPiece>();
                Debug.Log($"SelectedBoardPiece: {selectedBoardPiece}");
                OnNewBoardPieceSelected(selectedBoardPiece, eventData);
            }

        }

        public override void CancelUsingPowerUp()
        {
            // Unsubscribing first stops any further tap from selecting a piece while the layers
            // are being restored.
            AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;

            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardTile"),
                true);
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardPiece"),
                false);

            base.CancelUsingPowerUp();
        }

        public void OnNewBoardPieceSelected(Match3BoardPiece boardPiece, TapGesture touchInfo)
        {
            bool validSelection = false;
            selectedBoardPiece = boardPiece;
            tileSelected = boardPiece.Tile;
            // effectPosition is set even for an invalid tap, so it follows the last tapped piece.
            effectPosition = boardPiece.transform;

            // An empty piece is not a valid selection, so the power-up keeps waiting for another
            // tap.
            if (tileSelected != null && !tileSelected.IsMoving && tileSelected.IsDestructible && !tileSelected.IsDestroying)
            {
                validSelection = true;
            }

            if (validSelection)
            {
                //Desuscribir el evento para no seleccionar ningun tile adicional.
                AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;

                // The layers are restored the same way CancelUsingPowerUp restores them, since
                // selection is over.
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                    LayerMask.NameToLayer("BoardTile"),
                    true);
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                    LayerMask.NameToLayer("BoardPiece"),
                    false);

                StartPowerUpEffects();
            }
        }

        #region Power Up Functionality
        protected override void DoPowerUp()
        {
            if (selectedBoardPiece != null)
            {
                // The line is taken from the selected piece's own board.
                BoardData boardData = selectedBoardPiece.Board;
                if (boardData != null)
                {
                    // If the power up is executed for rows, destroy the pieces at the same row as the 'selectedBoardPiece'
                    // Otherwise, do it with pieces at the same column.
                    if (DestroyRow)
                    {
                        // For example, a piece at row 4 destroys the eligible tiles in every
                        // column of row 4, including its own tile.
                        int row = selectedBoardPiece.BoardPosition.row;
                        boardData.ApplyActionToRow(row, (boardPiece) =>
                        {
                            DestroyBoardPieceTile(boardPiece);
                        }, true);
                    }
                    else
                    {
                        int col = selectedBoardPiece.BoardPosition.col;
                        boardData.ApplyActionToColumn(col, (boardPiece) =>
                        {
                            DestroyBoardPieceTile(boardPiece);
                        }, true);
                    }
                }
            }
            // Only the tile layer is switched back on here; a valid selection has already switched
            // the board-piece layer off.
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardTile"),
                true);

            base.DoPowerUp();
        }

        /// <summary>
        /// Virtual so that subclasses can change which tiles a line destroys. Null pieces, empty
        /// cells and tiles that are moving, indestructible or already being destroyed are skipped.
        /// </summary>
        protected virtual void DestroyBoardPieceTile(Match3BoardPiece boardPiece)
        {
            if (boardPiece != null)
            {
                DefaultTile tile = boardPiece.Tile;
                if (tile != null && tile.IsDestructible &&!tile.IsMoving && !tile.IsDestroying)
                {
                    tile.Destroy(this, false, true);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion
    }
}
