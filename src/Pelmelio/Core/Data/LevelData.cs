using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data.Condition;
using UnityEngine;

namespace Pelmelio.Core.Data
{
	/// <summary>
	/// A level: its boards, played in order (its BoardData children), and an optional lose
	/// condition for the whole level (a lose condition under the level but under no board).
	/// </summary>
	public class LevelData : MonoBehaviour
	{
		[SerializeField] private LoseConditionSet loseConditionsSet;
		/// <summary>When set, a piece whose initial spawn rule is empty is filled with a random tile.</summary>
		[SerializeField] private bool autoGenerateRandom;

		private AbstractLoseCondition globalLoseCondition;

		public LoseConditionSet LoseConditionsSet { get => loseConditionsSet; set => loseConditionsSet = value; }

		private BoardData[] boardDatas;

		/// <summary>
		/// Its BoardData children, taken when first asked and kept, as the editor keeps a level's
		/// list: a board the game has destroyed keeps its place, so the next one keeps its index.
		/// </summary>
		public BoardData[] BoardDatas
		{
			get
			{
				if (boardDatas != null)
					return boardDatas;
				List<BoardData> boards = new List<BoardData>();
				foreach (Transform child in transform)
				{
					BoardData board = child.GetComponent<BoardData>();
					if (board != null)
						boards.Add(board);
				}
				return boardDatas = boards.ToArray();
			}
		}

		public AbstractLoseCondition GlobalLoseCondition
		{
			get
			{
				if (globalLoseCondition == null)
					globalLoseCondition = SearchGlobalLoseCondition();
				return globalLoseCondition;
			}
		}

		public AbstractLoseCondition SearchGlobalLoseCondition()
		{
			foreach (AbstractLoseCondition loseCondition in GetComponentsInChildren<AbstractLoseCondition>(true))
			{
				Transform parent = loseCondition.transform;
				while (parent != transform && parent.GetComponent<BoardData>() == null)
					parent = parent.parent;
				if (parent == transform)
					return loseCondition;
			}
			return null;
		}

		public void AddBoardData(BoardData boardData)
		{
			boardData.transform.SetParent(transform, true);
		}

		public void SetAutoGenerateRandom(bool autoGenerate)
		{
			autoGenerateRandom = autoGenerate;
		}

		public void InitComponent()
		{
			if (!autoGenerateRandom)
				return;
			foreach (Match3BoardPiece piece in GetComponentsInChildren<Match3BoardPiece>(true))
			{
				if (!piece.IsEmpty && (piece.initialTileSpawnRule == null || piece.initialTileSpawnRule.ruleEntries.Count == 0))
					piece.initialTileSpawnRule = new TileSpawnRule();
			}
		}

		/// <summary>Each board's goal with the lose condition it is played under, ";"-joined (analytics).</summary>
		public string GetLevelType()
		{
			List<string> types = new List<string>();
			foreach (BoardData board in BoardDatas)
			{
				if (board.WinCondition != null)
					types.Add(board.WinCondition.GetLevelType(GlobalLoseCondition != null ? GlobalLoseCondition : board.LoseCondition));
			}
			return string.Join(";", types);
		}
	}
}
