/*
 * Lets the player recolour one tile: pick a colour from the on-screen selector, then tap a piece.
 * Its tile is destroyed and a tile of the same type in the chosen colour is spawned at the same
 * board position. Two seconds after Awake the selector is shown and input is switched off for both
 * tiles and board. ColorSelected checks the colour against the colours the board provider offers.
 * StartUsingPowerUP then moves taps onto the board layer and listens for them. A valid tap
 * unsubscribes, restores tile input and starts the effects, and DoPowerUp does the swap.
 * Cancelling hides the selector and restores tile input.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Input;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;

using System;
using System.Collections.Generic;

using UnityEngine;

namespace Pelmelio.Core.PowerUps
{
    public class ChangeTileColorPowerUp : BasicPowerUp
    {
        #region Inspector members

        public Transform ColorSelector;
        public Boolean HideSelectorOnColorSelected;

        #endregion

        #region Protected properties

        protected DefaultTile tileSelected = null;
        protected Match3BoardPiece selectedBoardPiece = null;
        protected TileColorType SelectedColor;

        #endregion

        #region Unity lifecycle methods

        protected override void Awake()
        {
            base.Awake();
            // Invoked by name after a 2 second delay, so renaming ActivatePowerUp stops this call
            // without any compile error.
            Invoke("ActivatePowerUp", 2f);
        }
        #endregion

        #region Power up execution handling

        public override void StartUsingPowerUP()
        {
            // Does nothing until SelectedColor passes IsValidColor.
            if (IsValidColor(SelectedColor))
            {
                base.StartUsingPowerUP();
                HighlightTargets(true);
                // Taps now hit the Board layer instead of tiles, so the handler receives board
                // pieces.
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), false);
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), true);
                AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;
                AbstractTileInput.OnTapGestureRecognized += HandleOnTapGestureRecognized;
            }
        }

        public override void CancelUsingPowerUp()
        {
            HideColorSelector();
            HighlightTargets(false);

            // Removing a delegate that was never added does nothing, so cancelling before a colour
            // was chosen is harmless here.
            AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;

            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), true);
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), false);

            base.CancelUsingPowerUp();
        }

        protected override void DoPowerUp()
        {
            if (selectedBoardPiece != null && selectedBoardPiece.Tile != null)
            {
                DefaultTile tileToReplace = selectedBoardPiece.Tile;
                // The type is read before the tile is destroyed, so the replacement keeps the
                // original type and only the colour changes.
                TileType typeToSpawn = tileToReplace.TileType;
                // Destruction is skipped if the tile is already being destroyed, but the spawn
                // below runs in both cases.
                if (!selectedBoardPiece.Tile.IsDestroying)
                {
                    selectedBoardPiece.Tile.Destroy(this, true, false);
                }
                Match3BoardRenderer boardRenderer = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer;
                boardRenderer.SpawnSpecificTileAt(selectedBoardPiece.BoardPosition, typeToSpawn, SelectedColor, null, false);
            }
            // Tile input is restored even when no piece or tile was chosen.
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), true);
            Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), false);

            base.DoPowerUp();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion

        #region Color Selection and validation handling

        public virtual void ActivatePowerUp()
        {
            Debug.Log("[ChangeTileColorPowerUp] Activating Power Up");
            ShowColorSelector();
        }

        protected virtual void HighlightTargets(Boolean highlightOn)
        {
        }

        protected virtual void ShowColorSelector()
        {
            if (ColorSelector != null)
            {
                ColorSelector.gameObject.SetActive(true);
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), false);
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), false);
            }
            else
            {
                Debug.LogError("[ChangeTileColorPowerUp] No Color Selector to show. This should not happen, dear developer ;).");
            }
        }

        protected virtual void HideColorSelector()
        {
            if (ColorSelector != null)
            {
                ColorSelector.gameObject.SetActive(false);
            }
            else
            {
                Debug.LogError("[ChangeTileColorPowerUp] No Color Selector to hide. This should not happen, dear developer ;).");
            }
        }

        public virtual void ColorSelected(Int32 selectedColor)
        {
            Boolean valid = false;
            // The int from the selector is cast as it is; IsValidColor is what rejects values the
            // board does not offer.
            SelectedColor = (TileColorType)selectedColor;
            if (IsValidColor(SelectedColor))
            {
                if (HideSelectorOnColorSelected)
                {
                    HideColorSelector();
                }
                valid = true;
                StartUsingPowerUP();
            }
            if (!valid)
            {
                Debug.LogError("[ChangeTileColorPowerUp] Invalid Color Selected. This should not happen, dear developer ;).");
            }
        }

        protected virtual Boolean IsValidColor(TileColorType color)
        {
            // None is always rejected. If getting the board's colours throws, the exception is
            // logged and only the None test decides the result.
            Boolean result = (color != TileColorType.None);
            try
            {
                List<TileColorType> availableColors = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetAvailableColors(false);
                // A null list of available colours rejects every colour.
                result = result && (availableColors != null && availableColors.Contains(color));
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return result;
        }

        protected virtual Boolean IsValidBoardPiece(Match3BoardPiece piece)
        {
            // A tile already in SelectedColor is rejected, and so is a tile whose own colour is
            // not among the board's colours.
            Boolean result = (piece != null && piece.Tile != null && piece.Tile.TileColor != SelectedColor &&  IsValidColor(piece.Tile.TileColor) );
            return result;
        }

        protected virtual void HandleOnTapGestureRecognized(TapGesture eventData)
        {
            if (eventData.StartSelection != null)
            {
                // The tapped piece is stored before validation and reset to null if it is
                // rejected.
                selectedBoardPiece = eventData.StartSelection.GetComponent<Match3BoardPiece>();
                Debug.Log("[ChangeTileColorPowerUp] SelectedBoardPiece: " + selectedBoardPiece);
                if (IsValidColor(SelectedColor) && IsValidBoardPiece(selectedBoardPiece))
                {
                    OnNewBoardPieceSelected(selectedBoardPiece, eventData);
                }
                else
                {
                    ShowWrongBoardPieceSelectedError(selectedBoardPiece, SelectedColor);
                    selectedBoardPiece = null;
                }
            }
        }

        protected virtual void ShowWrongBoardPieceSelectedError(Match3BoardPiece selectedBoardPiece, TileColorType selectedColor)
        {
            Debug.LogError("[ChangeTileColorPowerUp] Incorrect Board Piece Selected. --> " + selectedBoardPiece);
        }

        protected virtual void OnNewBoardPieceSelected(Match3BoardPiece boardPiece, TapGesture touchInfo)
        {
            Boolean canBeDestroyed = false;
            selectedBoardPiece = boardPiece;
            tileSelected = boardPiece.Tile;
            // effectPosition places the power-up effects on the chosen piece.
            effectPosition = boardPiece.transform;
            // A tile that fails these checks leaves the tap handler attached, so the player can
            // tap again.
            if (!tileSelected.IsMoving && tileSelected.IsDestructible && !tileSelected.IsDestroying)
            {
                canBeDestroyed = true;
            }
            if (canBeDestroyed)
            {
                HighlightTargets(false);

                AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), true);
                Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), false);
                StartPowerUpEffects();
            }
        }
        #endregion
    }
}
