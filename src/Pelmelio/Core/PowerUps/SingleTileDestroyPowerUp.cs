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
	/// Power-up that waits for a tap on a board cell and then destroys the single tile on it, if
	/// that tile can be destroyed.
	/// </summary>
	public class SingleTileDestroyPowerUp : BasicPowerUp
	{
		protected DefaultTile tileToDestroy;
		protected Match3BoardPiece selectedBoardPiece;

		protected override void Awake ()
		{
		    base.Awake();
		}

		private void ActivatePowerUp()
		{
			Debug.Log("Activando SinglePowerUp");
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
			// A tile that is moving, indestructible or already being destroyed is ignored, and the
			// power-up keeps listening for another tap.
			bool validTileSelected = false;

			selectedBoardPiece = boardPiece;
			tileToDestroy = boardPiece.Tile;
			// The effect is placed at the tapped cell even when the tile is rejected; only a valid
			// tile starts the effects.
			effectPosition = boardPiece.transform;

			//comprobamos que es valido
			if (tileToDestroy != null && !tileToDestroy.IsMoving && tileToDestroy.IsDestructible && !tileToDestroy.IsDestroying)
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

				// The destruction itself happens later in DoPowerUp, once the effects run.
				StartPowerUpEffects();
			}
		}

		protected override void DoPowerUp()
		{
			//realmente hacemos la acción del powerup

			//si el tile seleccionado existe y no esta destruyendose
			if (tileToDestroy && !tileToDestroy.IsDestroying)
			{
				tileToDestroy.Destroy(this, false, true, null);
			}

			//Dejamos de ignorar tiles al terminar el powerup
			Singleton<AbstractTileInput>.Instance.SetInputCollisionLayers(LayerMask.NameToLayer("BoardTile"), true);

			base.DoPowerUp ();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy ();
		}
	}
}
