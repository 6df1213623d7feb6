/*
 * Drives a tile's per-frame fall across the board. When idle, it tries a straight fall, then a
 * right diagonal, then a left diagonal. Once a target is chosen, it hands the tile to that board
 * piece after a short delay and moves the tile along an accelerating velocity curve. On arrival at
 * a piece it runs the same check again, so consecutive falls chain into one movement with a single
 * start event and a single finish event. The raisedOnStartMovement and raisedOnFinishMovement
 * flags keep start and finish paired, and with them the StabilityChecker lock increase and
 * decrease. A bounce tween on the view plays when a fall ends.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.VFX;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Data;
using DG.Tweening;

namespace Pelmelio.Core.BoardComponent
{
	public class FluidMove : Move
	{
		private Dictionary<DefaultTile, int> batches;
		private int lastBatch = 1;
		/// <summary>
		/// True from a CheckMovement pass started by Update until RestartChecking clears it 0.1
		/// seconds later; passes made on arrival do not set it.
		/// </summary>
		protected bool IsCheckingMovement;
		/// <summary>
		/// Destination from the last MoveTile call. ChangeBoardPiece copies it before its delay, so
		/// a later MoveTile does not redirect a transfer that is already waiting.
		/// </summary>
		private Match3BoardPiece nextBoardPiece;

		#region Init


		public FluidMove() : base() {	}

		/// <summary>
		/// Runs its setup only once unless forceInit is true. Motion parameters come from
		/// moveDefinition, falling back to the data default. If both are null the error is logged
		/// and the velocity, curve and bounce fields keep whatever values they already had.
		/// </summary>
		public override void Init(object element = null, bool forceInit = false)
		{
			if (!initialized || forceInit)
			{
				owner = element;
				ownerView = ((element as Match3BoardElement).view);

				IsMoving = false;

				tile = element as DefaultTile;
				initialized = true;

				if (moveDefinition == null)
				{
					moveDefinition = DataController.GetDefaultMoveDefinition();
				}

				if (moveDefinition == null)
				{
					Debug.LogError("[Move] Move Component wrong configuration. Empty move definition");
				}
				else
				{
					maxVel = moveDefinition.maxVel;
					initialVel = moveDefinition.initialVel;
					fallCurve = moveDefinition.fallCurve;
					accelerationFallTime = moveDefinition.accelerationFallTime;
					bounce = moveDefinition.bounce;
					fallBounceStiffness = moveDefinition.fallBounceStiffness;
					fallBouncePower = moveDefinition.fallBouncePower;
					moveSideRequested = moveDefinition.moveSideRequested;
				}
			}
		}


		/// <summary>
		/// Does nothing while a movement is already started. So when a fall chains into the next
		/// piece, velocity and FallCurveTime keep growing instead of restarting, and the stability
		/// lock is taken only once per movement.
		/// </summary>
		public override void RaiseOnStartMove(Match3BoardPiece destPiece, bool isFallMovement, bool isSideMovement, bool isDiagonalMovement = false)
		{
			if (!raisedOnStartMovement)
			{
				MoveDir = (destPiece.LocalPosition - tile.LocalPosition).normalized;
				MoveVel = initialVel;
				FallCurveTime = 0;
				IsMoving = true;

				IsSideMoving = isSideMovement;
				IsFalling = isFallMovement;
				IsDiagonalFalling = isDiagonalMovement;

				// Keeps the board from counting as stable until the matching DecreaseLock in
				// RaiseOnFinishMove.
				Singleton<StabilityChecker>.Instance.IncreaseLock(this);

				raisedOnStartMovement = true;
				raisedOnFinishMovement = false;

				if (OnMoveStarted != null) OnMoveStarted(this);

				if (ownerView != null) ownerView.StartMove();
			}

		}

		public override void RaiseOnFinishMove()
		{
			// Runs only once after each start; clearing raisedOnStartMovement here is what lets
			// the next RaiseOnStartMove take effect.
			if (!raisedOnFinishMovement)
			{
				FallCurveTime = 0;
				MoveVel = 0;
				IsMoving = false;

				IsFalling = false;

				raisedOnStartMovement = false;
				raisedOnFinishMovement = true;

				if (OnMoveEnded != null) OnMoveEnded(this);

				tile.RaiseEventTileMovingStopped();

				if (ownerView != null)
				{
					ownerView.EndMove();
				}

				Singleton<StabilityChecker>.Instance.DecreaseLock(this);
			}
		}

		#endregion
		#region Update

		protected override void Update()
		{
			if (Singleton<Match3BoardGameLogic>.Instance.isPaused
				||
				(!Actived)
			   )
				return;

			if (tile == null ||
				tile.BoardPiece == null ||
				enabled == false ||
				tile.IsTileSwitching)
			{
				return;
			}

			// An idle tile looks for a new fall every frame. A moving tile only translates while
			// its board piece is still ahead. This also makes it wait in place during the 0.05
			// second hand-over in ChangeBoardPiece, because until then its board piece is the one
			// it is sitting on.
			if (!IsMoving)
			{
				// Check fall
				CheckMovement ();
			}
			else if (tile.BoardPiece != null && !HasArriveDestination())
			{
				MoveToDestination ();
			}
		}

		#endregion

		protected override void MoveToDestination()
		{
			Vector3 destination = tile.BoardPiece.LocalPosition;
			// Keeps the tile's own z so only x and y drive the direction.
			destination.z = tile.LocalPosition.z;
			MoveDir = (destination - tile.LocalPosition).normalized;
			FallCurveTime += Time.deltaTime;
			// Speed follows fallCurve over accelerationFallTime. For example, initialVel 2, maxVel
			// 10 and a curve value of 0.5 give 2 + 0.5 * 8 = 6. A curve value above 1 would exceed
			// maxVel, hence the clamp.
			MoveVel = (initialVel + fallCurve.Evaluate(FallCurveTime / accelerationFallTime) * (maxVel - initialVel));
			if (MoveVel >= maxVel)
			{
				MoveVel = maxVel;
			}

			transform.Translate(MoveDir * MoveVel * Time.deltaTime);

			// The step may overshoot, so the tile is snapped onto the piece before the next fall
			// is looked for. CheckMovement(false) continues a chained fall without setting the
			// checking flag.
			if (HasArriveDestination())
			{
				tile.LocalPosition = tile.BoardPiece.LocalPosition;
				MoveDir = (tile.BoardPiece.LocalPosition - tile.LocalPosition).normalized;

				bool movementIsHappening = CheckMovement(false);
				if (!movementIsHappening)
				{
					MoveDir = (tile.BoardPiece.LocalPosition - tile.LocalPosition).normalized;

					// No further fall: this is the path that ends a movement and releases the
					// stability lock.
					TileStoppedMoving();
				}
			}
		}

		/// <summary>
		/// The destination is read before the yield because StartCoroutine runs this up to its
		/// first yield at once. After 0.05 seconds the tile is transferred and MoveDir is re-aimed
		/// at its new piece.
		/// </summary>
		protected IEnumerator ChangeBoardPiece()
		{
			Match3BoardPiece destPiece = nextBoardPiece;
			yield return new WaitForSeconds(0.05f);
			tile.BoardPiece.MoveTileTo(destPiece);
			MoveDir = (tile.BoardPiece.LocalPosition - tile.LocalPosition).normalized;
		}

		/// <summary>
		/// Tries straight, right-diagonal and left-diagonal falls in that order, starting at most
		/// one, and returns whether one started.
		/// </summary>
		protected virtual bool CheckMovement(bool checkMove = true)
		{
			bool movementIsHappening = false;

			if(checkMove)
				IsCheckingMovement = true;
			// Check fall

			if(CanFall())
			{
				movementIsHappening = true;
				Match3BoardPiece destPiece = GetBottomTarget();
				MoveTile(destPiece, true, false);
			}
			else if(CanRightFall())
			{
				movementIsHappening = true;
				Match3BoardPiece destPiece = tile.BoardPiece.BottomRight;
				MoveTile(destPiece, true, false, true);
			}
		
			else if(CanLeftFall())
			{
				movementIsHappening = true;
				Match3BoardPiece destPiece = tile.BoardPiece.BottomLeft;
				MoveTile(destPiece, true, false, true);
			}
			else
			{
				movementIsHappening = false;
			}

			if(checkMove)
				Invoke("RestartChecking", 0.1f);
			return movementIsHappening;


		}

		/// <summary>
		/// Returns the piece directly below unless side moves are disabled and nothing further down
		/// the column holds a tile or is a free, non-empty, fall-allowing piece. In that case it
		/// walks from BottomRow up to the tile's row and takes the first free fallable piece,
		/// stopping at a piece that forbids falling or holds a tile. Rows grow downward.
		/// </summary>
		protected override Match3BoardPiece GetBottomTarget()
		{
			Match3BoardPiece destPiece = tile.BoardPiece.Bottom;

			if (Singleton<Match3BoardGameLogic>.Instance.BoardPieceSideMovesEnabled)
			{
				destPiece = tile.BoardPiece.Bottom;
			}
			else
			{
				int rowi = tile.BoardPiece.BoardPosition.row;
				int coli = tile.BoardPiece.BoardPosition.col;

				bool tilesBelow = false;
				bool spawnersBelow = false;

				for (int i = rowi + 1; i <= tile.Board.BottomRow; i++)
				{
					Match3BoardPiece itPiece = tile.Board[i, coli];
					if (itPiece != null)
					{
						// Hay una pieza en la ruta
						if (itPiece.Tile != null)
						{
							tilesBelow = true;
						}

						// Hay un spawner en la ruta
						if (itPiece.Tile == null && !itPiece.IsEmpty && itPiece.AllowTileFalling)
						{
							spawnersBelow = true;
						}
					}
				}


				if (!tilesBelow && !spawnersBelow)
				{
					// Check fall from column outside of board
					for (int i = tile.Board.BottomRow; i >= rowi; i--)
					{
						Match3BoardPiece itPiece = tile.Board[i,coli];
						bool isFreeAndFallable = (itPiece != null && itPiece.Tile == null && !itPiece.IsEmpty && itPiece.AllowTileFalling);
						if (isFreeAndFallable)
						{
							destPiece = itPiece;
							break;
						}
						else
						{
							if (itPiece != null && (!itPiece.AllowTileFalling || itPiece.Tile != null))
							{
								break;
							}
						}
					}
				}
			}		
			return destPiece;
		}

		public override void MoveTile(Match3BoardPiece destPiece, bool isFallMovement, bool isSideMovement, bool isDiagonalMovement = false)
		{
			// DECIDE THE NEXT PIECE SHOULD BE THIS
			nextBoardPiece = destPiece;
			StartCoroutine(ChangeBoardPiece());
			MoveDir = (destPiece.LocalPosition - tile.LocalPosition).normalized;

			RaiseOnStartMove(destPiece, isFallMovement, isSideMovement, isDiagonalMovement);
			return;
		}

		protected void RestartChecking()
		{
			IsCheckingMovement = false;
		}

		protected override bool HasArriveDestination()
		{
			Vector3 toTarget = tile.BoardPiece.LocalPosition - tile.LocalPosition;

			bool hasArrived = tile.LocalPosition == tile.BoardPiece.LocalPosition || Vector3.Dot(toTarget,MoveDir) <= 0;

			return hasArrived;
		}

		/// <summary>
		/// A diagonal slide needs a valid empty target (move1), no tile able to drop into that
		/// target from its own column (move2), and no moving or falling tile directly below
		/// (move3). If a movable tile sits above (move4), the slide is allowed only when the right
		/// neighbour is missing or is a blocker (move5).
		/// </summary>
		protected override bool CanRightFall()
		{
			Match3BoardPiece targetPiece = tile.BoardPiece.BottomRight;
			bool canFall = false;
			if (targetPiece != null && tile.BoardPiece != null)
			{
				// Excludes the last column.
				if (tile.BoardPiece.BoardPosition.col < tile.Board.NumColumns - 1)
				{
					// COMPROBACIONES PARA EL RIGHT FALL
					// Comprueba si el target es válido
					bool move1 = !targetPiece.IsEmpty && targetPiece.AllowTileFalling && targetPiece.Tile == null && 
						!targetPiece.IsTileSpawner && !targetPiece.IsLocked;
					// Comprueba si hay alguna tile en una fila superior moviéndose
					bool move2 = AnyTileCanFallInPosition(targetPiece.BoardPosition);
					// Comprueba si la que está debajo se esta moviendo
					bool move3 = tile.BoardPiece != null && tile.BoardPiece.Bottom != null && 
						!tile.BoardPiece.Bottom.IsLocked && tile.BoardPiece.Bottom.Tile != null && 
						(tile.BoardPiece.Bottom.Tile.IsMoving || (tile.BoardPiece.Bottom.Tile.movement != null && tile.BoardPiece.Bottom.Tile.movement.IsFalling));

					// Comprueba si encima hay una tile
					bool move4 = tile.BoardPiece.Top != null && tile.BoardPiece.Top.Tile != null && tile.BoardPiece.Top.Tile.MoveEnabled;

					// Comprueba si a la derecha hay un gawtile
					bool move5 = (tile.BoardPiece.BoardPosition.col < tile.Board.NumColumns && tile.BoardPiece.Right == null)
					|| (tile.BoardPiece.Right != null && IsOrContainsBlocker(tile.BoardPiece.Right));

					if (move1 && !move2 && !move3)
					{
						if (!move4 || (move4 && move5))
							canFall = true;
					}
				}

			}
			return canFall;
		}


		/// <summary>
		/// Mirror of CanRightFall for the bottom-left piece; the first column is excluded and move5
		/// checks the left neighbour.
		/// </summary>
		protected override bool CanLeftFall()
		{
			Match3BoardPiece targetPiece = tile.BoardPiece.BottomLeft;
			bool canFall = false;
			if (targetPiece != null && tile.BoardPiece != null)
			{
				if (tile.BoardPiece.BoardPosition.col > 0)
				{
					bool move1 = !targetPiece.IsEmpty && targetPiece.AllowTileFalling && targetPiece.Tile == null
							&& !targetPiece.IsTileSpawner && !targetPiece.IsLocked;
					bool move2 = AnyTileCanFallInPosition(targetPiece.BoardPosition);
					bool move3 = tile.BoardPiece != null && tile.BoardPiece.Bottom != null &&
							!tile.BoardPiece.Bottom.IsLocked && tile.BoardPiece.Bottom.Tile != null &&
							(tile.BoardPiece.Bottom.Tile.IsMoving || (tile.BoardPiece.Bottom.Tile.movement != null && tile.BoardPiece.Bottom.Tile.movement.IsFalling));

					bool move4 = tile.BoardPiece.Top != null && tile.BoardPiece.Top.Tile != null && tile.BoardPiece.Top.Tile.MoveEnabled;
					bool move5 = (tile.BoardPiece.BoardPosition.col > 0 && tile.BoardPiece.Left == null)
						|| (tile.BoardPiece.Left != null && IsOrContainsBlocker(tile.BoardPiece.Left));

					if (move1 && !move2 && !move3)
					{
						if (!move4 || (move4 && move5))
							canFall = true;
					}
				}

			}
			return canFall;
		}

		/// <summary>
		/// Walks from the given row up to row 0 and reports whether any piece holds a tile that can
		/// move or is being destroyed; a spawner without a tile does not count. The walk stops at
		/// the first blocker, after checking that piece itself, so tiles beyond a blocker are
		/// ignored.
		/// </summary>
		private bool HasTilesOrSpawnersAbove(BoardCoord position)
		{
			bool thereAreTiles = false;
			int rowTile = position.row;
			int colTile = position.col;

			for (int row = rowTile; row >= 0; row--)
			{
				Match3BoardPiece piece = tile.Board[row, colTile];

				if (piece != null)
				{
					if ((piece.Tile != null &&
						(piece.Tile.MoveEnabled || (!piece.Tile.MoveEnabled && piece.Tile.IsDestroying))
						) ||
						(piece.IsTileSpawner && piece.Tile != null &&
						(piece.Tile.MoveEnabled || (!piece.Tile.MoveEnabled && piece.Tile.IsDestroying))) ||
						(piece.IsTileSpawner && piece.Tile != null &&
						(piece.Tile.MoveEnabled)))
					{
						thereAreTiles = true;
					}
				}

				if (IsOrContainsBlocker(piece))
				{
					break;
				}
			}
			return thereAreTiles;
		}

		/// <summary>
		/// Either the tile directly above or a qualifying tile found by the upward walk is enough
		/// to return true.
		/// </summary>
		private bool AnyTileCanFallInPosition(BoardCoord position)
		{
			bool anyTileCanFall = false;
			bool tileInmediateAbove = HasTileInmediateAbove(position);
			bool tileSpawnerAbove = HasTilesOrSpawnersAbove(position);

			if (tileInmediateAbove)
			{
				return true;
			}

			anyTileCanFall = tileSpawnerAbove;

			return anyTileCanFall;

		}

		/// <summary>
		/// A non-null piece is a blocker when it forbids falling or holds a tile whose MoveEnabled
		/// is false; null gives false.
		/// </summary>
		private bool IsOrContainsBlocker(Match3BoardPiece piece)
		{
			bool returnValue = false;
			if (piece != null && !piece.AllowTileFalling || 
				(piece != null && piece.Tile != null && !piece.Tile.MoveEnabled) ||
				(piece != null && piece.Tile != null && !piece.Tile.MoveEnabled && !piece.Tile.IsDestroying))
			{
				returnValue = true;
			}

			return returnValue;
		}
			

		/// <summary>
		/// Looks only at row - 1 in the same column.
		/// </summary>
		protected bool HasTileInmediateAbove(BoardCoord position)
		{
			bool thereAreTiles = false;

			int rowAboveTile = position.row - 1;
			int colTile = position.col;

			Match3BoardPiece pieceAbove = tile.Board[rowAboveTile, colTile];

			thereAreTiles = (pieceAbove != null && pieceAbove.Tile != null && 
				(pieceAbove.Tile.MoveEnabled || (!pieceAbove.Tile.MoveEnabled && pieceAbove.Tile.IsDestroying)));

			return thereAreTiles;
		}

		protected override void TileStoppedMoving()
		{
			// IsFalling must be read before RaiseOnFinishMove clears it; only vertical or diagonal
			// falls bounce.
			if (bounce && !isRunningBounceEffect) {
				if (IsFalling || IsDiagonalFalling) {
					StartCoroutine (ApplyTileBounceEffect (fallBounceStiffness, fallBouncePower, 0.4f));
				}
			} 

			RaiseOnFinishMove ();
		}

		/// <summary>
		/// Tweens the view to Vector3.up * bouncePower over bounceStiffness seconds. After
		/// bounceStiffness * firstBounceBackFactor seconds (0.5 and 0.4 give 0.2 s), it tweens back
		/// to its starting local position with a bounce ease. isRunningBounceEffect blocks
		/// overlapping bounces until the return tween completes.
		/// </summary>
		public override IEnumerator ApplyTileBounceEffect(float bounceStiffness, float bouncePower, float firstBounceBackFactor = 0.4f)
		{
			if (isRunningBounceEffect)
				yield break;
			isRunningBounceEffect = true;

			if (tile.view == null) {
				isRunningBounceEffect = false;
				yield break;
			}

			if (tile.view != null) {
				Vector3 childStartPositionPosition = tile.view.transform.localPosition;
				tile.view.transform.DOLocalMove (Vector3.up * bouncePower, bounceStiffness).SetEase (Ease.OutExpo);
				yield return new WaitForSeconds (bounceStiffness * firstBounceBackFactor);
				tile.view.transform.DOLocalMove (childStartPositionPosition, bounceStiffness).SetEase(Ease.OutBounce).OnComplete(()=>{
					this.isRunningBounceEffect = false;
				});
			} 
		}
	}
}
