using UnityEngine;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Controller;

using Pelmelio.Core.Input;
using DG.Tweening;

namespace Pelmelio.Core.PowerUps
{
	/// <summary>
	/// Power-up that destroys every destructible tile in a square centred on the tapped cell.
	/// </summary>
	public class SquareDestroyPowerUp : BasicPowerUp
	{
        /// <summary>
        /// Number of cells the square reaches out from the centre on each side; 1 gives 3x3, 2
        /// gives 5x5, and 0 or less destroys nothing.
        /// </summary>
        public int squareLevels = 1;

		protected DefaultTile tileSelected;
		protected Match3BoardPiece selectedBoardPiece;

		public SquareDestroyPowerUp() { }

		protected override void Awake ()
		{
		    base.Awake();
		}

		private void ActivatePowerUp()
		{
			Debug.Log("Activando SquarePowerUp");
			StartUsingPowerUP();
		}

		//EVENTOS
		public override void StartUsingPowerUP()
		{
			base.StartUsingPowerUP ();

			//cuando empezamos a usar powerups, desactivamos las colisiones con el tile para empezar a seleccionar los tiles sobre los que actuaremos
			Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), false);
			//mantenemos las colisiones con el tablero para que no nos pase por encima
			Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), true);

			// The tap handler stays subscribed until a valid tile is chosen or the power-up is
			// cancelled, so both paths unsubscribe it.
			AbstractTileInput.OnTapGestureRecognized += HandleOnTapGestureRecognized;
		}

		void HandleOnTapGestureRecognized (TapGesture eventData)
		{
			// A tap that hits no collider selects nothing and leaves the power-up waiting for
			// another tap.
			if(eventData.StartSelection == null)
			{
				return;
			}

			//Obtenemos la pieza del tablero que hemos tocado
			selectedBoardPiece = eventData.StartSelection.GetComponent<Match3BoardPiece>();

			Debug.Log("SelectedBoardPiece: "+selectedBoardPiece);
			//Y la enviamos para que se efectue la accion de powerup
			OnNewBoardPieceSelected(selectedBoardPiece, eventData);
		}

		/// <summary>
		/// Restores the collision layers set in StartUsingPowerUP, so a cancelled power-up leaves
		/// input as it was before.
		/// </summary>
		public override void CancelUsingPowerUp()
		{
			//dejamos de escuchar al tap
			AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;
			
			//Dejamos de ignorar tiles al deshacer la animacion de powerup
			Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), true);
			Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), false);

			base.CancelUsingPowerUp ();
		}

		//Evento
		public void OnNewBoardPieceSelected(Match3BoardPiece boardPiece, TapGesture touchInfo)
		{
			// Only the centre tile is validated here; if it is rejected the power-up keeps
			// listening, even if neighbours could be destroyed.
			bool validTileSelected = false;

			selectedBoardPiece = boardPiece;
			tileSelected = boardPiece.Tile;
			effectPosition = boardPiece.transform;

			//comprobamos que es valido
			if (tileSelected != null && !tileSelected.IsMoving && tileSelected.IsDestructible && !tileSelected.IsDestroying)
			{
				validTileSelected = true;
			}

			//Acción
			if(validTileSelected)
			{
				//ya no nos interesa escuchar el tap evento, lo dejaremos de escuchar
				AbstractTileInput.OnTapGestureRecognized -= HandleOnTapGestureRecognized;
				
				//Dejamos de ignorar tiles
				Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), true);
				Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardPiece"), false);

				// The square is destroyed later in DoPowerUp, once the effects run.
				StartPowerUpEffects();
			}
		}

		protected override void DoPowerUp()
		{
			//realmente hacemos la acción del powerup
			if (selectedBoardPiece != null)
			{
				BoardData board = selectedBoardPiece.Board;
                if (board != null)
                {
                    DestroySquareFromBoardPiece(board, selectedBoardPiece, squareLevels);
                }
			}

			//Dejamos de ignorar tiles al terminar el powerup
			Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), true);

			base.DoPowerUp ();
		}

        /// <summary>
        /// Walks columns originCol-levels to originCol+levels and the same range of rows, skipping
        /// cells off the board. With levels 1 at col 0, row 2 this visits cols 0-1 and rows 1-3.
        /// </summary>
        protected virtual void DestroySquareFromBoardPiece(BoardData board, Match3BoardPiece boardPiece, int levels)
        {
            if (board != null && boardPiece != null && levels > 0)
            {
				BoardCoord coords = boardPiece.BoardPosition; 
				int originCol = coords.col; //columna
				int originRow = coords.row;	//fila

                //Calculamos los piezas a destruir en el eje x
                for (int i = -levels; i <= levels; i++)
                {
                    int col = originCol + i;

                    if (col >= 0 && col < board.NumColumns)
                    {
                        //Calculamos los piezas a destruir en el eje y
                        for (int j = -levels; j <= levels; j++)
                        {
                            int row = originRow + j;

                            // Rows are bounded by BottomRow rather than NumRows, so a square near
                            // the bottom is cut off at that row (the last row in play).
                            if (row >= 0 && row <= board.BottomRow)
                            {
                                //Obtenemos la pieza de la fila y columna actual
                                Match3BoardPiece currBoardPiece = board[row, col];
                                DestroyBoardPieceTile(currBoardPiece);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each tile gets its own check, so indestructible, moving or already-destroying tiles
        /// inside the square survive.
        /// </summary>
        protected virtual void DestroyBoardPieceTile(Match3BoardPiece boardPiece)
        {
            if (boardPiece != null)
            {
                DefaultTile tile = boardPiece.Tile;

                if (tile != null && tile.IsDestructible && !tile.IsMoving && !tile.IsDestroying)
                {
                    tile.Destroy(this, false, true, null);
                }
            }
        }

		protected override void OnDestroy()
		{
			base.OnDestroy ();
		}
	}
}
