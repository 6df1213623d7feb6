/*
 * Destroys the single tile the player taps. Selecting switches input to board pieces, and
 * deselecting or cancelling switches it back to tiles. A valid tapped tile is stored and Use runs.
 * Its Execute destroys the tile and then hands the finish callback to the view. When the view
 * finishes, the callback tells the power-ups controller to finish this power-up by its id.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Utils;
using System;
using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
    public class DestroyTilePowerUp : AbstractTouchablePowerUp
    {
        #region Inspector members

        [HideInInspector]
        public DefaultTile tileToDestroy;

        #endregion

        #region AbstractPowerUp implementation

        public override void Init()
        {
            base.Init();
        }

        public override void Cancel()
        {
            base.Cancel();
            ChangeInputsToTiles();
        }

        public override void Deselect()
        {
            base.Deselect();
            ChangeInputsToTiles();
        }

        public override void Select()
        {
            // base.Select creates the view and raises OnSelected before taps are redirected to
            // board pieces.
            base.Select();
            ChangeInputsToBoard();
        }
        public override void Execute(Action finishCallback = null)
        {
            // The tile is destroyed first, and then the finish callback goes to the view through
            // the base Execute.
            DestroySelectedTile();
            base.Execute(finishCallback);
        }
        #endregion

        #region Touchable PowerUP interface implementation

        public override void OnNewBoardPieceSelected(Match3BoardPiece boardPiece, TapGesture touchInfo)
        {
            base.OnNewBoardPieceSelected(boardPiece, touchInfo);
            Boolean canBeDestroyed = false;
            tileToDestroy = boardPiece.Tile;
            // The null check on the tile comes first, because the base selection only checks the
            // piece.
            if (tileToDestroy != null && !tileToDestroy.IsMoving && tileToDestroy.IsDestructible && !tileToDestroy.IsDestroying)
            {
                canBeDestroyed = true;
            }
            if (canBeDestroyed)
            {
                Use(HandleFinishUsePowerUp);
            }
        }
        #endregion

        #region Execute

        protected void HandleFinishUsePowerUp()
        {
            Singleton<ControllerManager>.Instance.GetController<PowerUpsController>().FinishPowerUp(id);
        }

        /// <summary>
        /// Destroy tile
        /// </summary>
        protected virtual void DestroySelectedTile()
        {
            // Uses Unity's object truth test, so a tile whose object is already destroyed also
            // counts as absent.
            if (tileToDestroy && !tileToDestroy.IsDestroying)
            {
                tileToDestroy.Destroy(this, false, true);
            }
        }
        #endregion
    }
}
