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
    /// <summary>
    /// Esta clase destruye las fichas del color de la ficha seleccionada en el tablero.
    /// </summary>
    public class DestroyTilesByColorPowerUp : BasicPowerUp
    {
        protected DefaultTile tileSelected;
        protected Match3BoardPiece selectedBoardPiece;
        protected TileColorType destroyColor;

        #region Unity Methods
        protected override void Awake()
        {
            // Hace un init general.
            base.Awake();
        }
        #endregion

        #region PowerUps funcionality
        private void ActivatePowerUp()
        {
            Debug.Log("Activando DestroyTileByColorPowerUp");
            StartUsingPowerUP();
        }

        /// <summary>
        /// While the power-up waits for a target, taps hit the Board layer instead of the Tile
        /// layer, so the tap reports a board piece and not a tile.
        /// </summary>
        public override void StartUsingPowerUP()
        {
            base.StartUsingPowerUP();
            //Cambiar layers de los tiles a Tile y activa el inputmanager para boards
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardTile"), 
                false);
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardPiece"),
                true);

            // Stays subscribed until a valid piece is tapped or the power-up is cancelled; each of
            // those paths unsubscribes.
            AbstractTileInput.OnTapGestureRecognized += HandleOnTapGestureRecognized;
        }

        private void HandleOnTapGestureRecognized(TapGesture eventData)
        {
            // A tap that hit no collider is ignored and the power-up keeps waiting for a target.
            if (eventData.StartSelection == null)
            {
                return;
            }
            selectedBoardPiece = eventData.StartSelection.GetComponent<Match3BoardPiece>();
            OnNewBoardPieceSelected(selectedBoardPiece, eventData);
        }

        /// <summary>
        /// Undoes StartUsingPowerUP: unsubscribes first so no further tap arrives, then gives input
        /// back to the Tile layer.
        /// </summary>
        public override void CancelUsingPowerUp()
        {
            AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;

            //Regresar layers a lo original y deshabilita el inputmanager del board
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardTile"),
                true);
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardPiece"),
                false);

            base.CancelUsingPowerUp();
        }

        /// <summary>
        /// Selecciona una pieza del tablero y guarda el color de su ficha.
        /// Si la ficha es valida, inicia el efecto.
        /// </summary>
        /// <param name="boardPiece">La pieza del tablero seleccionada.</param>
        /// <param name="touchInfo">Informacion del gesto.</param>
        public void OnNewBoardPieceSelected(Match3BoardPiece boardPiece, TapGesture touchInfo)
        {
            bool validSelection = false;
            selectedBoardPiece = boardPiece;
            tileSelected = boardPiece.Tile;
            // An empty piece leaves destroyColor at its previous value; the selection is then
            // rejected below, so that stale colour is never applied.
            if (tileSelected != null)
            {
                destroyColor = tileSelected.TileColor;
            }
            effectPosition = boardPiece.transform;

            // Only a still, destructible tile that is not already being destroyed can be chosen;
            // any other tap keeps waiting.
            if (tileSelected != null && !tileSelected.IsMoving && tileSelected.IsDestructible && !tileSelected.IsDestroying)
            {
                validSelection = true;
            }

            if (validSelection)
            {
                //Desuscribir el evento para no seleccionar ningun tile adicional.
                AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;

                //Regresar layers a lo original y deshabilita el inputmanager del board
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                    LayerMask.NameToLayer("BoardTile"),
                    true);
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                    LayerMask.NameToLayer("BoardPiece"),
                    false);

                StartPowerUpEffects();
            }
        }
        #endregion

        /// <summary>
        /// Destroys all the tiles with the selected color.
        /// </summary>
        protected override void DoPowerUp()
        {
            // The board scan runs only once a piece was selected, but input is given back to the
            // Tile layer and the base finish runs either way.
            if (selectedBoardPiece != null)
            {
                //Limpiar el tablero de tiles del color seleccionado.
                Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyCancellableActionToAll((boardPiece) =>
                {
                    DefaultTile tile = boardPiece.Tile;
                    // Only plain Default tiles of the chosen colour are cleared; special tiles of
                    // that colour, and tiles that are moving or already being destroyed, are left
                    // alone.
                    if (tile != null && tile != this && tile.TileColor == destroyColor
                        && tile.TileType == TileType.Default
                        && !tile.IsMoving && !tile.IsDestroying)
                    {
                        tile.Destroy(this, false, true);
                    }
                    // Returning true keeps the scan going over every board piece.
                    return true;
                }, true);
                
            }

            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(
                LayerMask.NameToLayer("BoardTile"),
                true);

            base.DoPowerUp();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
