using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Types;
using UnityEngine;

namespace Pelmelio.Core.BoardElement
{
	/// <summary>
	/// A tile: the element that sits in a board piece, falls, matches by colour and is destroyed.
	/// When its destroy or hit ends it tells its piece (win conditions listen there), leaves the
	/// piece so the tiles above can fall, and a destroyed tile removes its GameObject.
	/// </summary>
	public class DefaultTile : Match3BoardElement
	{
		/// <summary>Names ComboTileBase compares TileType with.</summary>
		public static class TILE_TYPE
		{
			public const TileType NONE = TileType.NONE;
		}

		/// <summary>Names the tutorials compare TileType with.</summary>
		public static class TileTypes
		{
			public const TileType regular = TileType.NORMAL;
		}

		public static event Action<DefaultTile> OnTileMovingStopped;
		public static event Action<DefaultTile> OnAnyTileAttachedToBoard;
		public static event Action<DefaultTile> OnTileTap;
		public static event Action<DefaultTile> OnTileTapFail;

		[SerializeField]
		protected TileType tileType = TileType.NORMAL;
		[SerializeField]
		protected TileColorType tileColor = TileColorType.None;
		[SerializeField]
		protected bool isUserMoveable = true;
		[SerializeField]
		protected bool canBeMovedOnReshuffle = true;
		public bool canBeMatched = true;
		public bool canBeMovedToEmptyTileBoardPiece;

		/// <summary>
		/// Index of this tile's entry in the board's tilesData; -1 when it has none. The provider
		/// writes it on the prefabs, so a copy of a prefab carries it.
		/// </summary>
		[HideInInspector]
		public int typeID = -1;
		[NonSerialized]
		public bool movedByInput;
		[NonSerialized]
		public bool tileMovedByUser;
		/// <summary>Matched neighbours per MatchConnectType direction, filled by the finders.</summary>
		[NonSerialized]
		public int[] matchCount = new int[4];
		[NonSerialized]
		public List<PossibleMatchData> matchesFromTile = new List<PossibleMatchData>();

		private Match3BoardPiece boardPiece;
		private bool isMoving;
		private bool moveEnabled = true;

		public TileType TileType
		{
			get => tileType;
			set => tileType = value;
		}

		public TileColorType TileColor
		{
			get => tileColor;
			set => tileColor = value;
		}

		public Match3BoardPiece BoardPiece
		{
			get => boardPiece;
			set
			{
				boardPiece = value;
				if (boardPiece != null)
					BoardPosition = boardPiece.BoardPosition;
			}
		}

		/// <summary>Where the tile is at run time, not level data: a level saved after it has run leaves it out.</summary>
		[JsonIgnore]
		public Vector3 LocalPosition
		{
			get => transform.localPosition;
			set => transform.localPosition = value;
		}

		public Vector3 WorldPosition => transform.position;

		public bool IsMoving
		{
			get => isMoving;
			set => isMoving = value;
		}

		public bool IsTileSwitching { get; set; }
		public bool IsTileCombining { get; set; }
		public bool IsJustSpawned { get; set; }

		public bool MoveEnabled
		{
			get => moveEnabled;
			set => moveEnabled = value;
		}

		public bool IsUserMoveable
		{
			get => isUserMoveable;
			set => isUserMoveable = value;
		}

		public bool CanBeMovedOnReshuffle => canBeMovedOnReshuffle;

		/// <summary>A tile takes part in matches only while it rests: not moving, swapping, combining, destroying or locked.</summary>
		public virtual bool CanBeMatched
		{
			get => canBeMatched && !IsMoving && !IsDestroying && !IsTileCombining && !IsTileSwitching && !IsLocked;
			set => canBeMatched = value;
		}

		public override bool HasPendingAction()
		{
			return base.HasPendingAction() || IsMoving || IsTileSwitching || IsTileCombining;
		}

		public virtual bool IsMatchWith(DefaultTile otherTile)
		{
			return otherTile != null && otherTile.CanBeMatched && CanBeMatched && TileColor == otherTile.TileColor;
		}

		/// <summary>A swap needs a resting, user-moveable tile, an adjacent target and a target tile (if any) that can be moved too.</summary>
		public virtual bool CanMoveAt(Match3BoardPiece targetBoardPiece)
		{
			return targetBoardPiece != null && BoardPiece != null
				&& (targetBoardPiece.Tile == null || targetBoardPiece.Tile.IsUserMoveable)
				&& !IsTileSwitching && !IsMoving && IsUserMoveable && !IsDestroying && !IsLocked
				&& BoardPiece.IsAdjacentTo(targetBoardPiece);
		}

		public virtual bool HasPossibleMovement()
		{
			if (BoardPiece == null)
				return false;
			return CanMoveAt(BoardPiece.Top) || CanMoveAt(BoardPiece.Bottom) || CanMoveAt(BoardPiece.Left) || CanMoveAt(BoardPiece.Right);
		}

		public void ResetMatchCountDirections()
		{
			for (int i = 0; i < matchCount.Length; i++)
				matchCount[i] = 0;
		}

		public bool HasMatchCount()
		{
			for (int i = 0; i < matchCount.Length; i++)
				if (matchCount[i] > 0)
					return true;
			return false;
		}

		/// <summary>The view plays its destruction effect even when the destroy call asks for none.</summary>
		public void ForceUseEffect(bool useEffect)
		{
			if (view != null)
				view.forceUseEffect = useEffect;
		}

		/// <summary>Mirrors the movement component's state; called by Move when it starts or stops.</summary>
		public void RaiseEventTileMovingChanged()
		{
			if (movement != null)
				IsMoving = movement.IsMoving;
		}

		public virtual void RaiseEventTileMovingStopped()
		{
			IsMoving = false;
			OnTileMovingStopped?.Invoke(this);
		}

		public void RaiseEventAttachedToBoard()
		{
			OnAnyTileAttachedToBoard?.Invoke(this);
		}

		/// <summary>
		/// A tap selects the tile (the only selected element); a combo tile already selected
		/// goes off on the next tap.
		/// </summary>
		public virtual void RaiseEventTileTap()
		{
			if (!IsSelected)
			{
				Match3BoardGameLogic.Instance.DeselectAllElements();
				Select(true);
			}
			OnTileTap?.Invoke(this);
		}

		/// <summary>The tap made no match (a selected special still goes off on the next tap).</summary>
		public virtual void TapFail()
		{
			if (!IsDestroying)
				OnTileTapFail?.Invoke(this);
		}

		/// <summary>Called on both tiles of a swap that made a match; plain tiles do nothing more.</summary>
		public virtual void RaiseEventSwitchSuccess(DefaultTile neighborTile)
		{
			Select(false);
		}

		public virtual void RaiseEventSwitchBackOnFail(DefaultTile neighborTile)
		{
			Select(false);
		}

		/// <summary>
		/// A match next to this tile destroys it when the tile breaks by nearby matches (and,
		/// with CheckColorOnNearbyMatches, only a match of its own colour).
		/// </summary>
		public virtual void NearbyMatchDetected(MatchRuleBase matchRule, List<DefaultTile> tileList)
		{
			if (!isDestructibleWithNearbyMatches || IsDestroying)
				return;
			if (CheckColorOnNearbyMatches && !tileList.Exists(t => t != null && t.TileColor == TileColor))
				return;
			Destroy(matchRule);
		}

		protected override void EndHit(Action onFinishHit = null)
		{
			if (BoardPiece != null)
				BoardPiece.RaiseEventTileHitted(this);
			base.EndHit(onFinishHit);
		}

		protected override void EndDestroy(Action onFinishDestroy = null)
		{
			Select(false);
			Match3BoardPiece piece = BoardPiece;
			if (piece != null)
			{
				piece.RaiseEventTileDestroyed(this);
				piece.RemoveTile(this);
			}
			base.EndDestroy(onFinishDestroy);
			UnityEngine.Object.Destroy(gameObject);
		}

		protected override void RemoveComponents()
		{
			if (movement != null)
			{
				movement.RemoveComponent();
				movement = null;
			}
		}
	}
}
