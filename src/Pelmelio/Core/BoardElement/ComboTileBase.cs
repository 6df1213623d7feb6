/*
 * Special tiles that destroy themselves on a tap or a successful swap rather than by colour
 * matching. Tap and switch events pass through flag checks into Destroy, and a tap can also charge
 * a move to the lose condition. Matching and movement checks are stricter than a plain tile's:
 * matching needs input movement, and neither the tile nor a target piece may have an owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Utils;

namespace Pelmelio.Core.BoardElement
{
	public class ComboTileBase : DefaultTile
	{
		public bool destroyOnlyBeingSourceOfInput;
		public bool consumeMoveOnSelect = true;
		public bool destroyOnTap = true;
		public bool destroyOnSwitch = true;

		public override bool CanBeMatched {
			get {
				// Unlike a plain tile, matching also requires movedByInput, so the tile matches
				// only after input has moved it.
				return canBeMatched && !this.IsMoving && !this.IsDestroying && !this.IsTileCombining && !this.IsTileSwitching && !this.IsLocked && movedByInput;
			}
			set {
				canBeMatched = value;
			}
		}

		public override bool CanBeDestroyed (object source = null)
		{
			// Allowed only once, and only for an unowned tile, one owned by a combo match rule, or
			// one whose owner is the caller itself.
			return !IsDestroying && sourceDestroy == null && (owner == null || owner is MatchRuleComboBase || owner == source);
		}

		public override bool IsMatchWith (DefaultTile otherTile)
		{
			// The second clause lets two input-moved tiles match regardless of colour or state.
			return (otherTile != null && otherTile.TileType != DefaultTile.TILE_TYPE.NONE && otherTile.CanBeMatched && this.CanBeMatched && TileColor == otherTile.TileColor) || (movedByInput && otherTile != null && otherTile.movedByInput);
		}

		public override void RaiseEventTileTap ()
		{
			CheckTapDestroy ();

			base.RaiseEventTileTap ();
		}

		public override void RaiseEventSwitchSuccess (DefaultTile neighborTile)
		{
			if (destroyOnSwitch) {
				// Swapping with a tile of the same type does not set this one off.
				if (neighborTile == null || neighborTile.TileType != this.TileType) {
					if (!IsDestroying && owner == null) {
						if ((destroyOnlyBeingSourceOfInput && tileMovedByUser) || !destroyOnlyBeingSourceOfInput) {
							Destroy (this);
						}
					}
				}
			}
		}

		public override bool HasPossibleMovement ()
		{
			bool hasPossibleMove = false;

			// A tappable tile always counts as having a move, so the neighbour scan is skipped.
			if (destroyOnTap) {
				return true;
			}

			List<Match3BoardPiece> validPieces = new List<Match3BoardPiece> () {
				BoardPiece.Top,
				BoardPiece.Bottom,
				BoardPiece.Right,
				BoardPiece.Left
			};

			foreach (var bp in validPieces) {
				if (destroyOnSwitch) {
					if (bp != null && CanMoveAt (bp)) {
						hasPossibleMove = true;
						break;
					}
				}
			}

			return hasPossibleMove;
		}

		public override bool CanMoveAt (Match3BoardPiece targetBoardPiece)
		{
			if (Board == null) {
				Debug.LogError ("Tile " + name + " has no BoardData reference!");
			}

			if (targetBoardPiece == null || targetBoardPiece.owner != null)
				return false;

			bool hasPossibleMove = !this.IsTileSwitching &&
			                       (targetBoardPiece.Tile == null ||
			                       (targetBoardPiece.Tile != null && targetBoardPiece.Tile.IsUserMoveable)) &&
			                       (!this.IsMoving && this.IsUserMoveable &&
			                       this.BoardPiece.IsAdjacentTo (targetBoardPiece) &&
			                       !this.IsDestroying &&
			                       !this.IsLocked) &&
									owner == null;

			return hasPossibleMove;
		}

		protected virtual void CheckTapDestroy()
		{
			if (IsSelected && destroyOnTap && !IsDestroying) {
				DestroyOnTap ();
			}
		}

		protected virtual void DestroyOnTap()
		{
			Destroy (this);

			// Only the tap path charges a move here.
			if (consumeMoveOnSelect) {
				Match3BoardGameLogic.Instance.CurrentLoseCondition.NewMove ();
			}
		}

		protected override void PlayDestructionEffect (AbstractDestroyElementEffect destructionInstance, Action endCallback)
		{
			// The effect is initialised without data and runs on this tile's board piece, and
			// endCallback fires once it finishes.
			destructionInstance.Init (null);
			destructionInstance.Execute (BoardPiece, (effect) => {

				if (endCallback != null) {
					endCallback ();
				}
			});
		}

		public virtual bool CanBeMatchedWith(DefaultTile tile)
		{
			// Accepts every tile, and subclasses can narrow it.
			return true;
		}
	}
}
