using System;
using System.Collections;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Data
{
	/// <summary>
	/// Lays a board out and puts tiles on it. SetupBoard gives every piece its cell, links and
	/// borders, fills the pieces from their initial spawn rules and undoes the matches that
	/// made. Tiles live under this transform, beside the pieces, so a tile's local position is
	/// its piece's when it rests there.
	/// </summary>
	public class Match3BoardRenderer : MonoBehaviour
	{
		public static event Action<Match3BoardRenderer> OnBoardStartedSetup;
		public static event Action<Match3BoardRenderer> OnBoardFinishedSetup;

		public BoardData boardData;
		public bool useDefaultConfiguration = true;
		public float horizontalTileDistance = 1f;
		public float verticalTileDistance = 1f;
		public float horizontalTileOffset;
		public float verticalTileOffset;

		/// <summary>Tiles of each type on the board now.</summary>
		[NonSerialized]
		public Dictionary<TileType, int> numSpawnedTiles = new Dictionary<TileType, int>();

		public Transform cachedTransform => transform;

		public BorderManager BorderManager => GetComponent<BorderManager>();

		public void SetupBoard(BoardData board)
		{
			boardData = board;
			OnBoardStartedSetup?.Invoke(this);

			if (BorderManager != null)
				BorderManager.Init();
			for (int row = 0; row < board.NumRows; row++)
			{
				for (int col = 0; col < board.NumColumns; col++)
				{
					Match3BoardPiece piece = board[row, col];
					if (piece == null)
						continue;
					piece.Board = board;
					piece.InitComponent();
					piece.BoardPosition = new BoardCoord(row, col);
				}
			}
			board.ApplyActionToAll(piece => piece.UpdateLinks());
			board.ApplyActionToAll(piece => piece.CalculateBorder());
			board.ApplyActionToAll(piece =>
			{
				if (!piece.IsEmpty && piece.Tile == null)
					piece.ExecuteInitialSpawnRule();
			});

			Match3BoardGameLogic logic = Singleton<Match3BoardGameLogic>.Instance;
			if (logic.MatchesUndoer != null && logic.MatchesFinder != null)
				logic.MatchesUndoer.UndoMatches();
			OnBoardFinishedSetup?.Invoke(this);
		}

		public void IncrementTileCounter(TileType tileType, TileColorType tileColor)
		{
			numSpawnedTiles.TryGetValue(tileType, out int count);
			numSpawnedTiles[tileType] = count + 1;
		}

		private void OnEnable()
		{
			Match3BoardElement.OnEndElementDestroy += HandleOnEndElementDestroy;
		}

		private void OnDisable()
		{
			Match3BoardElement.OnEndElementDestroy -= HandleOnEndElementDestroy;
		}

		private void HandleOnEndElementDestroy(Match3BoardElement element)
		{
			DefaultTile tile = element as DefaultTile;
			if (tile != null && tile.Board == boardData && numSpawnedTiles.TryGetValue(tile.TileType, out int count) && count > 0)
				numSpawnedTiles[tile.TileType] = count - 1;
		}

		public void AttachTileToBoardAt(int row, int col, DefaultTile tile, bool fallFromAbove, bool isInitialSpawn, bool raiseAttachEvent, bool playSpawnAnimation)
		{
			AttachTileToBoardAt(boardData[row, col], tile, fallFromAbove, isInitialSpawn, raiseAttachEvent, playSpawnAnimation);
		}

		/// <summary>
		/// Puts the tile in the piece (in place of the piece's tile, which the caller deals with).
		/// fallFromAbove starts it one cell higher, falling in; an initial tile is counted here
		/// (other callers count theirs with IncrementTileCounter).
		/// </summary>
		public void AttachTileToBoardAt(Match3BoardPiece piece, DefaultTile tile, bool fallFromAbove, bool isInitialSpawn, bool raiseAttachEvent, bool playSpawnAnimation)
		{
			if (piece == null || tile == null)
				return;
			if (isInitialSpawn)
				IncrementTileCounter(tile.TileType, tile.TileColor);

			tile.transform.SetParent(cachedTransform, false);
			piece.Tile = tile;
			tile.InitComponent();
			tile.LocalPosition = fallFromAbove ? piece.LocalPosition + new Vector3(0f, verticalTileDistance, 0f) : piece.LocalPosition;
			tile.IsJustSpawned = fallFromAbove;

			if (raiseAttachEvent)
				tile.RaiseEventAttachedToBoard();
			if (fallFromAbove && tile.movement != null)
				tile.movement.RaiseOnStartMove(piece, true, false);
			if (playSpawnAnimation && tile.view != null)
				tile.view.PlaySpawnAnimation();
		}

		public DefaultTile SpawnSpecificTileAt(int row, int col, TileType tileType, TileColorType tileColor)
		{
			return SpawnSpecificTileAt(new BoardCoord(row, col), tileType, tileColor);
		}

		/// <summary>
		/// Puts a new tile of this type and colour in the cell, taking the place of the tile there
		/// (a tile being destroyed is left to finish; another one is removed without a destroy).
		/// Null when the board offers no such tile.
		/// </summary>
		public DefaultTile SpawnSpecificTileAt(BoardCoord coord, TileType tileType, TileColorType tileColor = TileColorType.None, Action<DefaultTile> onSpawned = null, bool playSpawnAnimation = false)
		{
			Match3BoardPiece piece = boardData[coord];
			BoardDataProvider provider = boardData.Provider;
			int index = provider.GetIndexForTile(tileType, tileColor);
			if (piece == null || index < 0)
				return null;

			DefaultTile oldTile = piece.Tile;
			if (oldTile != null)
			{
				piece.Tile = null;
				if (!oldTile.IsDestroying)
					Destroy(oldTile.gameObject);
			}

			DefaultTile tile = Instantiate(provider.tilesData[index].tile);
			tile.name = provider.tilesData[index].tile.name;
			tile.typeID = index;
			IncrementTileCounter(tile.TileType, tile.TileColor);
			AttachTileToBoardAt(piece, tile, false, false, true, playSpawnAnimation);
			onSpawned?.Invoke(tile);
			return tile;
		}

		/// <summary>
		/// Like SpawnSpecificTileAt, but when the cell's tile is still being destroyed the cell is
		/// locked (nothing falls in) until it is free, and the new tile goes there then.
		/// </summary>
		public void SpawnSafelySpecificTileAt(BoardCoord coord, TileType tileType, TileColorType tileColor)
		{
			Match3BoardPiece piece = boardData[coord];
			if (piece == null)
				return;
			if (piece.Tile == null || !piece.Tile.IsDestroying)
				SpawnSpecificTileAt(coord, tileType, tileColor);
			else
				StartCoroutine(SpawnWhenFree(piece, coord, tileType, tileColor));
		}

		private IEnumerator SpawnWhenFree(Match3BoardPiece piece, BoardCoord coord, TileType tileType, TileColorType tileColor)
		{
			StabilityChecker.Instance.IncreaseLock(piece);
			piece.Lock();
			while (piece != null && piece.Tile != null && piece.Tile.IsDestroying)
				yield return null;
			if (piece != null)
			{
				piece.Unlock();
				SpawnSpecificTileAt(coord, tileType, tileColor);
			}
			StabilityChecker.Instance.DecreaseLock(piece);
		}
	}
}
