using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core.Types;
using UnityEngine;

namespace Pelmelio.Core.Data
{
	/// <summary>
	/// One board of a level: the grid of board pieces (row 0 on top), the sets its prefabs come
	/// from, and the components and conditions on it or below it. Off-grid coordinates read as
	/// no piece. Rows past BottomRow are out of play (a scrolling board moves BottomRow down).
	/// </summary>
	public class BoardData : MonoBehaviour
	{
		public string boardTemplateId;
		public WinExtraAction WinExtraAction;

		[SerializeField] private int numRows = 9;
		[SerializeField] private int numColumns = 9;
		[SerializeField] private int numVisibleRows;

		[SerializeField] private TileSet tileSet;
		[SerializeField] private PowerUpSet powerUpSet;
		[SerializeField] private BoardPieceSet boardPieceSet;
		[SerializeField] private BorderSet borderSet;
		[SerializeField] private WinConditionSet winConditionsSet;
		[SerializeField] private LoseConditionSet loseConditionsSet;

		private Match3BoardPiece[,] grid;
		private int bottomRow = -1;
		private int firstEmptyRow = -1;
		private AbstractWinCondition winCondition;
		private AbstractLoseCondition loseCondition;
		private ConfigLevel configLevel;

		public int NumRows { get => numRows; set => numRows = value; }
		public int NumColumns { get => numColumns; set => numColumns = value; }
		public int NumVisibleRows { get => numVisibleRows > 0 ? numVisibleRows : numRows; set => numVisibleRows = value; }

		/// <summary>The lowest row in play; the last row until a scrolling camera sets it.</summary>
		public int BottomRow
		{
			get => bottomRow >= 0 ? bottomRow : numRows - 1;
			set => bottomRow = value;
		}

		public int FirstEmptyRow { get => firstEmptyRow; set => firstEmptyRow = value; }

		public TileSet TileSet { get => tileSet; set => tileSet = value; }
		public PowerUpSet PowerUpSet { get => powerUpSet; set => powerUpSet = value; }
		public BoardPieceSet BoardPieceSet { get => boardPieceSet; set => boardPieceSet = value; }
		public BorderSet BorderSet { get => borderSet; set => borderSet = value; }
		public WinConditionSet WinConditionsSet { get => winConditionsSet; set => winConditionsSet = value; }
		public LoseConditionSet LoseConditionsSet { get => loseConditionsSet; set => loseConditionsSet = value; }

		public BoardDataProvider Provider => GetComponent<BoardDataProvider>();
		public Match3BoardRenderer BoardRenderer => GetComponent<Match3BoardRenderer>();
		public ProbabilisticBoardController ProbabilisticBoardController => GetComponent<ProbabilisticBoardController>();
		public PowerUpProvider PowerUpProvider => GetComponent<PowerUpProvider>();

		/// <summary>The first win condition under the board (a combined one comes before its children).</summary>
		public AbstractWinCondition WinCondition
		{
			get
			{
				if (winCondition == null)
					winCondition = GetComponentInChildren<AbstractWinCondition>(true);
				return winCondition;
			}
		}

		public AbstractLoseCondition LoseCondition
		{
			get
			{
				if (loseCondition == null)
					loseCondition = GetComponentInChildren<AbstractLoseCondition>(true);
				return loseCondition;
			}
		}

		public ConfigLevel ConfigLevel
		{
			get
			{
				if (configLevel == null)
					configLevel = GetComponentInChildren<ConfigLevel>(true);
				return configLevel;
			}
		}

		public List<TileSpawnerBehaviour> Spawners
		{
			get
			{
				List<TileSpawnerBehaviour> spawners = new List<TileSpawnerBehaviour>();
				ApplyActionToAll(piece =>
				{
					TileSpawnerBehaviour spawner = piece.GetComponent<TileSpawnerBehaviour>();
					if (spawner != null)
						spawners.Add(spawner);
				});
				return spawners;
			}
		}

		public Match3BoardPiece this[int row, int col]
		{
			get => IsValidCoord(row, col) ? grid[row, col] : null;
			set
			{
				if (grid == null)
					CreateGrid();
				grid[row, col] = value;
			}
		}

		public Match3BoardPiece this[BoardCoord coord] => this[coord.row, coord.col];

		/// <summary>An empty grid of NumRows x NumColumns; the board's pieces are put in it after.</summary>
		public void CreateGrid()
		{
			grid = new Match3BoardPiece[numRows, numColumns];
		}

		public bool IsValidCoord(int row, int col)
		{
			return grid != null && row >= 0 && col >= 0 && row < grid.GetLength(0) && col < grid.GetLength(1);
		}

		/// <summary>
		/// Sets the board up for play; the game logic calls it with this board already current.
		/// The pieces in the grid are found from the children when the grid was not built by the
		/// serializer (a board from a prefab or the scene).
		/// </summary>
		public void InitComponent()
		{
			if (grid == null)
			{
				CreateGrid();
				foreach (Match3BoardPiece piece in GetComponentsInChildren<Match3BoardPiece>(true))
				{
					BoardCoord coord = piece.BoardCoord;
					if (IsValidCoord(coord.row, coord.col))
						grid[coord.row, coord.col] = piece;
				}
			}
			BoardDataProvider provider = Provider;
			if (provider != null)
				provider.InitComponent();
			ProbabilisticBoardController probabilistic = ProbabilisticBoardController;
			if (probabilistic != null)
				probabilistic.InitComponent();
			if (PowerUpProvider != null)
				PowerUpProvider.InitComponent();
			if (WinCondition != null)
				WinCondition.InitComponent();
			if (LoseCondition != null)
				LoseCondition.InitComponent();
			BoardRenderer.SetupBoard(this);
		}

		/// <summary>With skipNullPieces, cells without a piece are left out; otherwise the action gets null for them.</summary>
		public void ApplyActionToAll(Action<Match3BoardPiece> action, bool skipNullPieces = true)
		{
			ApplyCancellableActionToAll(piece =>
			{
				action(piece);
				return true;
			}, skipNullPieces);
		}

		/// <summary>Runs the action on every cell, row by row, until it returns false.</summary>
		public void ApplyCancellableActionToAll(Func<Match3BoardPiece, bool> action, bool skipNullPieces = true)
		{
			if (grid == null)
				return;
			for (int row = 0; row < numRows; row++)
			{
				for (int col = 0; col < numColumns; col++)
				{
					Match3BoardPiece piece = grid[row, col];
					if (piece == null && skipNullPieces)
						continue;
					if (!action(piece))
						return;
				}
			}
		}

		public void ApplyActionToRow(int row, Action<Match3BoardPiece> action, bool skipNullPieces = true)
		{
			for (int col = 0; col < numColumns; col++)
			{
				Match3BoardPiece piece = this[row, col];
				if (piece != null || !skipNullPieces)
					action(piece);
			}
		}

		public void ApplyActionToColumn(int col, Action<Match3BoardPiece> action, bool skipNullPieces = true)
		{
			for (int row = 0; row < numRows; row++)
			{
				Match3BoardPiece piece = this[row, col];
				if (piece != null || !skipNullPieces)
					action(piece);
			}
		}

		public List<DefaultTile> GetTilesByTileType(TileType tileType)
		{
			List<DefaultTile> tiles = new List<DefaultTile>();
			ApplyActionToAll(piece =>
			{
				if (piece.Tile != null && piece.Tile.TileType == tileType)
					tiles.Add(piece.Tile);
			});
			return tiles;
		}

		/// <summary>Swaps the two pieces' tiles in the grid; immediate also moves them to their new cells at once.</summary>
		public void SwitchTiles(Match3BoardPiece srcBoardPiece, Match3BoardPiece dstBoardPiece, bool immediate = false)
		{
			DefaultTile srcTile = srcBoardPiece.Tile;
			DefaultTile dstTile = dstBoardPiece.Tile;
			srcBoardPiece.Tile = dstTile;
			dstBoardPiece.Tile = srcTile;
			if (immediate)
			{
				srcBoardPiece.ResetTilePosition();
				dstBoardPiece.ResetTilePosition();
			}
		}
	}
}
